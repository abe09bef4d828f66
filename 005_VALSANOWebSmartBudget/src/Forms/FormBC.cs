using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Бюджетная классификация документа: вкладки visibleTabs (маска 1-7), добавление строк - canAppendRow
    /// </summary>
    public class FormBC : Form
    {
        public FormBC(IDocument document, IDataCoordinates coords, int visibleTabs, bool canAppendRow)
        {
            Text = "Бюджетная классификация";
        }
    }
}
