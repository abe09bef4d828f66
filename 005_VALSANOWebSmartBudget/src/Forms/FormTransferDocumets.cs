using System;
using System.Diagnostics;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Перенос документов других организаций на сервер. Здесь - только открытие файла в MS Word, которое
    /// вызывает электронный прием (FormEDE); сама форма - часть работы переноса документов
    /// </summary>
    public partial class FormTransferDocumets : Form
    {
        /// <summary>Открывает файл (html-протокол) в MS Word</summary>
        public static void OpenWithWord(string fileName)
        {
            try
            {
                Process.Start("winword.exe", string.Format("\"{0}\"", fileName));
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка открытия файла {0} в MS Word", fileName), ex);
                MessageBox.Show(string.Format("Не удалось открыть файл в MS Word. {0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
