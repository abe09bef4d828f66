/*
 * Plugin that changes which rows of a document list are checked, choosing the operation from the
 * first argument string. A null or empty argument array means checking every row. The plugin
 * always returns null.
 */
using System;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Отметка документов списка. Аргумент: ALL - все, NONE - снять все, INVERSE - инвертировать,
    /// TILL_CURRENT - от начала до текущего, FROM_CURRENT - от текущего до конца, BETWEEN - между отмеченными
    /// </summary>
    [CallParameters("DOC_LIST, ARGS")]
    public class CheckDocuments : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            // The list is cast directly, so a parameter of another type throws
            // InvalidCastException.
            var docList = (DocumentList)callParameters[0];
            var args = callParameters[1] as string[];
            // Mode names are matched case-sensitively, so "all" falls to the default branch and
            // throws. args cannot be null in that branch because a null array maps to "ALL".
            switch (args != null && args.Length > 0 ? args[0] : "ALL")
            {
                case "ALL":
                    docList.SetAllChecks(true);
                    break;
                case "NONE":
                    docList.SetAllChecks(false);
                    break;
                case "INVERSE":
                    docList.InverseSelection();
                    break;
                case "TILL_CURRENT":
                    docList.CheckFromStartTillCurrent();
                    break;
                case "FROM_CURRENT":
                    docList.CheckFromCurrenttTillEnd();
                    break;
                case "BETWEEN":
                    docList.CheckBeetweenSelected();
                    break;
                default:
                    throw new ArgumentException(String.Format("Неизвестный режим отметки {0}", args[0]), "callParameters");
            }
            return null;
        }
    }
}
