using System.IO;
using System.Text;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Создает парсер файла электронного приема
    /// </summary>
    public static class ParserBuilder
    {
        /// <summary>
        /// Парсер текстового файла fileName (windows-1251, или другая кодировка, указанная меткой порядка байт в
        /// начале файла); файл, который нельзя прочитать, - исключение
        /// </summary>
        public static IParser GetParser(string fileName)
        {
            string text;
            using (var reader = new StreamReader(fileName, Encoding.GetEncoding("windows-1251"), true))
            {
                text = reader.ReadToEnd();
            }
            IParser parser = new TextFileParser(text);
            parser.RestoreLineEnds();
            parser.ReplaceForbiddenSymbols();
            return parser;
        }
    }
}
