using System.Diagnostics;
using System.IO;
using System.Linq;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Открытие файлов построенных отчетов
    /// </summary>
    public static class ReportClass
    {
        private static readonly string[] m_excelFiles = { ".xls", ".xlsx", ".xml" };

        /// <summary>
        /// Открывает файл отчета программой его типа: книги - в Excel (ExcelWrapper), остальные - программой,
        /// связанной с типом файла, с аргументами args
        /// </summary>
        public static void RunProcess(string file, string args)
        {
            ClientLogger.Debug(string.Format("Открываем отчет {0}", file));
            if (m_excelFiles.Contains(Path.GetExtension(file).ToLowerInvariant()))
            {
                ExcelWrapper.OpenFile(file);
                return;
            }
            Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = true });
        }
    }
}
