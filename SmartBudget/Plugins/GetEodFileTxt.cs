/*
 * Saves an exchange file for the documents selected in a list. The comma-separated links are split
 * first. An empty selection, or one the negative-link check flags, is refused with a message.
 * Otherwise the links are passed with the schema's object code to the saving routine.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Сохранить файл обмена ЭоД
    /// </summary>
    [CallParameters("DOC_SCHEMA, ACTIVE_LINKS")]
    public class GetEodFileTxt : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            IDocumentSchema schema = (IDocumentSchema)callParameters[0];
            // The as-cast makes a non-string parameter null, and null then counts as no selection
            // below.
            string links = callParameters[1] as string;

            string[] arrayLinks = null;
            if (!Misc.IsStringEmpty(links))
                arrayLinks = links.Split(',');

            if (arrayLinks == null)
            {
                MessageBox.Show("Выберите документы.",
                    "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return null;
            }

            // The message asks the user to save local documents to the server first, so the file
            // is written only for selections this check does not flag.
            if (Utils.HasNegativeLinks(arrayLinks))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер.",
                    "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return null;
            }

            PluginEod pluginEod = new PluginEod();
            // Rejoining with commas restores the string form; for example, "3,7" is split into
            // {"3","7"} and sent again as "3,7".
            pluginEod.SaveFile(schema.ObjectCode, string.Join(",", arrayLinks));
            return null;
        }
        #endregion
    }
}
