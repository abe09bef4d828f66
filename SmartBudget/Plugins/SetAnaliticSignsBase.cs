/*
 * Opens the analytic-sign dialog for the selected server documents and reloads the document list
 * when the dialog closes with Yes. The selection is split on commas and refused when it is empty
 * or when Utils.HasNegativeLinks finds a link in it.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using KSCommon.Interaction;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class SetAnaliticSignsBase
    {
        protected static Object Exec(string selectedLinks, FormDocList formDocList, string code)
        {
            string[] links = null;

            if (!Misc.IsStringEmpty(selectedLinks))
            {
                links = selectedLinks.Split(',');
            }
            if (null == links)
            {
                MessageBox.Show("Выберите документы!", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            if (Utils.HasNegativeLinks(links))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер.", "Внимание",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            // The code argument and the links go straight to FormAnalitics, and the signs are set
            // inside that dialog, not in this method.
            FormAnalitics form = new FormAnalitics(code, links);

            // Any result other than Yes, such as Cancel or closing the window, skips the reload
            // and leaves the list as it was.
            if (DialogResult.Yes != form.ShowDialog())
            {
                return null;
            }

            formDocList.LoadDocumentListFromServer();
            return null;
        }
    }
}
