using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Бюджетная классификация документа (FormBC): ARGS - {видимые вкладки 1-7, добавление строк 1/0} или пусто (все
    /// вкладки, добавлять можно); строки - таблицы активного грида формы
    /// </summary>
    [CallParameters("DOCUMENT, ARGS, ACTIVE_GRID_COORD")]
    public class ShowBK : ShowBKBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            return Exec((IDocument)callParameters[0], callParameters[1] as string[], callParameters[2] as IDataCoordinates);
        }
    }
}
