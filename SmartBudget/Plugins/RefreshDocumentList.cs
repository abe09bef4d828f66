/*
 * Plugin that reloads a document list form either from the server or, when the first argument asks
 * for it, from the local cache.
 */
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Обновление списка документов: с сервера; с аргументом 'CACHE' - из локального кэша
    /// </summary>
    [CallParameters("FORM, ARGS")]
    public class RefreshDocumentList : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            var form = (FormDocList)callParameters[0];
            var args = callParameters[1] as string[];
            // Only the exact upper-case "CACHE" selects the cache; a null or empty array, or any
            // other value, reloads from the server.
            if (args != null && args.Length > 0 && args[0] == "CACHE")
                form.LoadDocumentListFromCache();
            else
                form.LoadDocumentListFromServer();
            return null;
        }
    }
}
