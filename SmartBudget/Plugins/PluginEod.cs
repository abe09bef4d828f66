/*
 * Asks the web service to build exchange files for the given documents, then writes them into a
 * folder the user picks. Control runs from the proxy check to the server request, the unpacking of
 * the returned DataTable and the folder dialog, then writes one file per row. Any failure stops
 * the flow with a message. The server does its work before the dialog opens, so cancelling the
 * dialog discards the generated files.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Файлы обмена ЭоД: сервер формирует их для документов (GEdFlTx), они записываются в выбранную папку
    /// </summary>
    public class PluginEod
    {
        /// <summary>
        /// Формирует на сервере файлы обмена документов links (через запятую) объекта objectCode и сохраняет их в
        /// папку, которую выберет пользователь (в windows-1251, как их читает прием)
        /// </summary>
        public void SaveFile(string objectCode, string links)
        {
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (sgr.ShowErrMsg("Не удалось сформировать файл обмена. "))
            {
                return;
            }
            ServerQueryResult result = sgr.Service.GetEdeFileText(SmartClientSettings.ConnectionString, objectCode, links);
            if (result.ShowErrMsg("Не удалось сформировать файл обмена. "))
            {
                return;
            }
            // D holds a packed DataTable with a "filename" and a "text" column, one row per file.
            DataTable files = Misc.UnPackData<DataTable>((byte[])result.D);

            var dialog = new FolderBrowserDialog { Description = "Папка для файлов обмена ЭоД" };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            var saved = new StringBuilder();
            try
            {
                foreach (DataRow row in files.Rows)
                {
                    string fileName = Path.Combine(dialog.SelectedPath, Convert.ToString(row["filename"]));
                    // An existing file with the same name is overwritten.
                    File.WriteAllText(fileName, Convert.ToString(row["text"]), Encoding.GetEncoding("windows-1251"));
                    saved.AppendLine(fileName);
                }
            }
            catch (Exception ex)
            {
                // Files written before the failing row stay on disk, and the message does not say
                // which ones they are.
                ClientLogger.Error("Ошибка записи файла обмена ЭоД", ex);
                MessageBox.Show(string.Format("Ошибка записи файла обмена. {0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(string.Format("Сохранены файлы обмена:\r\n{0}", saved), "Файл обмена ЭоД", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
