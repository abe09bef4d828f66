/*
 * Loads a document from a user-chosen file into a document list. A single-selection file dialog
 * supplies the path, and the exchange form processes that file modally. Cancelling the file dialog
 * skips the form and the refresh. Both dialogs are disposed after use.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Элемент управления -> Загрузить из файла
    /// </summary>
    [CallParameters("DOC_LIST, FORM")]
    public class EDELoadDocument : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            DocumentList list = (DocumentList)callParameters[0];

            OpenFileDialog open = new OpenFileDialog()
            {
                Multiselect = false
            };
            if (open.ShowDialog() == DialogResult.OK)
            {
                FormEDE formEDE = new FormEDE(open.FileName, list, true);
                formEDE.ShowDialog();

                // The list is refreshed only after a successful load, so a failed load leaves the
                // list as it was.
                if (formEDE.Success)
                {
                    list.RefreshAsync(true);
                }
                formEDE.Dispose();
            }
            open.Dispose();

            return null;
        }

        #endregion
    }
}
