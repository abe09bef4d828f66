using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Excel;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Общие функции клиента
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// Показывает ошибку результата (сообщение пользователю, иначе сообщение сервера); true - была ошибка
        /// </summary>
        public static bool ShowErrMsg(this ServerResult result, string prefix)
        {
            if (result != null && result.S)
            {
                return false;
            }
            string message = result == null ? "Нет результата операции." : !Misc.IsStringEmpty(result.U) ? result.U : result.L;
            ClientLogger.Error(String.Format("{0}{1}", prefix, result == null ? message : result.L));
            MessageBox.Show(String.Format("{0}{1}", prefix, message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }

        /// <summary>
        /// Показывает ошибку загрузки объекта; true - была ошибка
        /// </summary>
        public static bool ShowErrMsg(ILoadResult loaded, string prefix)
        {
            return ShowErrMsg(loaded == null ? null : loaded.LoadResult, prefix);
        }

        /// <summary>Схема черновиков (DOCUMENTS_T...)</summary>
        public static bool IsDraftSchema(DocumentSchema schema)
        {
            return schema.ObjectCode.StartsWith("DOCUMENTS_T", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>Есть ли среди документов локальные (закэшированные)</summary>
        public static bool HasLocalDocuments(IDocumentSchema schema, string[] links)
        {
            return links.Any(link => new Document(schema, link, null).IsCached);
        }

        // электронная подпись
        /// <summary>
        /// Можно ли менять документ на сервере (например, подписывать): нельзя, если он не сохранен на сервер
        /// (отрицательный линк) или есть его локальная копия; msg - причина
        /// </summary>
        public static bool IsAllowServerModify(string docCode, string link, out string msg)
        {
            bool allow = !Misc.IsStringEmpty(link) && !link.StartsWith("-") && !HasLocalDocuments(new DocumentSchema(docCode), new[] { link });
            msg = allow ? "" : String.Format("Документ {0} локальный: предварительно сохраните его на сервер.", link);
            return allow;
        }

        /// <summary>
        /// Выполняет SQL на сервере (EPD); D результата - DataSet
        /// </summary>
        public static ServerResult GetDataSet(string sql)
        {
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            return sgr.S ? GetDataSet(sgr.Service, sql) : (ServerResult)sgr;
        }

        /// <summary>
        /// Выполняет SQL на сервере (EPD) через уже полученный прокси service; D результата - DataSet
        /// </summary>
        public static ServerQueryResult GetDataSet(KSSmartService service, string sql)
        {
            ServerQueryResult result = service.ExecutePackedDS(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(sql));
            if (result.S)
            {
                result.D = Misc.UnPackData<DataSet>((byte[])result.D);
            }
            return result;
        }

        /// <summary>
        /// Отметка в строке состояния, получены ли данные с сервера или из локального кэша
        /// </summary>
        public static void SetStatusImage(UltraStatusBar statusBar, bool fromService)
        {
            if (statusBar.IsDisposed)
            {
                return;
            }
            UltraStatusPanel panel = statusBar.Panels["image"];
            panel.Text = fromService ? "С" : "К";
            panel.ToolTipText = fromService ? "Данные получены с сервера" : "Данные загружены из локального кэша";
        }

        /// <summary>
        /// Вызывает модули xml-сценария: каждый дочерний элемент корня - строка вызова плагина; не xml - одна строка вызова
        /// </summary>
        public static void ExecuteXmlPlugins(object pressedTool, string xml, ArgumentResolverHandler argResolver)
        {
            string toolKey = pressedTool as string ?? "";
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                Utils.ExecutePlugin(xml, toolKey, argResolver);
                return;
            }
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (!Misc.IsStringEmpty(node.InnerText))
                {
                    Utils.ExecutePlugin(node.InnerText.Trim(), toolKey, argResolver);
                }
            }
        }

        /// <summary>
        /// Выполняет сервисный режим toolCode над документами links типа objCode (ESM) и показывает его протокол
        /// </summary>
        public static void ExecServiceModule(string objCode, string toolCode, string[] links)
        {
            ServerResult result;
            try
            {
                ClientLogger.Debug(String.Format("Выполнение сервисного режима {0} документов {1}", toolCode, objCode));
                ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                result = sgr.S ? sgr.Service.ExecuteServiceMode(SmartClientSettings.ConnectionString, objCode, toolCode, links) : (ServerResult)sgr;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка выполнения сервисного режима через Web-сервис. ", ex);
                result = ServiceWrapper.GetResultObject(null, ex);
            }
            if (ShowErrMsg(result, "Ошибка выполнения сервисного режима. "))
            {
                return;
            }
            string protocol = Misc.UnPackData<string>((byte[])((ServerQueryResult)result).D);
            using (var form = new Forms.FormPrint(protocol) { Text = "Протокол сервисного режима" })
            {
                form.ShowDialog();
            }
        }

        // состояние лицевого счета
        /// <summary>Элементы управления типа T в controls и во вложенных в них</summary>
        public static T[] GetControls<T>(Control.ControlCollection controls) where T : Control
        {
            return controls.OfType<T>().Concat(controls.Cast<Control>().SelectMany(c => GetControls<T>(c.Controls))).ToArray();
        }

        /// <summary>Дата из текста (в формате клиента); false - текст не дата</summary>
        public static bool TryParseDate(string text, out DateTime date)
        {
            return DateTime.TryParse(text, out date);
        }

        /// <summary>
        /// Отмеченные строки грида (колонка checkedKey) - в Excel: заголовок и дата из data, видимые колонки (кроме
        /// отметки) с их заголовками; книга code_время.xls во временной папке открывается в Excel. Имя файла книги;
        /// null - не отмечено ни одной строки
        /// </summary>
        public static object ExportExcel(UltraGrid grid, string code, string checkedKey, global::KSCommon.ExcelPrintParams data)
        {
            UltraGridRow[] rows = grid.Rows.Where(r => r.Cells.IndexOf(checkedKey) >= 0 && true.Equals(r.Cells[checkedKey].Value)).ToArray();
            if (rows.Length == 0)
            {
                MessageBox.Show("Отметьте строки для вывода в Excel.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            var workbook = new Workbook();
            Worksheet sheet = workbook.Worksheets.Add("Лист");
            sheet.Rows[0].Cells[0].Value = data.title;
            sheet.Rows[0].Cells[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            sheet.Rows[1].Cells[0].Value = Misc.IsStringEmpty(data.dateStr) ? "" : "на " + data.dateStr;
            int c = 0;
            foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns.Where(col => !col.Hidden && !col.Key.Equals(checkedKey, StringComparison.InvariantCultureIgnoreCase)))
            {
                sheet.Rows[3].Cells[c].Value = column.Header.Caption;
                sheet.Rows[3].Cells[c].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                sheet.Columns[c].Width = Math.Max(column.Header.Caption.Length, 12) * 256;
                for (int r = 0; r < rows.Length; r++)
                {
                    sheet.Rows[r + 4].Cells[c].Value = rows[r].Cells[column].Value;
                }
                c++;
            }
            string fileName = Path.Combine(Path.GetTempPath(), String.Format("{0}_{1:yyyyMMdd_HHmmss}.xls", code, DateTime.Now));
            BIFF8Writer.WriteWorkbookToFile(workbook, fileName);
            ExcelWrapper.OpenFile(fileName);
            return fileName;
        }
    }
}
