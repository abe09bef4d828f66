using System;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Администрирование (главное меню): операции по коду команды, несколько - через запятую:
    /// clear_cache - сбросить кэш клиентов, clear_temp - очистить временные файлы сервера,
    /// check_primary - проверить файлы первичных документов (дерево найденных файлов)
    /// </summary>
    [CallParameters("KEY")]
    public class Administration : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);
            string[] opers = (callParameters[0] as string ?? "").Split(',');
            Administrative.ExecOpers(Array.IndexOf(opers, "clear_cache") >= 0, Array.IndexOf(opers, "clear_temp") >= 0,
                Array.IndexOf(opers, "check_primary") >= 0);
            return null;
        }

        #endregion
    }
}
