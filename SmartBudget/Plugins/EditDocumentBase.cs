/*
 * Opens selected documents for editing, and how depends on the calling form. A modal caller gets
 * one modal editor for the first link only. A modeless caller gets a modeless editor for each
 * link.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Редактирование документа
    /// </summary>
    public class EditDocumentBase
    {
        protected static Object Exec(string links, IDocumentSchema schema, IDocumentList list,
                         Form form)
        {
            if (Misc.IsStringEmpty(links))
            {
                MessageBox.Show("Выберите документ  для редактирования.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            // TrimEnd drops trailing commas before the split, so "12,15," gives ["12","15"] and
            // not an array ending with an empty element.
            string[] linksArr = links.TrimEnd(',').Split(',');

            // With a modal caller only linksArr[0] is edited even when several links were
            // selected, and ShowDialog blocks until that editor closes.
            if (form.Modal)
            {
                //Если форма модальная, то она была вызвана в protocol
                FormDocument frm = new FormDocument(new Document(schema, linksArr[0], list), true);
                frm.ShowDialog();
            }
            else
            {
                //Если форма не модальная, то редактируются все выбранные документы
                foreach (string l in linksArr)
                {
                    FormDocument frm = new FormDocument(schema, l, list);
                    frm.Show();
                }
            }
            return null;
        }
    }
}
