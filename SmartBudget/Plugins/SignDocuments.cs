/*
 * Plugin that opens the signature window for the checked documents of a list and waits until it
 * closes. It always returns null.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Просмотр, установка и удаление ЭЦП отмеченных документов списка (FormCrypto)
    /// </summary>
    [CallParameters("LINKS, CODE")]
    public class SignDocuments : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            var links = callParameters[0] as string;
            if (Misc.IsStringEmpty(links))
            {
                MessageBox.Show("Отметьте документы для подписания.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            // The comma-separated links become an array of single links. The code parameter is
            // cast, so null passes but a non-string throws. The using block disposes the modal
            // form once it closes.
            using (var form = new FormCrypto(links.Split(','), (string)callParameters[1]))
            {
                form.ShowDialog();
            }
            return null;
        }
    }
}
