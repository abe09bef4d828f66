/*
 * Starts Excel-based work in two ways. The constructor calls the RunExcel export of a native
 * control with two paths and logs any exception instead of throwing. OpenFile checks the file
 * name, reuses a running Excel instance or starts a new one, makes it visible, opens the workbook
 * and returns the application object. Failures after the argument checks are logged, shown to the
 * user in a message box and turned into a null return.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel=Microsoft.Office.Interop.Excel;

namespace VALSANO.Web.SmartBudget.KSBase
{
    public class ExcelWrapper
    {
        [DllImport("XCrypt10.ocx")]
        private static extern bool RunExcel(string xlPath, string iniPath);

        public ExcelWrapper(string repmaker, string ini)
        {
            
            try
            {
                // The bool returned by RunExcel is ignored; only exceptions, such as a missing
                // library or entry point, reach the log.
                RunExcel(repmaker, ini);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка во время генерации отчетов в Excel", ex);
            }

        }

        /// <summary>
        /// Открывает файл в Excel
        /// </summary>
        /// <param name="fileName">Файл, который необходимо открыть в Excel</param>
        /// <returns>Возвращает созданный объект Excel.Application</returns>
        public static Excel.Application OpenFile(string fileName)
        {
            // These checks sit outside the try, so an empty name or a missing file reaches the
            // caller as an exception rather than a message box.
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName", "Не задано имя файла, открываемого в Excel");

            if (!File.Exists(fileName))
                throw new FileNotFoundException("Файл, который необходимо открыть в Excel не найден", fileName);

            ClientLogger.Debug(string.Format("Открываем файл {0} в Excel", fileName));
            try
            {
                Excel.Application excel;
                // Пробуем получить открытый excel чтобы каждый раз не запускался excel
                try
                {
                    // GetActiveObject throws when no Excel instance is registered as running; the
                    // bare catch below then starts a new one.
                    object activeObject = Marshal.GetActiveObject("Excel.Application");
                    if (activeObject == null)
                        excel = new Excel.ApplicationClass();
                    else
                        excel = (Excel.Application) activeObject;
                }
                catch
                {
                    excel = new Excel.ApplicationClass();
                }
                excel.Visible = true;
                // The fourteen Type.Missing arguments leave every optional Workbooks.Open
                // parameter at Excel's default.
                excel.Workbooks.Open(fileName,
                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                    Type.Missing, Type.Missing);
                return excel;
            }
            catch(Exception ex)
            {
                ClientLogger.Error("Ошибка при попытке открыть файл в Excel", ex);
                MessageBox.Show("Не удалось открыть файл в Excel", "Внимание", MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                // Callers must check for null, which signals that Excel could not be started or
                // the file could not be opened.
                return null;
            }
        }
    }
}
