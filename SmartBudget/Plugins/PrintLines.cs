/*
 * Plugin that sends the checked lines of a document list form to Excel, or asks the user to check
 * some lines first.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Вывод отмеченных строк списка документов в Excel
    /// </summary>
    [CallParameters("LINKS, FORM")]
    public class PrintLines : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            var links = callParameters[0] as string;
            if (Misc.IsStringEmpty(links))
            {
                MessageBox.Show("Отметьте документы для вывода в Excel.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            // links is comma-separated, so "12,15" becomes two items; the form's result is passed
            // back to the caller.
            return ((FormDocList)callParameters[1]).PrintLinesToExcel(links.Split(','));
        }
    }
}
