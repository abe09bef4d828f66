/*
 * Builds one HTML protocol string and a numeric result from a report DataSet. Init groups the
 * tables into reports, one per table with an XMLHeader column. Each table with an XMLColumn column
 * is a description table, and the table right after it holds its data; the pair becomes HTML
 * through two XSLT passes using files in Settings. The generated reports are wrapped in a template
 * header and footer taken from the database. GetHtmlCode appends any ready HTMLCODE/RESULT tables
 * and keeps the highest result, and AddHtmlCodeToDataSet stores that merged result back into the
 * DataSet as a new table.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class HTMLReport
    {
        /// <summary>
        /// A table with the header column opens a new report, and a table with the data column is a
        /// description table whose next table, at pos + 1, holds its data.
        /// </summary>
        private const string HEADER_COLUMN_NAME_FLAG = "XMLHeader";
        private const string DATA_COLUMN_NAME_FLAG   = "XMLColumn";
        /// <summary>
        /// A table with both of these columns carries ready HTML and its result; the same names are
        /// used for the tables this class builds.
        /// </summary>
        private const string HTMLCODE_COLUMN_NAME    = "HTMLCODE";
        private const string RESULT_COLUMN_NAME      = "RESULT";
        /// <summary>
        /// The prepare stylesheet runs first and its output feeds the HTML stylesheet; both are
        /// read from Settings through GetPathToFile.
        /// </summary>
        private const string XSLT_PREPARE_FILENAME   = "XMLReportPrepareWeb.xslt";
        private const string XSLT_HTML_FILENAME      = "XMLReport.xslt";

        /// <summary>Составляет путь к файлу в каталоге "Settings" веб-сервера.</summary>
        private static string GetPathToFile(string filename) { return string.Format(@"{0}\{1}", HttpContext.Current.Server.MapPath("Settings"), filename); }

        /// <summary>Initialize report data</summary>
        private static List<Report> Init(DataSet ds)
        {
            // Groups table indexes into reports. Example: tables 0 header, 1 description, 2 data,
            // 3 header, 4 description, 5 data give (0,[1]) and (3,[4]), provided the data tables
            // lack the XMLColumn column.
            List<Report> reports = new List<Report>();
            Report r = null;
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dt = ds.Tables[i];
                if (dt.Columns.Contains(HEADER_COLUMN_NAME_FLAG))
                {
                    // A new header closes the open report. Description tables that come before any
                    // header go into a report with header -1.
                    if (r != null) reports.Add(r);
                    r = new Report(i, new List<int>());
                    r.Result = GetResultFromTable(dt);
                }
                if (dt.Columns.Contains(DATA_COLUMN_NAME_FLAG))
                {
                    if (r == null) r = new Report(-1, new List<int>());
                    r.descdata.Add(i);
                    // A report's result is the highest cRepResult found in its header table and
                    // its description tables.
                    r.Result = Math.Max(r.Result, GetResultFromTable(dt));
                }
            }
            // The last open report is kept as well; a DataSet with no marker tables gives an empty
            // list.
            if (r != null) reports.Add(r);
            return reports;
        }

        /// <summary>Generate html-code from raw report data</summary>
        private static HTMLReportData GetNewReportDataFromDataSet(DataSet ds, string connectionString)
        {
            // The template procedure is called with empty header and footer arguments. The first
            // row of its first table supplies the overall HTMLHeader and HTMLFooter.
            string sql = "exec dbo.GetHTMLTemplate @cRepHeader = '', @cRepFooter = ''";
            DataSet dsInit = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(connectionString));

            StringBuilder totalHtml = new StringBuilder();
            int totalResult = 0;

            if (dsInit != null && dsInit.Tables[0].Columns.Contains("HTMLHeader"))
                totalHtml.Append(dsInit.Tables[0].Rows[0]["HTMLHeader"].ToString());
            List<Report> reports = Init(ds);
            for (int r = 0; r < reports.Count; r++)
            {
                Report report = reports[r];
                // A report is skipped when it has no description tables and its result is below 2.
                // Example: a header-only report with cRepResult 1 adds no HTML and does not raise
                // totalResult.
                if (report.descdata.Count != 0 || report.Result >= 2)
                {
                    // Header -1 gets an empty table, so GetPartOfHtmlProtocol wraps the data HTML
                    // with nothing.
                    DataTable htableHeader = (report.header == -1) ? new DataTable() : ds.Tables[report.header];
                    StringBuilder dataHtml = new StringBuilder();
                    for (int i = 0; i < report.descdata.Count; i++)
                        dataHtml.Append(convertDataTable(ds, report.descdata[i]));
                    totalHtml.Append(GetPartOfHtmlProtocol(htableHeader, dataHtml.ToString()));
                    totalResult = Math.Max(totalResult, report.Result);
                }
            }
            if (dsInit != null && dsInit.Tables[0].Columns.Contains("HTMLFooter"))
                totalHtml.Append(dsInit.Tables[0].Rows[0]["HTMLFooter"].ToString());
            return new HTMLReportData(totalHtml.ToString(), totalResult);
        }
        private static string GetPartOfHtmlProtocol(DataTable headerTable, string html)
        {
            //Параметры хранимой процедуры GetHTMLTemplate
            string cRepHeader = "", cRepFooter = "";
            // Reads code/value rows; if a code repeats, its last row wins. The result is
            // cRepHeader + html + cRepFooter, and either part is empty when its row is absent.
            for (int row = 0; row < headerTable.Rows.Count; row++)
            {
                DataRow dr = headerTable.Rows[row];
                switch (dr["code"].ToString())
                { 
                    case "cRepHeader":
                        cRepHeader = dr["value"].ToString();
                        break;
                    case "cRepFooter":
                        cRepFooter = dr["value"].ToString();
                        break;
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(cRepHeader);
            sb.Append(html);
            sb.Append(cRepFooter);
            return sb.ToString();
        }
        /// <summary>
        /// Returns the first cRepResult value that parses as an int and skips rows that do not
        /// parse. Example: rows "x" then "2" give 2; with no such row the result is 0.
        /// </summary>
        private static int GetResultFromTable(DataTable dt)
        {
            for (int row = 0; row < dt.Rows.Count; row++)
            {
                DataRow dr = dt.Rows[row];
                int iResult = 0; 
                string s = dr["code"].ToString();
                switch (s) 
                {
                    case "cRepResult":
                        if (int.TryParse(dr["value"].ToString(), out iResult))
                            return iResult;
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Переводит DataTable в html строку
        /// </summary>
        private static string convertDataTable(DataSet ds, int pos)
        {
            // Формируем xml (текст)
            string stringxml = "";
            using(TextWriter stringWriter = new StringWriter())
            {
                // Both tables are written under one root element, so they form a single XML
                // document.
                stringWriter.WriteLine("<?xml version = '1.0' encoding='utf-8' standalone='yes'?>\n<root>");
                DataTable dta = ds.Tables[pos];
                DataTable dtd = ds.Tables[pos + 1];
                string dsname = ds.DataSetName;
                string dtaname = dta.TableName;
                // DataSetName and TableName are renamed only while WriteXml runs, so the written
                // elements are named Description/row and Data/row. The original names are restored
                // so the caller's DataSet keeps them.
                ds.DataSetName = "Description";
                dta.TableName = "row";
                dta.WriteXml(stringWriter);
                dta.TableName = dtaname;
                dtaname = dtd.TableName;
                ds.DataSetName = "Data";
                dtd.TableName = "row";
                dtd.WriteXml(stringWriter);
                dtd.TableName = dtaname;
                ds.DataSetName = dsname;
                stringWriter.WriteLine("\n</root>");
                stringxml = stringWriter.ToString();
            }
            // Формируем документ (загружаем наш xml)
            XmlDocument doc = new XmlDocument();
            // Each step sets HelpLink, logs the failing input where one exists and rethrows, so
            // any failure stops the whole report build.
            try { doc.LoadXml(stringxml); }
            catch (Exception ex)
            {
                ex.HelpLink = "Ошибка перевода DataTable в XML";
                Logger.Error(stringxml, ex);
                throw ex;
            }
            // Сначала, подготавливаем xml документ к читабельному виду на html странице.
            //Загружаем трансформацию
            XmlDocument xslt = new XmlDocument();
            try { xslt.Load(GetPathToFile(XSLT_PREPARE_FILENAME)); }
            catch (Exception ex)
            {
                ex.HelpLink = string.Format("Ошибка загрузки {0}", XSLT_PREPARE_FILENAME);
                Logger.Error("", ex);
                throw ex;
            }
            // Делаем преобразование 
            string docTransfered = "";
            // The first pass output is parsed back into doc, so the second pass works on the
            // prepared XML.
            try { docTransfered = getTansformedDocument(xslt, doc); }
            catch (Exception ex)
            {
                ex.HelpLink = string.Format("Ошибка первой трансформации {0}", XSLT_PREPARE_FILENAME);
                Logger.Error("", ex);
                throw ex;
            }
            // Загружаем новый документ 
            try { doc.LoadXml(docTransfered); }
            catch (Exception ex)
            {
                ex.HelpLink = string.Format("Некорректный результат первой трансформации {0}", XSLT_PREPARE_FILENAME);
                Logger.Error(docTransfered, ex);
                throw ex;
            }
            // Теперь, преобразовываем подготовленный xml в html
            // Загружаем трансформацию
            try { xslt.Load(GetPathToFile(XSLT_HTML_FILENAME)); }
            catch (Exception ex)
            {
                ex.HelpLink = string.Format("Ошибка загрузки {0}", XSLT_HTML_FILENAME);
                Logger.Error("", ex);
                throw ex;
            }
            // Делаем преобразование 
            string Transformed = "";
            try { Transformed = getTansformedDocument(xslt, doc); }
            catch (Exception ex)
            {
                ex.HelpLink = string.Format("Ошибка второй трансформации {0}", XSLT_HTML_FILENAME);
                Logger.Error("", ex);
                throw ex;
            }
            return Transformed;
        }
        /// <summary>
        /// Преобразует XML документ в HTML текст
        /// </summary>
        /// <param name="xslt">Xml описание преобразования</param>
        /// <param name="xml">Процедура XML</param>
        private static string getTansformedDocument(XmlDocument xslt, XmlDocument xml)
        {
            // Строка для результата
            StringBuilder sb = new StringBuilder();
            // Преобразование
            XslCompiledTransform xslcTransform = new XslCompiledTransform();
            // The stylesheet is compiled on every call, which is twice per description table.
            xslcTransform.Load(xslt);
            // Ридер для документа
            TextReader tReader = new StringReader(xml.InnerXml);
            // The document is serialized through InnerXml and read again as a fresh XmlReader.
            XmlReader xReader = XmlReader.Create(tReader);
            // Делаем преобразование
            XmlWriterSettings settings = new XmlWriterSettings();
            // Auto conformance lets the output be a fragment, such as HTML with several top-level
            // elements, instead of one well-formed document.
            settings.ConformanceLevel = ConformanceLevel.Auto;
            XmlWriter xWriter = XmlWriter.Create(sb, settings);
            xslcTransform.Transform(xReader, xWriter);
            return sb.ToString();
        }
        /// <summary>
        /// Описывает отчет
        /// </summary>
        private class Report
        {
            /// <summary>Таблица заголовка html</summary>
            public int header;
            /// <summary>Описание + данные</summary>
            public List<int> descdata;
            /// <summary>Результат выполнения</summary>
            public int Result;
            /// <summary>
            /// Result is not set here, so it starts at 0 until Init assigns it.
            /// </summary>
            public Report(int header, List<int> descdata)
            {
                this.header = header;
                this.descdata = descdata;
            }
        }

        /// <summary>Возвращает информацию о том, что в переданном отчете есть исходные данные</summary>
        /// <param name="ds">используемый при анализе набор данных</param>
        /// <returns>true - если есть, иначе false</returns>
        public static bool ExistsRawReport(DataSet ds)
        {
            // Returns true if any table has either marker column; IndexOf > -1 is the same test as
            // Contains.
            if (ds == null) return false;            
            
            foreach (DataTable table in ds.Tables)
                if (table.Columns.IndexOf(HEADER_COLUMN_NAME_FLAG) > -1 || table.Columns.Contains(DATA_COLUMN_NAME_FLAG))
                    return true;
            
            return false;
        }

        /// <summary>Возвращает информацию о том, что в переданном отчете есть код html протокола</summary>
        /// <param name="ds">используемый при анализе набор данных</param>
        /// <returns>true - если есть, иначе false</returns>
        public static bool ExistsHtmlCodeAndResult(DataSet ds)
        {
            // Both columns must be in the same table; having them in different tables does not
            // count.
            if (ds == null) return false;

            foreach (DataTable table in ds.Tables)
                if (table.Columns.IndexOf(HTMLCODE_COLUMN_NAME) > -1 && table.Columns.IndexOf(RESULT_COLUMN_NAME) > -1)
                    return true;

            return false;
        }

        /// <summary>Возвращает строку, содержащую код html протокола</summary>
        /// <param name="ds">используемый при анализе набор данных</param>
        /// <param name="connectionString">строка подключения</param>
        /// <returns>HTMLReportData</returns>
        public static HTMLReportData GetHtmlCode(DataSet ds, string connectionString)
        {
            if (ds == null) return new HTMLReportData();

            List<HTMLReportData> rds = new List<HTMLReportData>();

            // The generated report comes first, followed by the ready tables in DataSet order.
            if (ExistsRawReport(ds))
                rds.Add(GetNewReportDataFromDataSet(ds, connectionString));

            if (ExistsHtmlCodeAndResult(ds))
            {
                foreach (DataTable table in ds.Tables)
                {
                    // Only the first row of each ready table is used, and tables with no rows are
                    // skipped.
                    if (table.Rows.Count > 0 && table.Columns.Contains(HTMLCODE_COLUMN_NAME) && table.Columns.Contains(RESULT_COLUMN_NAME))
                        rds.Add(new HTMLReportData(table.Rows[0][HTMLCODE_COLUMN_NAME].ToString(), table.Rows[0][RESULT_COLUMN_NAME].ToString()));
                }
            }

            {
                StringBuilder sb = new StringBuilder();
                int result = 0;
                // The HTML parts are joined in list order, and the result is the maximum, never
                // below 0. Example: parts with results 1 and 3 give 3.
                foreach (HTMLReportData rd in rds)
                {
                    sb.Append(rd.HTMLCode);
                    result = Math.Max(result, rd.Result);
                }
                return new HTMLReportData(sb.ToString(), result);
            }
        }

        /// <summary>Возвращает строку, содержащую код html протокола</summary>
        /// <param name="ds">используемый при анализе набор данных</param>
        /// <param name="connectionString">строка подключения</param>
        /// <returns>DataRow</returns>
        public static DataRow GetHtmlCodeRow(DataSet ds, string connectionString)
        {
            // Builds a new one-row table with the merged HTML and result and returns that row; the
            // table is not added to the given DataSet.
            HTMLReportData result = GetHtmlCode(ds, connectionString);
            DataTable dt = new DataTable();
            dt.Columns.Add(HTMLCODE_COLUMN_NAME, typeof(string));
            dt.Columns.Add(RESULT_COLUMN_NAME, typeof(int));
            dt.Rows.Add(result.HTMLCode, result.Result);
            return dt.Rows[0];
        }

        /// <summary>Добавляет в набор данных таблицу, содержащую код html протокола</summary>
        /// <param name="ds">добавляемый набор данных</param>
        /// <param name="connectionString">строка подключения</param>
        public static void AddHtmlCodeToDataSet(DataSet ds, string connectionString)
        {
            if (ds == null) return;

            // A DataSet that already has an HTMLCODE/RESULT table is left alone, so repeated calls
            // add no second table.
            if (ExistsHtmlCodeAndResult(ds)) return;

            // Any raw report tables in the DataSet are merged into this table, and they stay in
            // the DataSet after it is added.
            HTMLReportData result = GetHtmlCode(ds, connectionString);
            
            // The table is named with a new GUID so its name does not clash with existing tables
            // in the DataSet.
            DataTable dt = new DataTable(Guid.NewGuid().ToString());
            dt.Columns.Add(HTMLCODE_COLUMN_NAME, typeof(string));
            dt.Columns.Add(RESULT_COLUMN_NAME, typeof(int));
            dt.Rows.Add(result.HTMLCode, result.Result);
            ds.Tables.Add(dt);
            // AcceptChanges commits pending changes in the whole DataSet, not only in the new
            // table.
            ds.AcceptChanges();
        }
    }
 }
