/*
 * Starts the asynchronous copy of the given links on the list form and returns null without
 * waiting.
 */
using VALSANO.Web.SmartBudget.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class CopyBoToPpBase
    {
        protected static object ExecCopy(FormDocList form, string[] links)
        {
            form.CopyBoToPpAsync(links);
            return null;
        }
    }
}
