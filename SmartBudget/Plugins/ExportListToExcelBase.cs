/*
 * Saves the whole document list grid as an .xls file in a folder the user picks, with a file name
 * taken from the schema's ObjectName. Cancelling the folder dialog ends the command with nothing
 * written. Export errors are logged and reported to the user and not thrown.
 */
using System;
using VALSANO.Web.SmartBudget.KSBase;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.DocumentClasses;
using System.IO;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinGrid;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Экспорт в Excel
    /// </summary>
    public class ExportListToExcelBase
    {
        protected static Object Exec(UltraGrid ultraGrid, DocumentSchema schema)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            // For the folder C:\Out and ObjectName "Acts" the path is C:\Out\Acts.xls.
            string fileName = string.Format("{0}{1}{2}.xls", fbd.SelectedPath, Path.DirectorySeparatorChar, schema.ObjectName);
            UltraGridExcelExporter ultraGridExcelExporter = new UltraGridExcelExporter();
            try
            {
                ultraGridExcelExporter.Export(ultraGrid, fileName);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при экспорте списка документов в Excel. ", ex);
                MessageBox.Show("Не удалось выгрузить список документов в Excel.", "Ошибка", 
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return null;
        }
    }
}
