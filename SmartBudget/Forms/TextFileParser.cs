using System;
using System.Text;
using System.Text.RegularExpressions;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Текстовый файл электронного приема: строки файла - во временную таблицу #eod_file (номер строки, строка),
    /// которую разбирает процедура приема
    /// </summary>
    public class TextFileParser : IParser
    {
        private const string LINE_END = "\r\n";
        private string m_text;

        public TextFileParser(string text)
        {
            m_text = text;
        }

        public string SqlScriptCreate
        {
            get { return "create table #eod_file ([num] int, [line] varchar(8000))"; }
        }

        /// <summary>Вставка строк файла по одной (без последней пустой)</summary>
        public string SqlScriptInsert
        {
            get
            {
                var sb = new StringBuilder();
                string[] lines = m_text.TrimEnd('\r', '\n').Split(new[] { LINE_END }, StringSplitOptions.None);
                for (int i = 0; i < lines.Length; i++)
                {
                    sb.AppendFormat("insert #eod_file ([num], [line]) values ({0}, '{1}'){2}", i + 1, lines[i], LINE_END);
                }
                return sb.ToString();
            }
        }

        /// <summary>Одинарные кавычки удваиваются (строка остается внутри строкового литерала SQL), символ 0 убирается</summary>
        public void ReplaceForbiddenSymbols()
        {
            m_text = m_text.Replace("'", "''").Replace("\0", "");
        }

        /// <summary>Концы строк любого вида (\n, \r) - в \r\n</summary>
        public void RestoreLineEnds()
        {
            m_text = Regex.Replace(m_text, "\r\n|\r|\n", LINE_END);
        }
    }
}
