/*
 * Runs the server-side service module named by toolCode, for the schema's object code and the
 * given links, after an optional confirmation. When args has at least one element, its first
 * element is shown as a Yes/No prompt, and any answer but Yes cancels the call. Null or empty args
 * run the module without asking.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSCommon.Properties;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Выполнение сервисных модулей авторизации,
    /// деавторизации, возврата на доработку
    /// </summary>
    public class ServiceModuleBase
    {
        protected static void Exec(DocumentSchema documentSchema, string toolCode, string[] links, string[] args)
        {
            if (null != args && 0 < args.Length)
            {
                string message = args[0];
                if (DialogResult.Yes !=
                    MessageBox.Show(message, "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                {
                    return;
                }
            }
            CommonUtils.ExecServiceModule(documentSchema.ObjectCode, toolCode, links);
        }
    }
}
