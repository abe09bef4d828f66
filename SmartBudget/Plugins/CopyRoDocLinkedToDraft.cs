/*
 * Copies the single active document of a list form into drafts. It first checks that a document is
 * selected and that the list is not itself a drafts schema. Every path returns null, and the copy
 * itself runs asynchronously on the form.
 */
using System;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class CopyRoDocLinkedToDraft
    {
        protected static object Exec(FormDocList form, string activeLink, DocumentSchema schema)
        {
            if (Misc.IsStringEmpty(activeLink))
            {
                System.Windows.Forms.MessageBox.Show("Выберите документ для копирования.",
                    "Сообщение", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                return null;
            }
            // Lists that CommonUtils.IsDraftSchema accepts are refused: the object code is logged
            // and an error box is shown instead of copying.
            if (CommonUtils.IsDraftSchema(schema))
            {
                ClientLogger.Error(String.Format("Невозможно скопировать в черновики {0}.", schema.ObjectCode));
                System.Windows.Forms.MessageBox.Show("Некорректные параметры вызова модуля.",
                    "Ошибка вызова модуля", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return null;
            }
            form.CopyToDraftAsync(new string[] {activeLink}, LinkCopyMode.Draft);
            return null;
        }
    }
}
