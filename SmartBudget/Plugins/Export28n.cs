using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Обмен -> Выгрузка 28н: форма выгрузки информации для налоговых органов
    /// </summary>
    [CallParameters("")]
    public class Export28n : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            using (var form = new FormExport28n())
            {
                form.ShowDialog();
            }
            return null;
        }
    }
}
