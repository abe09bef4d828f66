/*
 * Provides text helpers for reports: cutting a bracketed call out of a template, substituting
 * @-parameters from a name/value table, and writing a date or a ruble amount in Russian. The
 * amount in words splits rubles into thousand groups, names each group from the read-only tables
 * below and picks noun endings through Plural. The tables are never written, so the methods share
 * no changing state and need no call order.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace KSService.Lib
{
    /// <summary>
    /// Общие функции отчетов: разбор вызова функции, подстановка параметров, дата и сумма прописью
    /// </summary>
    public class Comm
    {
        private static readonly string[] m_months = { "января", "февраля", "марта", "апреля", "мая", "июня", "июля", "августа", "сентября", "октября", "ноября", "декабря" };
        private static readonly string[] m_hundreds = { "", "сто", "двести", "триста", "четыреста", "пятьсот", "шестьсот", "семьсот", "восемьсот", "девятьсот" };
        private static readonly string[] m_tens = { "", "десять", "двадцать", "тридцать", "сорок", "пятьдесят", "шестьдесят", "семьдесят", "восемьдесят", "девяносто" };
        private static readonly string[] m_teens = { "десять", "одиннадцать", "двенадцать", "тринадцать", "четырнадцать", "пятнадцать", "шестнадцать", "семнадцать", "восемнадцать", "девятнадцать" };
        private static readonly string[] m_units = { "", "один", "два", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };
        /// <summary>
        /// Feminine unit forms are used only for the thousands group, so 1000 reads одна тысяча,
        /// not один.
        /// </summary>
        private static readonly string[] m_unitsFem = { "", "одна", "две", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };
        // формы (1, 2-4, 5-0) и род: рубли, тысячи, миллионы, миллиарды
        private static readonly string[][] m_orders =
        {
            new[] { "рубль", "рубля", "рублей" }, new[] { "тысяча", "тысячи", "тысяч" },
            new[] { "миллион", "миллиона", "миллионов" }, new[] { "миллиард", "миллиарда", "миллиардов" }
        };

        /// <summary>
        /// Вырезать из текста вызов функции name: от первой открывающей скобки до парной закрывающей, со скобками
        /// </summary>
        public static string grabFunc(string text, string name, char open, char close, string defaultValue)
        {
            // The name is matched without regard to case, and the bracket search starts after the
            // name, so the result is the first bracketed group after the first occurrence of the
            // name.
            int start = text.IndexOf(name, StringComparison.OrdinalIgnoreCase);
            start = start < 0 ? -1 : text.IndexOf(open, start + name.Length);
            if (start < 0)
            {
                return defaultValue;
            }
            // Depth counts opens minus closes, starting on the opening bracket; in "x sum(a(b)) y"
            // with name sum it goes 1, 2, 1, 0 and "(a(b))" is returned.
            int depth = 0;
            for (int i = start; i < text.Length; i++)
            {
                if (text[i] == open)
                {
                    depth++;
                }
                else if (text[i] == close && --depth == 0)
                {
                    return text.Substring(start, i - start + 1);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Подставить в текст значения параметров @имя из таблицы (имя, значение)
        /// </summary>
        public static string replParam(string text, DataTable parameters)
        {
            // Longer names are replaced first so a short name cannot eat the prefix of a longer
            // one: with id=5 and idx=7, replacing @id first would turn @idx into 5x.
            foreach (DataRow row in parameters.Rows.Cast<DataRow>().OrderByDescending(r => Convert.ToString(r[0]).Length))
            {
                // Values are converted with the invariant culture, so 1.5 is inserted as 1.5
                // whatever the server locale.
                text = replaceCsIS(text, "@" + Convert.ToString(row[0]), Convert.ToString(row[1], CultureInfo.InvariantCulture));
            }
            return text;
        }

        /// <summary>
        /// Замена без учета регистра
        /// </summary>
        public static string replaceCsIS(string text, string oldValue, string newValue)
        {
            // The search text is escaped so characters such as . or ( match literally, and each $
            // in the replacement is doubled because Regex.Replace would otherwise read $1 or $& as
            // substitutions.
            return Regex.Replace(text, Regex.Escape(oldValue), newValue.Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Дата для печати: "5 января 2024 г." (месяц словом) или "05.01.2024"; longYear - год четырьмя цифрами
        /// </summary>
        public static string dateprop1(DateTime date, bool longYear, bool monthWord)
        {
            // A short year keeps the last two digits: 2024 gives 24, 2005 gives 05.
            string year = longYear ? date.Year.ToString("0000") : (date.Year % 100).ToString("00");
            if (monthWord)
            {
                // The day is not padded here: 5 January 2024 gives "5 января 2024 г.", while the
                // numeric form gives "05.01.2024".
                return string.Format("{0} {1} {2} г.", date.Day, m_months[date.Month - 1], year);
            }
            return string.Format("{0:00}.{1:00}.{2}", date.Day, date.Month, year);
        }

        /// <summary>
        /// Сумма для печати: прописью ("Сто рублей 05 копеек") или цифрами ("100-05");
        /// padKop - копейки двумя цифрами, sign - со знаком для отрицательной суммы
        /// </summary>
        public static string summaprop1(double summa, bool inWords, bool padKop, bool sign)
        {
            // The amount becomes whole kopecks with halves rounded away from zero, and the sign
            // comes back only through minus: 1234.5 gives total 123450, rubles 1234, kop 50.
            long total = (long)Math.Round(Math.Abs(summa) * 100, MidpointRounding.AwayFromZero);
            long rubles = total / 100;
            int kop = (int)(total % 100);
            string minus = sign && summa < 0 ? (inWords ? "минус " : "-") : "";
            if (!inWords)
            {
                // The numeric form always pads kopecks to two digits, whatever padKop says: 1234.5
                // gives "1234-50".
                return string.Format("{0}{1}-{2:00}", minus, rubles, kop);
            }
            StringBuilder words = new StringBuilder();
            if (rubles == 0)
            {
                words.Append("ноль ");
            }
            // Groups are read from billions down to units and an all-zero group is skipped
            // together with its noun; for 1234 the thousands group 1 yields одна тысяча and the
            // unit group 234 yields двести тридцать четыре.
            for (int order = m_orders.Length - 1; order >= 0; order--)
            {
                int triad = (int)(rubles / (long)Math.Pow(1000, order) % 1000);
                if (triad == 0)
                {
                    continue;
                }
                words.Append(m_hundreds[triad / 100]).Append(' ');
                int rest = triad % 100;
                if (rest >= 10 && rest < 20)
                {
                    words.Append(m_teens[rest - 10]).Append(' ');
                }
                else
                {
                    // Empty table entries leave repeated spaces here, which the replace below
                    // collapses.
                    words.Append(m_tens[rest / 10]).Append(' ').Append((order == 1 ? m_unitsFem : m_units)[rest % 10]).Append(' ');
                }
                if (order > 0)
                {
                    words.Append(Plural(triad, m_orders[order])).Append(' ');
                }
            }
            // Ruble and kopeck nouns follow the full numbers, so 1234.5 reads "Одна тысяча двести
            // тридцать четыре рубля 50 копеек".
            string text = Regex.Replace(minus + words, " +", " ").Trim() + " " + Plural(rubles, m_orders[0]) + " "
                + (padKop ? kop.ToString("00") : kop.ToString()) + " " + Plural(kop, new[] { "копейка", "копейки", "копеек" });
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Picks a noun form: 11 to 19 take the third form; otherwise the last digit decides, 1 the
        /// first, 2 to 4 the second, the rest the third, so 21 gives рубль, 12 gives рублей, 3
        /// gives рубля.
        /// </summary>
        private static string Plural(long number, string[] forms)
        {
            long rest = number % 100;
            if (rest >= 11 && rest <= 19)
            {
                return forms[2];
            }
            switch (rest % 10)
            {
                case 1: return forms[0];
                case 2:
                case 3:
                case 4: return forms[1];
                default: return forms[2];
            }
        }
    }
}
