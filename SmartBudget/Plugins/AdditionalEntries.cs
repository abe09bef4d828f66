/*
 * Opens the additional-entries dialog modally for the document passed as the only parameter, and
 * returns null once it closes.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Элемент управления -> Дополнительные записи
    /// </summary>
    [CallParameters("DOCUMENT")]
    public class AdditionalEntries : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            // This is a direct cast, so a parameter of another type throws InvalidCastException
            // instead of being skipped.
            Document doc = (Document)callParameters[0];
            FormAdditionalEntries form = new FormAdditionalEntries(doc);
            form.ShowDialog();

            return null;
        }

        #endregion
    }
}
