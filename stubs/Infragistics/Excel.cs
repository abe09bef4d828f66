// Stands in for the Infragistics WinForms controls, which can't be had here: the Excel workbook
// model and the grid exporter. The "BIFF8" writer writes SpreadsheetML 2003 (XML), which Excel and
// LibreOffice open by content whatever the file's extension.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Infragistics.Excel;

namespace Infragistics.Excel
{
    public enum ExcelDefaultableBoolean { Default, True, False }
    public enum CellBorderLineStyle { Default, None, Thin }
    public enum FillPatternStyle { Default, None, Solid }

    public class Workbook
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();
    }

    public class WorksheetCollection : List<Worksheet>
    {
        public Worksheet Add(string name)
        {
            var sheet = new Worksheet { Name = name };
            Add(sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        public string Name { get; set; }
        public IndexedCollection<WorksheetRow> Rows { get; } = new IndexedCollection<WorksheetRow>();
        public IndexedCollection<WorksheetColumn> Columns { get; } = new IndexedCollection<WorksheetColumn>();
    }

    /// <summary>Rows, cells and columns by index, made when first asked for.</summary>
    public class IndexedCollection<T> where T : new()
    {
        private readonly SortedDictionary<int, T> m_items = new SortedDictionary<int, T>();

        public T this[int index]
        {
            get
            {
                if (!m_items.TryGetValue(index, out T item))
                {
                    m_items[index] = item = new T();
                }
                return item;
            }
        }

        internal IEnumerable<KeyValuePair<int, T>> Items => m_items;
    }

    public class WorksheetRow
    {
        public IndexedCollection<WorksheetCell> Cells { get; } = new IndexedCollection<WorksheetCell>();
    }

    public class WorksheetColumn
    {
        /// <summary>In 1/256 of a character's width.</summary>
        public int Width { get; set; }
    }

    public class WorksheetCell
    {
        public object Value { get; set; }
        public CellFormat CellFormat { get; } = new CellFormat();
    }

    public class CellFormat
    {
        public WorkbookFont Font { get; } = new WorkbookFont();
        public CellBorderLineStyle TopBorderStyle { get; set; }
        public CellBorderLineStyle BottomBorderStyle { get; set; }
        public CellBorderLineStyle LeftBorderStyle { get; set; }
        public CellBorderLineStyle RightBorderStyle { get; set; }
        public FillPatternStyle FillPattern { get; set; }
        public Color FillPatternForegroundColor { get; set; }
    }

    public class WorkbookFont
    {
        public ExcelDefaultableBoolean Bold { get; set; }

        /// <summary>In twips, 1/20 of a point.</summary>
        public int Height { get; set; }
    }

    public static class BIFF8Writer
    {
        private const string Namespace = "urn:schemas-microsoft-com:office:spreadsheet";

        public static void WriteWorkbookToFile(Workbook workbook, string fileName)
        {
            var styles = new List<string>();
            var body = new StringBuilder();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<Worksheet> sheets = workbook.Worksheets.Count > 0 ? workbook.Worksheets : new List<Worksheet> { new Worksheet() };
            foreach (Worksheet sheet in sheets)
            {
                body.Append("<Worksheet ss:Name=\"").Append(Escape(SheetName(sheet.Name, names))).Append("\"><Table>\n");
                foreach (KeyValuePair<int, WorksheetColumn> column in sheet.Columns.Items.Where(c => c.Value.Width > 0))
                {
                    body.AppendFormat(CultureInfo.InvariantCulture, "<Column ss:Index=\"{0}\" ss:Width=\"{1:0.##}\"/>\n", column.Key + 1, column.Value.Width * 5.25 / 256);
                }
                foreach (KeyValuePair<int, WorksheetRow> row in sheet.Rows.Items)
                {
                    body.AppendFormat("<Row ss:Index=\"{0}\">", row.Key + 1);
                    foreach (KeyValuePair<int, WorksheetCell> cell in row.Value.Cells.Items)
                    {
                        WriteCell(body, cell.Key, cell.Value, styles);
                    }
                    body.Append("</Row>\n");
                }
                body.Append("</Table></Worksheet>\n");
            }
            var text = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n");
            text.Append("<Workbook xmlns=\"").Append(Namespace).Append("\" xmlns:ss=\"").Append(Namespace).Append("\">\n<Styles>\n");
            for (int i = 0; i < styles.Count; i++)
            {
                text.Append("<Style ss:ID=\"s").Append(i + 1).Append("\">").Append(styles[i]).Append("</Style>\n");
            }
            text.Append("</Styles>\n").Append(body).Append("</Workbook>\n");
            File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
        }

        private static void WriteCell(StringBuilder body, int index, WorksheetCell cell, List<string> styles)
        {
            object value = cell.Value is DBNull ? null : cell.Value;
            string type = "String";
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            string numberFormat = null;
            if (value is bool flag)
            {
                // LibreOffice drops ss:Type="Boolean" values, so a flag is 1 or 0 shown as True or False.
                type = "Number";
                text = flag ? "1" : "0";
                numberFormat = "True/False";
            }
            else if (value is DateTime date)
            {
                type = "DateTime";
                text = date.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                numberFormat = date.TimeOfDay.Ticks == 0 ? "Short Date" : "General Date";
            }
            else if (value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal)
            {
                type = "Number";
            }
            string style = Style(cell.CellFormat, numberFormat);
            body.AppendFormat("<Cell ss:Index=\"{0}\"", index + 1);
            if (style.Length > 0)
            {
                int id = styles.IndexOf(style);
                if (id < 0)
                {
                    styles.Add(style);
                    id = styles.Count - 1;
                }
                body.Append(" ss:StyleID=\"s").Append(id + 1).Append('"');
            }
            body.Append(value == null ? "/>" : ("><Data ss:Type=\"" + type + "\">" + Escape(text) + "</Data></Cell>"));
        }

        private static string Style(CellFormat format, string numberFormat)
        {
            var style = new StringBuilder();
            if (format.Font.Bold == ExcelDefaultableBoolean.True || format.Font.Height > 0)
            {
                style.Append("<Font");
                if (format.Font.Bold == ExcelDefaultableBoolean.True)
                {
                    style.Append(" ss:Bold=\"1\"");
                }
                if (format.Font.Height > 0)
                {
                    style.Append(" ss:Size=\"").Append((format.Font.Height / 20.0).ToString(CultureInfo.InvariantCulture)).Append('"');
                }
                style.Append("/>");
            }
            var borders = new[] { ("Top", format.TopBorderStyle), ("Bottom", format.BottomBorderStyle), ("Left", format.LeftBorderStyle), ("Right", format.RightBorderStyle) };
            if (borders.Any(b => b.Item2 == CellBorderLineStyle.Thin))
            {
                style.Append("<Borders>");
                foreach (var border in borders.Where(b => b.Item2 == CellBorderLineStyle.Thin))
                {
                    style.Append("<Border ss:Position=\"").Append(border.Item1).Append("\" ss:LineStyle=\"Continuous\" ss:Weight=\"1\"/>");
                }
                style.Append("</Borders>");
            }
            if (format.FillPattern == FillPatternStyle.Solid)
            {
                Color color = format.FillPatternForegroundColor;
                style.AppendFormat("<Interior ss:Color=\"#{0:X2}{1:X2}{2:X2}\" ss:Pattern=\"Solid\"/>", color.R, color.G, color.B);
            }
            if (numberFormat != null)
            {
                style.Append("<NumberFormat ss:Format=\"").Append(numberFormat).Append("\"/>");
            }
            return style.ToString();
        }

        /// <summary>A sheet name of at most 31 characters, without []:*?/\ and unique in the book.</summary>
        private static string SheetName(string name, HashSet<string> used)
        {
            string clean = new string((string.IsNullOrWhiteSpace(name) ? "Sheet" : name).Select(ch => "[]:*?/\\".IndexOf(ch) >= 0 ? '_' : ch).ToArray());
            clean = clean.Substring(0, Math.Min(clean.Length, 31));
            string result = clean;
            for (int i = 2; !used.Add(result); i++)
            {
                result = clean.Substring(0, Math.Min(clean.Length, 28)) + "_" + i;
            }
            return result;
        }

        private static string Escape(string text)
        {
            var result = new StringBuilder(text.Length);
            foreach (char ch in text)
            {
                switch (ch)
                {
                    case '&': result.Append("&amp;"); break;
                    case '<': result.Append("&lt;"); break;
                    case '>': result.Append("&gt;"); break;
                    case '"': result.Append("&quot;"); break;
                    case '\n': result.Append("&#10;"); break;
                    default:
                        if (ch >= ' ' || ch == '\t')
                        {
                            result.Append(ch);
                        }
                        break;
                }
            }
            return result.ToString();
        }
    }
}

namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    /// <summary>Writes the grid's visible columns, caption row first, through BIFF8Writer.</summary>
    public class UltraGridExcelExporter : System.ComponentModel.Component
    {
        public Workbook Export(UltraGrid grid, string fileName)
        {
            var workbook = new Workbook();
            Worksheet sheet = workbook.Worksheets.Add(string.IsNullOrEmpty(grid.Name) ? "Sheet1" : grid.Name);
            UltraGridColumn column = grid.DisplayLayout.Bands[0].Columns.Count == 0 ? null
                : grid.DisplayLayout.Bands[0].Columns[0].GetRelatedVisibleColumn(VisibleRelation.First);
            for (int c = 0; column != null; c++, column = column.GetRelatedVisibleColumn(VisibleRelation.Next))
            {
                sheet.Rows[0].Cells[c].Value = column.Header.Caption;
                sheet.Rows[0].Cells[c].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                sheet.Columns[c].Width = Math.Max(column.Header.Caption.Length, 10) * 256;
                for (int r = 0; r < grid.Rows.Count; r++)
                {
                    UltraGridCell cell = grid.Rows[r].Cells[column];
                    sheet.Rows[r + 1].Cells[c].Value = string.IsNullOrEmpty(column.Format) ? cell.Value : cell.Text;
                }
            }
            BIFF8Writer.WriteWorkbookToFile(workbook, fileName);
            return workbook;
        }
    }
}
