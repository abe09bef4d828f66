/*
 * Exports local document files: UnloadFiles asks for a target folder and copies each given file
 * into it under its own file name, overwriting files of the same name. A file that fails is logged
 * and skipped, and a final message shows how many of the total were copied.
 */
using System;
using System.IO;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Локальные (временные) документы: выгрузка их файлов в выбранную папку
    /// </summary>
    public class FormSelectTemporary : Form
    {
        public FormSelectTemporary(bool selectMode, bool multiSelect)
        {
            Text = "Локальные документы";
        }

        /// <summary>
        /// Копирует файлы локальных документов в папку, выбранную пользователем
        /// </summary>
        public void UnloadFiles(string[] paths)
        {
            using (var dialog = new FolderBrowserDialog { Description = "Папка для выгрузки локальных документов" })
            {
                // Cancelling the dialog copies nothing and shows no message.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                int count = 0;
                foreach (string path in paths)
                {
                    try
                    {
                        // Two sources with the same file name end as one file, the later one
                        // overwriting the earlier, yet both are counted.
                        File.Copy(path, Path.Combine(dialog.SelectedPath, Path.GetFileName(path)), true);
                        count++;
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error(String.Format("Ошибка выгрузки локального документа {0}. ", path), ex);
                    }
                }
                MessageBox.Show(String.Format("Выгружено документов: {0} из {1}.", count, paths.Length), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
