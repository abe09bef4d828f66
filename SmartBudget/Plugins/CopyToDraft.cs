/*
 * Copies the documents selected in a list form to drafts, without their facts. The first parameter
 * holds the links as one comma-separated string. An empty selection stops with a message.
 * Otherwise the split links go to the form's copy method.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Элемент управления -> копировать на черновик
    /// </summary>
    [CallParameters("ACTIVE_LINKS, FORM")]
    public class CopyToDraft : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // A non-string parameter becomes null and counts as no selection; for example, "12,15"
            // splits into {"12","15"}.
            string activeLinks = callParameters[0] as string;
            string[] arrayLinks = null;
            if (!Misc.IsStringEmpty(activeLinks))
                arrayLinks = activeLinks.Split(',');

            if (arrayLinks == null)
            {
                MessageBox.Show("Выберите документы для копирования.",
                    "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return null;
            }

            FormDocList list = (FormDocList)callParameters[1];
            // The split strings are passed unchanged, so any spaces around the commas stay in the
            // links.
            list.CopyToDraftAsync(arrayLinks, LinkCopyMode.WithoutFacts);
            return null;
        }

        #endregion
    }
}
