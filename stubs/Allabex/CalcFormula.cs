// Stand-in for the Allabex report engine's formula calculator, which can't be had here: it computes
// a formula of string and number literals, + - * / & operators, comparisons and IF/ЕСЛИ, И/AND, ИЛИ/OR.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Allabex.Repmaker.Compiler
{
    public class CalcFormula
    {
        private readonly List<string> m_tokens = new List<string>();
        private int m_pos;

        private CalcFormula(string formula)
        {
            int i = 0;
            while (i < formula.Length)
            {
                char c = formula[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '"' || c == '\'')
                {
                    int end = formula.IndexOf(c, i + 1);
                    if (end < 0)
                    {
                        throw new FormatException("Незакрытая строка");
                    }
                    m_tokens.Add(formula.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                {
                    int start = i;
                    while (i < formula.Length && (char.IsLetterOrDigit(formula[i]) || formula[i] == '_' || formula[i] == '.'))
                    {
                        i++;
                    }
                    m_tokens.Add(formula.Substring(start, i - start));
                }
                else if ((c == '<' || c == '>') && i + 1 < formula.Length && (formula[i + 1] == '=' || formula[i + 1] == '>'))
                {
                    m_tokens.Add(formula.Substring(i, 2));
                    i += 2;
                }
                else
                {
                    m_tokens.Add(c.ToString());
                    i++;
                }
            }
        }

        /// <summary>
        /// Вычислить формулу; текст, который не является формулой, возвращается как есть
        /// </summary>
        public static string CalculateString(object context, string formula)
        {
            try
            {
                CalcFormula calc = new CalcFormula(formula);
                object result = calc.Comparison();
                if (calc.m_pos != calc.m_tokens.Count)
                {
                    return formula.Trim();
                }
                return result is bool ? ((bool)result ? "ИСТИНА" : "ЛОЖЬ") : Convert.ToString(result, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return formula.Trim();
            }
        }

        private string Peek()
        {
            return m_pos < m_tokens.Count ? m_tokens[m_pos] : null;
        }

        private string Next()
        {
            if (m_pos >= m_tokens.Count)
            {
                throw new FormatException("Неожиданный конец формулы");
            }
            return m_tokens[m_pos++];
        }

        private object Comparison()
        {
            object left = Additive();
            string op = Peek();
            if (op == "=" || op == "<>" || op == "<" || op == ">" || op == "<=" || op == ">=")
            {
                Next();
                object right = Additive();
                int cmp = left is double && right is double ? ((double)left).CompareTo((double)right)
                    : string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.Ordinal);
                switch (op)
                {
                    case "=": return cmp == 0;
                    case "<>": return cmp != 0;
                    case "<": return cmp < 0;
                    case ">": return cmp > 0;
                    case "<=": return cmp <= 0;
                    default: return cmp >= 0;
                }
            }
            return left;
        }

        private object Additive()
        {
            object left = Multiplicative();
            while (Peek() == "+" || Peek() == "-" || Peek() == "&")
            {
                string op = Next();
                object right = Multiplicative();
                if (op != "&" && left is double && right is double)
                {
                    left = op == "+" ? (double)left + (double)right : (double)left - (double)right;
                }
                else if (op == "-")
                {
                    throw new FormatException("Вычитание строк");
                }
                else
                {
                    left = Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
                }
            }
            return left;
        }

        private object Multiplicative()
        {
            object left = Primary();
            while (Peek() == "*" || Peek() == "/")
            {
                string op = Next();
                double right = ToNumber(Primary());
                left = op == "*" ? ToNumber(left) * right : ToNumber(left) / right;
            }
            return left;
        }

        private object Primary()
        {
            string token = Next();
            double number;
            if (token == "(")
            {
                object value = Comparison();
                Expect(")");
                return value;
            }
            if (token == "-")
            {
                return -ToNumber(Primary());
            }
            if (token[0] == '"' || token[0] == '\'')
            {
                return token.Substring(1, token.Length - 2);
            }
            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            switch (token.ToUpperInvariant())
            {
                case "ИСТИНА":
                case "TRUE":
                    return true;
                case "ЛОЖЬ":
                case "FALSE":
                    return false;
            }
            if (Peek() != "(")
            {
                throw new FormatException("Неизвестное имя " + token);
            }
            Next();
            List<object> args = new List<object>();
            while (Peek() != ")")
            {
                args.Add(Comparison());
                if (Peek() == ",")
                {
                    Next();
                }
            }
            Next();
            switch (token.ToUpperInvariant())
            {
                case "IF":
                case "IIF":
                case "ЕСЛИ":
                    return ToBool(args[0]) ? args[1] : (args.Count > 2 ? args[2] : false);
                case "AND":
                case "И":
                    return args.TrueForAll(ToBool);
                case "OR":
                case "ИЛИ":
                    return args.Exists(ToBool);
                default:
                    throw new FormatException("Неизвестная функция " + token);
            }
        }

        private void Expect(string token)
        {
            if (Next() != token)
            {
                throw new FormatException("Ожидалось " + token);
            }
        }

        private static double ToNumber(object value)
        {
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static bool ToBool(object value)
        {
            return value is bool ? (bool)value : ToNumber(value) != 0;
        }
    }
}
