// Stand-in for the Allabex report maker, which can't be had here: it fills a report template (a SpreadsheetML 2003
// workbook) with the report's data and writes the report's workbooks.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Allabex.Repmaker
{
    public static class ReportMaker
    {
        private const string SS = "urn:schemas-microsoft-com:office:spreadsheet";
        private static readonly Regex m_field = new Regex(@"\[(\w+)(?:\.(\w+))?\]");

        /// <summary>
        /// Most rows of a sheet (Excel 97-2003); a longer report is split into books
        /// </summary>
        public static int MaxRows = 65536;

        /// <summary>
        /// Fills the template: "[name]" in a cell is the report setting name (table c_nastr: Nastr, Value), a row with
        /// "[table.field]" is repeated for each row of the table. Writes outFile, or outFile_1, outFile_2... when the
        /// longest table does not fit into one sheet, and gives the books written.
        /// </summary>
        public static List<string> Make(string template, DataSet data, string outFile)
        {
            var settings = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (data.Tables.Contains("c_nastr"))
            {
                foreach (DataRow row in data.Tables["c_nastr"].Rows)
                {
                    settings[Convert.ToString(row[0])] = row[1];
                }
            }
            var source = new XmlDocument();
            source.Load(template);
            var ns = new XmlNamespaceManager(source.NameTable);
            ns.AddNamespace("ss", SS);
            int fixedRows = source.SelectNodes("//ss:Table/ss:Row", ns).Count;
            DataTable longest = m_field.Matches(source.DocumentElement.InnerText).Cast<Match>().Where(m => m.Groups[2].Success && data.Tables.Contains(m.Groups[1].Value))
                .Select(m => data.Tables[m.Groups[1].Value]).OrderByDescending(t => t.Rows.Count).FirstOrDefault();
            int perBook = Math.Max(1, MaxRows - fixedRows);
            int count = longest == null ? 1 : Math.Max(1, (longest.Rows.Count + perBook - 1) / perBook);
            var books = new List<string>();
            for (int book = 0; book < count; book++)
            {
                var doc = (XmlDocument)source.CloneNode(true);
                foreach (XmlElement table in doc.SelectNodes("//ss:Table", ns))
                {
                    table.RemoveAttribute("ExpandedRowCount", SS);
                    foreach (XmlElement row in table.SelectNodes("ss:Row", ns).Cast<XmlElement>().ToList())
                    {
                        Match band = m_field.Matches(row.InnerText).Cast<Match>().FirstOrDefault(m => m.Groups[2].Success && data.Tables.Contains(m.Groups[1].Value));
                        if (band == null)
                        {
                            Fill(row, settings, null, ns);
                            continue;
                        }
                        DataTable rows = data.Tables[band.Groups[1].Value];
                        IEnumerable<DataRow> part = rows == longest ? rows.Rows.Cast<DataRow>().Skip(book * perBook).Take(perBook) : rows.Rows.Cast<DataRow>();
                        foreach (DataRow dataRow in part)
                        {
                            table.InsertBefore(Fill((XmlElement)row.CloneNode(true), settings, dataRow, ns), row);
                        }
                        table.RemoveChild(row);
                    }
                }
                string file = count == 1 ? outFile : Path.Combine(Path.GetDirectoryName(outFile),
                    string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(outFile), book + 1, Path.GetExtension(outFile)));
                doc.Save(file);
                books.Add(file);
            }
            return books;
        }

        /// <summary>
        /// Puts the values into the cells of a row; a number cell whose value is not a number becomes a text cell
        /// </summary>
        private static XmlElement Fill(XmlElement row, Dictionary<string, object> settings, DataRow dataRow, XmlNamespaceManager ns)
        {
            foreach (XmlElement cell in row.SelectNodes("ss:Cell/ss:Data", ns))
            {
                string text = m_field.Replace(cell.InnerText, m =>
                {
                    object value;
                    if (m.Groups[2].Success)
                    {
                        value = dataRow != null && dataRow.Table.TableName.Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase)
                            && dataRow.Table.Columns.Contains(m.Groups[2].Value) ? dataRow[m.Groups[2].Value] : null;
                    }
                    else if (!settings.TryGetValue(m.Groups[1].Value, out value))
                    {
                        return m.Value;
                    }
                    return value is DateTime date ? date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                });
                cell.InnerText = text;
                if (cell.GetAttribute("Type", SS) == "Number" && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double _))
                {
                    cell.SetAttribute("Type", SS, "String");
                }
            }
            return row;
        }
    }
}
