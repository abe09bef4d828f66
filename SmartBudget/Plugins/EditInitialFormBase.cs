/*
 * Opens the graphic image of the selected server documents in one modal document form. After
 * splitting the comma-separated links, it refuses when any of them are local. It then loads the
 * schema DOCUMENTS_X401002_SHOW through ObjectManager with a progress display, and stops with a
 * logged error if that load failed. The loaded schema, the list and the links are combined into an
 * InitialDocument for the form, and every list check is cleared once the form closes.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.KSCommon.Properties;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Редактирование графического образа документа
    /// </summary>
    public class EditInitialFormBase
    {
        protected static Object Exec(string links, DocumentList docList)
        {
            string[] linksArr = null;

            if (!Misc.IsStringEmpty(links))
            {
                linksArr = links.Split(',');
            }

            if (linksArr == null)
            {
                MessageBox.Show("Выберите документы для редактирования.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            // проверка на существование локальных документов
            if (CommonUtils.HasLocalDocuments(docList.Schema, linksArr))
            {
                // The whole command is refused if CommonUtils.HasLocalDocuments finds even one
                // local document among the links.
                MessageBox.Show("Предварительно сохраните локальный(е) документ(ы) на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            // -----------------------
            // Загрузка схемы формы документа 
            DocumentSchema docViewSchema = new DocumentSchema("DOCUMENTS_X401002_SHOW");
            ObjectManager mgr = ObjectManager.PrepareManager(docViewSchema);
            mgr.LoadWithProgress();

            // -----------------------
            // Проверка загрузки схемы документа

            if (!docViewSchema.LoadResult.S)
            {
                // LoadResult.S false marks a failed load, and LoadResult.L supplies the text
                // appended to the logged error; in that case no form is opened.
                ClientLogger.Error(string.Format("Ошибка загрузки схемы образа документа. {0}", docViewSchema.LoadResult.L));
                return null;
            }
            mgr = null;

            // -----------------------
            // Открыть DocumentForm для первичного документа

            InitialDocument doc = new InitialDocument(docViewSchema, docList, linksArr);
            FormDocument frm = new FormDocument(doc, true);
            frm.ShowDialog();

            // This runs only after ShowDialog returns, so the selection is cleared after the modal
            // form closes, whatever the user did in it.
            docList.SetAllChecks(false);

            return null;
        }
    }
}
