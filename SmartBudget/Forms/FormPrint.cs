/*
 * Shows an HTML report as read-only plain text: style blocks are dropped, line-ending tags become
 * line breaks, table cells become tabs, all other tags are stripped and entities are decoded.
 */
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Просмотр html-отчета (протокола) в виде текста
    /// </summary>
    public partial class FormPrint : Form
    {
        public FormPrint(string html)
        {
            // стили протокола - не текст
            html = Regex.Replace(html ?? "", @"<style.*?</style>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Example: a<br/>b</p> becomes a, a line break, b and a final line break.
            string text = Regex.Replace(html ?? "", @"<br\s*/?>|</p>|</tr>|</h\d>", "\r\n", RegexOptions.IgnoreCase);
            // ячейки таблицы протокола - через табуляцию (и незакрытые заголовки колонок)
            text = Regex.Replace(text, @"</t[dh]>|<th\b[^>]*>(?![^<]*</th>)", "\t", RegexOptions.IgnoreCase);
            // Tags are stripped before decoding, so encoded brackets such as &lt; survive as text.
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = text.Trim() });
            Text = "Отчет";
            ClientSize = new Size(700, 500);
            StartPosition = FormStartPosition.CenterParent;
        }

        public FormPrint(string html, bool showInTaskbar) : this(html)
        {
            ShowInTaskbar = showInTaskbar;
        }
    }
}
