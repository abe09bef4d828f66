// A stand-in for SQL Server with the budget database, which can't be had here.
// Engine.cs: runs T-SQL batches (split with ScriptDom, rewritten into SQLite), variables, and
// procedures from procs/<name>.sql, writing results as TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStub
{
    /// <summary>
    /// Imitates SQL Server over an SQLite database. RunBatch parses T-SQL with ScriptDom and hands
    /// each statement to Run. Run handles DECLARE, SET, IF, blocks, RETURN and EXEC itself, and
    /// passes everything else through Edits and Translate into SQLite text for RunSql, which writes
    /// rows to Out as TDS tokens. Procedures and table-valued functions are read from
    /// procs/&lt;name&gt;.sql files, not from a catalog. The shared fields m_vars, m_tokens,
    /// m_doneToken, m_status and m_returned are saved and restored around each batch and procedure.
    /// </summary>
    public class Engine : IDisposable
    {
        class Var
        {
            public string Type;
            public object Value;
        }

        class ProcParam
        {
            public string Name;
            public string Type;
            public string Default;
            public bool Output;
        }

        public TdsWriter Out;
        SqliteConnection m_db;
        string m_login;
        Dictionary<string, Var> m_vars;
        IList<TSqlParserToken> m_tokens;
        int m_doneToken = 0xFD;
        int m_status;
        bool m_returned;

        public Engine(string login)
        {
            m_login = login;
            Reset();
        }

        public void Reset()
        {
            Dispose();
            m_db = Db.Open();
            Db.RegisterFunctions(m_db, m_login);
            m_vars = NewScope();
        }

        public void Dispose()
        {
            if (m_db != null)
            {
                m_db.Dispose();
            }
        }

        static Dictionary<string, Var> NewScope()
        {
            return new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        }

        // ---- batches ----

        /// <summary>Runs a T-SQL batch; variables live for the batch, as in SQL Server.</summary>
        public void RunBatch(string text, bool inProc)
        {
            var parser = new TSql160Parser(true);
            var script = (TSqlScript)parser.Parse(new StringReader(text), out IList<ParseError> errors);
            if (errors.Count > 0)
            {
                // Every parse error is reported as error 102 with the ScriptDom message. SQL
                // Server gives its own number and wording for each kind of syntax error.
                throw new SqlError(102, errors[0].Message.TrimEnd('.') + ".", 15);
            }
            IList<TSqlParserToken> savedTokens = m_tokens;
            int savedDone = m_doneToken;
            if (!inProc)
            {
                m_vars = NewScope();
            }
            m_tokens = script.ScriptTokenStream;
            m_doneToken = inProc ? 0xFF : 0xFD;
            m_returned = false;
            try
            {
                foreach (TSqlStatement st in script.Batches.SelectMany(b => b.Statements))
                {
                    Run(st);
                    if (m_returned)
                    {
                        break;
                    }
                }
            }
            finally
            {
                m_tokens = savedTokens;
                m_doneToken = savedDone;
                m_returned = false;
            }
            if (!inProc)
            {
                Out.Done(0xFD, 0, 0);
            }
        }

        void Run(TSqlStatement st)
        {
            switch (st)
            {
                case DeclareVariableStatement d:
                    foreach (DeclareVariableElement e in d.Declarations)
                    {
                        string type = Text(e.DataType).Trim().ToLowerInvariant();
                        m_vars[e.VariableName.Value] = new Var { Type = type, Value = Coerce(type, e.Value == null ? null : Eval(e.Value)) };
                    }
                    break;
                case SetVariableStatement s:
                    Assign(s.Variable.Name, Eval(s.Expression));
                    break;
                // SET options and PRINT are skipped in this stub. SET NOCOUNT ON still leaves row
                // counts in the done tokens, and PRINT sends no message, whereas SQL Server
                // honours both.
                case SetOnOffStatement _:
                case PrintStatement _:
                    break;
                case IfStatement i:
                    if (Holds(Translate(i.Predicate)))
                    {
                        Run(i.ThenStatement);
                    }
                    else if (i.ElseStatement != null)
                    {
                        Run(i.ElseStatement);
                    }
                    break;
                case BeginEndBlockStatement b:
                    foreach (TSqlStatement inner in b.StatementList.Statements)
                    {
                        Run(inner);
                        if (m_returned)
                        {
                            break;
                        }
                    }
                    break;
                case ReturnStatement r:
                    m_status = r.Expression == null ? 0 : Convert.ToInt32(Eval(r.Expression));
                    m_returned = true;
                    break;
                case ExecuteStatement e:
                    Exec(e.ExecuteSpecification);
                    break;
                default:
                    var edits = new Edits(m_tokens);
                    st.Accept(edits);
                    RunSql(Translate(st, edits), edits.Assigns);
                    break;
            }
        }

        void Exec(ExecuteSpecification spec)
        {
            var p = spec.ExecutableEntity as ExecutableProcedureReference;
            if (p == null || p.ProcedureReference.ProcedureReference == null)
            {
                // EXEC of a string or of a variable holding a procedure name is refused here,
                // although SQL Server runs both.
                throw new SqlError(102, "Only EXEC of a procedure by name is supported here.");
            }
            var args = new List<Arg>();
            foreach (ExecuteParameter ep in p.Parameters)
            {
                var a = new Arg { Name = ep.Variable == null ? null : ep.Variable.Name, Output = ep.IsOutput };
                if (ep.ParameterValue is DefaultLiteral)
                {
                    a.IsDefault = true;
                }
                else
                {
                    a.Value = ep.ParameterValue is IdentifierLiteral id ? id.Value : Eval(ep.ParameterValue);
                }
                if (ep.IsOutput && ep.ParameterValue is VariableReference v)
                {
                    a.OutVariable = v.Name;
                }
                args.Add(a);
            }
            int status = RunProc(p.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value, args);
            foreach (Arg a in args.Where(a => a.OutVariable != null))
            {
                Assign(a.OutVariable, a.Value);
            }
            if (spec.Variable != null)
            {
                Assign(spec.Variable.Name, (long)status);
            }
            Out.Byte(0x79);
            Out.Int(status);
            Out.Done(0xFE, 0, 0);
        }

        // ---- procedures ----

        /// <summary>sp_executesql: @stmt, @params, then the parameters as variables.</summary>
        public int ExecuteSql(List<Arg> args)
        {
            Dictionary<string, Var> saved = m_vars;
            m_vars = NewScope();
            try
            {
                foreach (Arg a in args.Skip(2))
                {
                    // The @params declaration in args[1] is never read, so the parameters keep
                    // their values as passed and are not converted to their declared types as SQL
                    // Server does.
                    m_vars[a.Name] = new Var { Value = a.Value };
                }
                RunBatch(Convert.ToString(args[0].Value), true);
                foreach (Arg a in args.Skip(2).Where(a => a.Output))
                {
                    a.Value = m_vars[a.Name].Value;
                }
                // This always gives status 0. A RETURN inside the statement only ends the batch.
                return 0;
            }
            finally
            {
                m_vars = saved;
            }
        }

        /// <summary>procs/*.sql by name (any case), the folder listed once.</summary>
        static readonly Lazy<Dictionary<string, string>> m_procFiles = new Lazy<Dictionary<string, string>>(() =>
        {
            string dir = Path.Combine(Db.Home, "procs");
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string f in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.sql") : new string[0])
            {
                files.TryAdd(Path.GetFileNameWithoutExtension(f), f);
            }
            return files;
        });

        /// <summary>The path of procs/name.sql, null if there is none.</summary>
        static string ProcFile(string name)
        {
            return m_procFiles.Value.TryGetValue(name, out string file) ? file : null;
        }

        /// <summary>Runs procs/name.sql with the arguments; output arguments get their values back.</summary>
        public int RunProc(string name, List<Arg> args)
        {
            name = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                return ExecuteSql(args);
            }
            string file = ProcFile(name);
            if (file == null)
            {
                throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            }
            string text = File.ReadAllText(file);
            List<ProcParam> pars = ParseHeader(text);
            Dictionary<string, Var> saved = m_vars;
            int savedDone = m_doneToken;
            m_vars = NewScope();
            m_doneToken = 0xFF;
            m_status = 0;
            m_returned = false;
            try
            {
                var given = new Dictionary<string, Arg>(StringComparer.OrdinalIgnoreCase);
                int pos = 0;
                foreach (Arg a in args)
                {
                    if (string.IsNullOrEmpty(a.Name))
                    {
                        if (pos >= pars.Count)
                        {
                            throw new SqlError(8144, "Procedure or function " + name + " has too many arguments specified.");
                        }
                        given[pars[pos++].Name] = a;
                    }
                    else if (pars.Any(x => x.Name.Equals(a.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        given[a.Name] = a;
                    }
                    else
                    {
                        throw new SqlError(8145, a.Name + " is not a parameter for procedure " + name + ".");
                    }
                }
                foreach (ProcParam p in pars)
                {
                    object value;
                    if (given.TryGetValue(p.Name, out Arg a) && !a.IsDefault)
                    {
                        value = a.Value;
                    }
                    else if (p.Default != null)
                    {
                        value = Scalar("select " + p.Default);
                    }
                    else
                    {
                        throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '" + p.Name + "', which was not supplied.");
                    }
                    m_vars[p.Name] = new Var { Type = p.Type, Value = Coerce(p.Type, value) };
                }
                // a line "-- when <condition>" (SQLite, over the parameters) starts statements that run only when the
                // condition holds, as T-SQL's IF: Split gives the statements before the first one, then condition, statements...
                string[] parts = Regex.Split(text, @"^--\s*when\s+(.*)$", RegexOptions.Multiline);
                for (int k = 0; k < parts.Length && !m_returned; k += 2)
                {
                    if (k > 0 && !Holds(parts[k - 1]))
                    {
                        continue;
                    }
                    foreach (string st in SplitScript(parts[k]))
                    {
                        RunSql(st, true);
                        if (m_returned)
                        {
                            break;
                        }
                    }
                }
                foreach (ProcParam p in pars.Where(x => x.Output))
                {
                    if (given.TryGetValue(p.Name, out Arg a) && a.Output)
                    {
                        a.Value = m_vars[p.Name].Value;
                    }
                }
                return m_status;
            }
            finally
            {
                m_vars = saved;
                m_doneToken = savedDone;
                m_returned = false;
            }
        }

        /// <summary>"-- params: @a int, @b varchar = NULL, @c varchar OUTPUT" lines at the top of a proc.</summary>
        static List<ProcParam> ParseHeader(string text)
        {
            var list = new List<ProcParam>();
            foreach (Match line in Regex.Matches(text, @"^--\s*params:(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                foreach (string part in line.Groups[1].Value.Split(','))
                {
                    Match m = Regex.Match(part.Trim(), @"^(@\w+)\s+(\S+)(?:\s*=\s*(.*?))?(\s+(?:out|output))?$", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        list.Add(new ProcParam
                        {
                            Name = m.Groups[1].Value, Type = m.Groups[2].Value.ToLowerInvariant(),
                            Default = m.Groups[3].Success ? m.Groups[3].Value : null, Output = m.Groups[4].Success
                        });
                    }
                }
            }
            return list;
        }

        /// <summary>Splits a SQLite script at ';' outside quotes; comments are dropped.</summary>
        static List<string> SplitScript(string text)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
                {
                    while (i < text.Length && text[i] != '\n')
                    {
                        i++;
                    }
                    sb.Append('\n');
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 1;
                    sb.Append(' ');
                }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    int end = text.IndexOf(close, i + 1);
                    end = end < 0 ? text.Length - 1 : end;
                    sb.Append(text, i, end - i + 1);
                    i = end;
                }
                else if (c == ';')
                {
                    list.Add(sb.ToString());
                    sb.Clear();
                }
                else
                {
                    sb.Append(c);
                }
            }
            list.Add(sb.ToString());
            return list.Where(s => s.Trim().Length > 0).ToList();
        }

        // ---- SQLite execution ----

        SqliteCommand Command(string sql)
        {
            var cmd = new SqliteCommand(sql, m_db);
            foreach (Match m in Regex.Matches(sql, @"(?<![@\w])@\w+"))
            {
                if (!cmd.Parameters.Contains(m.Value) && m_vars.TryGetValue(m.Value, out Var v))
                {
                    cmd.Parameters.AddWithValue(m.Value, v.Value ?? DBNull.Value);
                }
            }
            return cmd;
        }

        object Scalar(string sql)
        {
            try
            {
                using (SqliteCommand cmd = Command(sql))
                {
                    object v = cmd.ExecuteScalar();
                    return v is DBNull ? null : v;
                }
            }
            catch (Exception e) when (e is SqliteException || e is InvalidOperationException)
            {
                throw Map(e);
            }
        }

        /// <summary>Whether a SQLite condition holds (true, not false or NULL).</summary>
        bool Holds(string condition)
        {
            return Convert.ToInt64(Scalar("select case when " + condition + " then 1 else 0 end")) == 1;
        }

        object Eval(ScalarExpression e)
        {
            if (e is VariableReference v)
            {
                return m_vars.TryGetValue(v.Name, out Var var) ? var.Value : throw new SqlError(137, "Must declare the scalar variable \"" + v.Name + "\".", 15);
            }
            return Scalar("select " + Translate(e));
        }

        /// <summary>Runs one SQLite statement. A SELECT whose columns are all named @x assigns those
        /// variables (last row) when assign is set; @return ends a procedure with that status.</summary>
        void RunSql(string sql, bool assign)
        {
            try
            {
                using (SqliteCommand cmd = Command(sql))
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    int n = rd.FieldCount;
                    if (n == 0)
                    {
                        rd.Close();
                        Match dml = Regex.Match(sql, @"^\s*(insert|delete|update)\b", RegexOptions.IgnoreCase);
                        int count = dml.Success ? Convert.ToInt32(Db.Scalar(m_db, "select changes()")) : 0;
                        Out.Done(m_doneToken, dml.Success ? 0x10 : 0, count, dml.Success ? 0xC3 + "IDU".IndexOf(char.ToUpperInvariant(dml.Groups[1].Value[0])) : 0xC6);
                        m_vars["@__rowcount"] = new Var { Value = (long)count };
                        return;
                    }
                    var names = new string[n];
                    var decl = new string[n];
                    for (int i = 0; i < n; i++)
                    {
                        names[i] = rd.GetName(i);
                        decl[i] = rd.GetDataTypeName(i).ToLowerInvariant();
                    }
                    var rows = new List<object[]>();
                    while (rd.Read())
                    {
                        var row = new object[n];
                        rd.GetValues(row);
                        rows.Add(row);
                    }
                    m_vars["@__rowcount"] = new Var { Value = (long)rows.Count };
                    if (assign && names.All(x => x.StartsWith("@")))
                    {
                        for (int i = 0; i < n && rows.Count > 0; i++)
                        {
                            object v = rows[rows.Count - 1][i];
                            Assign(names[i], v is DBNull ? null : v);
                        }
                        return;
                    }
                    WriteResult(names, decl, rows);
                }
            }
            catch (Exception e) when (e is SqliteException || e is InvalidOperationException)
            {
                throw Map(e);
            }
        }

        void WriteResult(string[] names, string[] decl, List<object[]> rows)
        {
            int n = names.Length;
            var types = new TdsType[n];
            Out.Byte(0x81);
            Out.UShort(n);
            for (int i = 0; i < n; i++)
            {
                types[i] = ColumnType(decl[i], rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList());
                Out.Int(0);
                Out.UShort(0x01);
                Out.TypeInfo(types[i]);
                Out.BVarChar(names[i]);
            }
            foreach (object[] row in rows)
            {
                Out.Byte(0xD1);
                for (int i = 0; i < n; i++)
                {
                    Out.Value(types[i], row[i]);
                }
            }
            Out.Done(m_doneToken, 0x10, rows.Count);
        }

        /// <summary>The TDS type of a result column, from its declared type and its SQLite values.</summary>
        static TdsType ColumnType(string decl, List<object> values)
        {
            bool str = values.Any(v => v is string), real = values.Any(v => v is double);
            bool blob = values.Any(v => v is byte[]), integer = values.Any(v => v is long);
            int maxLen = values.Select(v => v is string s ? s.Length : v is byte[] b ? b.Length : 0).DefaultIfEmpty(0).Max();
            if (((decl.Contains("date") || decl.Contains("time")) && !real && !blob)
                || (values.Count > 0 && values.All(v => v is string x && Regex.IsMatch(x, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$"))))
            {
                // Columns declared as date or time, and strings shaped like datetimes, all go out
                // as datetime. SQL Server would keep date, time or datetime2 as their own types.
                return TdsType.Of(TdsType.DATETIMN, 8);
            }
            if (decl == "bit" && !str)
            {
                return TdsType.Of(TdsType.BITN, 1);
            }
            if (str || (blob && (integer || real)) || (values.Count == 0 && !Regex.IsMatch(decl, "int|real|floa|doub|dec|num|money|binary")))
            {
                // Every string column goes out as nvarchar, of length 4000 or max, whatever
                // varchar or char length it was declared with in SQL Server.
                return TdsType.Of(TdsType.NVARCHAR, maxLen > 4000 ? 0xFFFF : 8000);
            }
            if (blob || decl.Contains("binary"))
            {
                return TdsType.Of(TdsType.BIGVARBIN, maxLen > 8000 ? 0xFFFF : 8000);
            }
            if (real || !decl.Contains("int"))
            {
                // Decimal, numeric and money columns go out as float. SQL Server sends them as
                // exact types.
                return TdsType.Of(TdsType.FLTN, 8);
            }
            bool big = decl.Contains("bigint") || values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue));
            return TdsType.Of(TdsType.INTN, big ? 8 : 4);
        }

        void Assign(string name, object value)
        {
            if (name.Equals("@return", StringComparison.OrdinalIgnoreCase))
            {
                m_status = Convert.ToInt32(value ?? 0);
                m_returned = true;
                return;
            }
            if (!m_vars.TryGetValue(name, out Var v))
            {
                m_vars[name] = v = new Var();
            }
            v.Value = Coerce(v.Type, value);
        }

        /// <summary>Converts a value to a declared T-SQL type, as SQLite values.</summary>
        static object Coerce(string type, object value)
        {
            if (value == null || value is DBNull || type == null)
            {
                return value is DBNull ? null : value;
            }
            var inv = CultureInfo.InvariantCulture;
            // bit values are not limited to 0 and 1 here. Assigning 5 to a bit variable keeps 5,
            // where SQL Server would store 1.
            if (Regex.IsMatch(type, "^(int|bigint|smallint|tinyint|bit)"))
            {
                return value is string s ? long.Parse(s.Trim(), inv) : Convert.ToInt64(value, inv);
            }
            // decimal, numeric and money are held as double here, so they lose the precision and
            // scale that SQL Server keeps.
            if (Regex.IsMatch(type, "^(float|real|decimal|numeric|money)"))
            {
                return Convert.ToDouble(value, inv);
            }
            if (Regex.IsMatch(type, "char|text|sysname|date|time|uniqueidentifier"))
            {
                string s = value is double d ? d.ToString("R", inv) : Convert.ToString(value, inv);
                Match m = Regex.Match(type, @"char\((\d+)\)");
                return m.Success && s.Length > int.Parse(m.Groups[1].Value) ? s.Substring(0, int.Parse(m.Groups[1].Value)) : s;
            }
            return value;
        }

        static SqlError Map(Exception e)
        {
            if (e is SqlError se)
            {
                return se;
            }
            string msg = e.Message;
            Match inner = Regex.Match(msg, @"^SQLite Error \d+: '(.*)'\.$", RegexOptions.Singleline);
            if (inner.Success)
            {
                msg = inner.Groups[1].Value;
            }
            Match m;
            if ((m = Regex.Match(msg, @"no such table: (?:\w+\.)?(\S+)")).Success)
            {
                return new SqlError(208, "Invalid object name '" + m.Groups[1].Value + "'.");
            }
            if ((m = Regex.Match(msg, @"no such column: (\S+)")).Success)
            {
                return new SqlError(207, "Invalid column name '" + m.Groups[1].Value + "'.");
            }
            if ((m = Regex.Match(msg, @"no such function: (\S+)")).Success)
            {
                return new SqlError(195, "'" + m.Groups[1].Value + "' is not a recognized built-in function name.", 15);
            }
            if ((m = Regex.Match(msg, "near \"(.*)\": syntax error")).Success)
            {
                return new SqlError(102, "Incorrect syntax near '" + m.Groups[1].Value + "'.", 15);
            }
            if ((m = Regex.Match(msg, @"table (\S+) already exists")).Success)
            {
                return new SqlError(2714, "There is already an object named '" + m.Groups[1].Value.Trim('"') + "' in the database.");
            }
            if ((m = Regex.Match(msg, @"Must add values for the following parameters: (@\w+)")).Success)
            {
                return new SqlError(137, "Must declare the scalar variable \"" + m.Groups[1].Value + "\".", 15);
            }
            if (msg.Contains("UNIQUE constraint failed"))
            {
                return new SqlError(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key (" + msg + ").", 14);
            }
            // Any other SQLite error comes back as error 50000 with SQLite's own wording, not with
            // the matching SQL Server number.
            return new SqlError(50000, msg);
        }

        // ---- T-SQL to SQLite ----

        /// <summary>Edits that need the syntax tree: TOP n, SELECT @v = ..., SELECT ... INTO #t.</summary>
        class Edits : TSqlFragmentVisitor
        {
            public Dictionary<int, string> Replace = new Dictionary<int, string>();
            public Dictionary<int, string> Before = new Dictionary<int, string>();
            public Dictionary<int, string> After = new Dictionary<int, string>();
            public bool Assigns;
            IList<TSqlParserToken> m_tokens;

            public Edits(IList<TSqlParserToken> tokens)
            {
                m_tokens = tokens;
            }

            void Drop(int from, int to)
            {
                for (int i = from; i <= to; i++)
                {
                    Replace[i] = "";
                }
            }

            public override void Visit(QuerySpecification q)
            {
                if (q.TopRowFilter != null)
                {
                    // Only the row count is carried over. TOP n PERCENT becomes a limit of n rows,
                    // and WITH TIES is dropped, unlike SQL Server.
                    string n = string.Concat(Enumerable.Range(q.TopRowFilter.Expression.FirstTokenIndex, q.TopRowFilter.Expression.FragmentLength > 0 ? q.TopRowFilter.Expression.LastTokenIndex - q.TopRowFilter.Expression.FirstTokenIndex + 1 : 0).Select(i => m_tokens[i].Text));
                    Drop(q.TopRowFilter.FirstTokenIndex, q.TopRowFilter.LastTokenIndex);
                    AddAfter(q.LastTokenIndex, " limit " + n);
                }
            }

            // Outer nodes are visited first: their text goes further from the token.
            void AddBefore(int i, string text)
            {
                Before[i] = (Before.TryGetValue(i, out string s) ? s : "") + text;
            }

            void AddAfter(int i, string text)
            {
                After[i] = text + (After.TryGetValue(i, out string s) ? s : "");
            }

            /// <summary>a + b: tsql_add() adds numbers and joins strings, as T-SQL's + does.</summary>
            public override void Visit(BinaryExpression b)
            {
                if (b.BinaryExpressionType != BinaryExpressionType.Add)
                {
                    return;
                }
                AddBefore(b.FirstTokenIndex, "tsql_add(");
                for (int i = b.FirstExpression.LastTokenIndex + 1; i < b.SecondExpression.FirstTokenIndex; i++)
                {
                    if (m_tokens[i].TokenType == TSqlTokenType.Plus)
                    {
                        Replace[i] = ",";
                    }
                }
                AddAfter(b.LastTokenIndex, ")");
            }

            /// <summary>An expression without an alias has no column name in SQL Server; alias = x is x as alias.</summary>
            public override void Visit(SelectScalarExpression e)
            {
                if (e.ColumnName == null && !(e.Expression is ColumnReferenceExpression))
                {
                    AddAfter(e.LastTokenIndex, " as \"\"");
                }
                else if (e.ColumnName != null && e.ColumnName.FirstTokenIndex < e.Expression.FirstTokenIndex)
                {
                    Drop(e.FirstTokenIndex, e.Expression.FirstTokenIndex - 1);
                    AddAfter(e.LastTokenIndex, " as " + Quote(e.ColumnName.Value));
                }
            }

            /// <summary>convert(type, x) is cast(x as type); the style is not kept.</summary>
            public override void Visit(ConvertCall c)
            {
                Drop(c.FirstTokenIndex, c.Parameter.FirstTokenIndex - 1);
                Drop(c.Parameter.LastTokenIndex + 1, c.LastTokenIndex);
                AddBefore(c.FirstTokenIndex, "cast(");
                AddAfter(c.LastTokenIndex, " as " + string.Concat(Enumerable.Range(c.DataType.FirstTokenIndex, c.DataType.LastTokenIndex - c.DataType.FirstTokenIndex + 1).Select(i => m_tokens[i].Text)) + ")");
            }

            public override void Visit(SelectSetVariable s)
            {
                Assigns = true;
                Drop(s.FirstTokenIndex, s.Expression.FirstTokenIndex - 1);
                AddAfter(s.LastTokenIndex, " as \"" + s.Variable.Name + "\"");
            }

            public override void Visit(SelectStatement s)
            {
                if (s.Into == null)
                {
                    return;
                }
                int into = s.Into.FirstTokenIndex;
                while (m_tokens[into].TokenType != TSqlTokenType.Into)
                {
                    into--;
                }
                Drop(into, s.Into.LastTokenIndex);
                string name = s.Into.BaseIdentifier.Value;
                AddBefore(s.FirstTokenIndex, "create " + (name.StartsWith("#") ? "temp " : "") + "table \"" + name + "\" as ");
            }

            // table-valued functions
            /// <summary>A table-valued function in FROM, name(args): the select of procs/name.sql as a subquery, each of
            /// its parameters replaced by the text of its argument.</summary>
            public override void Visit(SchemaObjectFunctionTableReference f)
            {
                string name = f.SchemaObject.BaseIdentifier.Value;
                string file = ProcFile(name);
                if (file == null)
                {
                    throw new SqlError(208, "Invalid object name '" + name + "'.");
                }
                string text = File.ReadAllText(file);
                string body = string.Join(" ", SplitScript(text)).Trim();
                List<ProcParam> pars = ParseHeader(text);
                for (int i = 0; i < pars.Count && i < f.Parameters.Count; i++)
                {
                    string arg = string.Concat(Enumerable.Range(f.Parameters[i].FirstTokenIndex, f.Parameters[i].LastTokenIndex - f.Parameters[i].FirstTokenIndex + 1)
                        .Select(t => m_tokens[t].TokenType == TSqlTokenType.UnicodeStringLiteral ? m_tokens[t].Text.Substring(1) : m_tokens[t].Text));
                    body = Regex.Replace(body, "(?<![@\\w])" + pars[i].Name + "\\b", "(" + arg.Replace("$", "$$") + ")", RegexOptions.IgnoreCase);
                }
                int close = f.Alias == null ? f.LastTokenIndex : f.Alias.FirstTokenIndex - 1;
                while (m_tokens[close].TokenType != TSqlTokenType.RightParenthesis)
                {
                    close--;
                }
                Drop(f.FirstTokenIndex, close);
                Replace[f.FirstTokenIndex] = "(" + body + ")" + (f.Alias == null ? " as " + Quote(name) : "");
            }
        }

        string Text(TSqlFragment f)
        {
            return f == null ? "" : string.Concat(Enumerable.Range(f.FirstTokenIndex, f.LastTokenIndex - f.FirstTokenIndex + 1).Select(i => m_tokens[i].Text));
        }

        string Translate(TSqlFragment f)
        {
            var edits = new Edits(m_tokens);
            f.Accept(edits);
            return Translate(f, edits);
        }

        int NextToken(int i)
        {
            do
            {
                i++;
            }
            while (i < m_tokens.Count && (m_tokens[i].TokenType == TSqlTokenType.WhiteSpace
                || m_tokens[i].TokenType == TSqlTokenType.SingleLineComment || m_tokens[i].TokenType == TSqlTokenType.MultilineComment));
            return i;
        }

        bool Is(int i, TSqlTokenType type)
        {
            return i < m_tokens.Count && m_tokens[i].TokenType == type;
        }

        static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>Rewrites the tokens of a statement into SQLite: [x] and #t names, dbo., N'',
        /// INSERT/DELETE without INTO/FROM, CREATE TABLE #t, @@ROWCOUNT, plus the tree edits.</summary>
        string Translate(TSqlFragment f, Edits edits)
        {
            var sb = new StringBuilder();
            for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++)
            {
                if (edits.Before.TryGetValue(i, out string before))
                {
                    sb.Append(before);
                }
                TSqlParserToken t = m_tokens[i];
                int next = NextToken(i);
                if (edits.Replace.TryGetValue(i, out string rep))
                {
                    sb.Append(rep);
                }
                else if ((t.TokenType == TSqlTokenType.Identifier || t.TokenType == TSqlTokenType.QuotedIdentifier)
                    && t.Text.Trim('[', ']', '"').Equals("dbo", StringComparison.OrdinalIgnoreCase) && Is(next, TSqlTokenType.Dot))
                {
                    i = next;
                }
                else if (t.TokenType == TSqlTokenType.QuotedIdentifier)
                {
                    sb.Append(t.Text[0] == '[' ? Quote(t.Text.Substring(1, t.Text.Length - 2).Replace("]]", "]")) : t.Text);
                }
                else if (t.TokenType == TSqlTokenType.Identifier && t.Text.Equals("isnull", StringComparison.OrdinalIgnoreCase))
                {
                    // SQLite's ifnull does not convert the result to the first argument's type as
                    // T-SQL's ISNULL does, so no truncation to that type happens here.
                    sb.Append("ifnull");
                }
                else if (t.TokenType == TSqlTokenType.Identifier && t.Text.StartsWith("#"))
                {
                    sb.Append(Quote(t.Text));
                }
                else if (t.TokenType == TSqlTokenType.UnicodeStringLiteral)
                {
                    sb.Append(t.Text.Substring(1));
                }
                else if (t.TokenType == TSqlTokenType.Insert && !Is(next, TSqlTokenType.Into))
                {
                    sb.Append("insert into");
                }
                else if (t.TokenType == TSqlTokenType.Delete && !Is(next, TSqlTokenType.From))
                {
                    sb.Append("delete from");
                }
                else if (t.TokenType == TSqlTokenType.Table && i > 0 && Is(NextToken(i), TSqlTokenType.Identifier) && m_tokens[NextToken(i)].Text.StartsWith("#")
                    && sb.ToString().TrimEnd().EndsWith("create", StringComparison.OrdinalIgnoreCase))
                {
                    // The temp table lives for the whole connection. When a procedure creates it,
                    // it survives after the procedure ends, whereas SQL Server drops it at that
                    // point.
                    sb.Append("temp table");
                }
                else if (t.TokenType == TSqlTokenType.Variable && t.Text.StartsWith("@@"))
                {
                    string g = t.Text.ToLowerInvariant();
                    // @@ERROR is always 0 here, not the number of the last error. Other @@ globals
                    // give NULL. @@IDENTITY gives SQLite's last rowid, which is set even for
                    // tables without an identity column.
                    sb.Append(g == "@@rowcount" ? "@__rowcount" : g == "@@identity" ? "last_insert_rowid()" : g == "@@error" ? "0" : "null");
                }
                else
                {
                    sb.Append(t.Text);
                }
                // T-SQL reads "1or" as 1 or; SQLite needs the space
                if ((t.TokenType == TSqlTokenType.Integer || t.TokenType == TSqlTokenType.Numeric) && i < f.LastTokenIndex && char.IsLetter(m_tokens[i + 1].Text[0]))
                {
                    sb.Append(' ');
                }
                if (edits.After.TryGetValue(i, out string after))
                {
                    sb.Append(after);
                }
            }
            return sb.ToString();
        }
    }
}
