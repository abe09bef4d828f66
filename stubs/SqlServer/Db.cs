// A stand-in for SQL Server with the budget database, which can't be had here.
// Db.cs: the SQLite database file made from schema.sql and seed.sql, logins, and the T-SQL functions
// the project's SQL calls, registered as SQLite functions.
using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public static class Db
    {
        public static string Home;
        public static string FilePath;

        public static void Create()
        {
            Home = AppContext.BaseDirectory;
            string dir = Path.Combine(Path.GetTempPath(), "budget-sqlserver-" + Environment.ProcessId);
            Directory.CreateDirectory(dir);
            FilePath = Path.Combine(dir, "budget.db");
            File.Delete(FilePath);
            using (SqliteConnection c = Open())
            {
                foreach (string file in new[] { "schema.sql", "seed.sql" })
                {
                    using (var cmd = new SqliteCommand(File.ReadAllText(Path.Combine(Home, file)), c))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                using (var cmd = new SqliteCommand("pragma journal_mode=wal", c))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Removes the database folder (at exit).</summary>
        public static void Delete()
        {
            SqliteConnection.ClearAllPools();
            try
            {
                Directory.Delete(Path.GetDirectoryName(FilePath), true);
            }
            catch (IOException)
            {
            }
        }

        public static SqliteConnection Open()
        {
            var c = new SqliteConnection("Data Source=" + FilePath + ";Pooling=False");
            c.Open();
            return c;
        }

        public static bool CheckLogin(string user, string password)
        {
            using (SqliteConnection c = Open())
            {
                return Scalar(c, "select count(*) from s_users where name = $1 and password = $2", user, password) is long n && n > 0;
            }
        }

        public static object Scalar(SqliteConnection c, string sql, params object[] args)
        {
            using (var cmd = new SqliteCommand(sql, c))
            {
                for (int i = 0; i < args.Length; i++)
                {
                    cmd.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
                }
                object v = cmd.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        static object Arg(object[] a, int i)
        {
            return i < a.Length && !(a[i] is DBNull) ? a[i] : null;
        }

        /// <summary>T-SQL's +: joins two strings, otherwise adds numbers; NULL if either is NULL.</summary>
        static object Add(object a, object b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            if (a is string sa && b is string sb)
            {
                return sa + sb;
            }
            if (a is long la && b is long lb)
            {
                return la + lb;
            }
            return Convert.ToDouble(a, CultureInfo.InvariantCulture) + Convert.ToDouble(b, CultureInfo.InvariantCulture);
        }

        /// <summary>The T-SQL functions of the budget database. To add one: one more line here,
        /// either plain code or a query whose $1, $2... are the function's arguments.</summary>
        public static void RegisterFunctions(SqliteConnection c, string login)
        {
            Func<string, Func<object[], object>> query = sql => a => Scalar(c, sql, a);
            // user 0 or NULL: the current user's own value, else the value for everybody (users = 0)
            Func<object[], object> getVal = a => Scalar(c,
                "select value from settings where object = $1 and property = $2 and users in (0, $3) order by users desc limit 1",
                Arg(a, 0), Arg(a, 1), Convert.ToInt64(Arg(a, 2) ?? 0L) == 0 ? Scalar(c, "select uid from s_users where name = $1", login) : Arg(a, 2));
            c.CreateFunction("get_val", getVal);
            // a setting's case (choice) value, kept as get_val's
            c.CreateFunction("get_val_case", getVal);
            c.CreateFunction("obj_id", query("select link from s_objects where code = $1"));
            c.CreateFunction("PROP_ID", query("select link from s_objects where code = $1"));
            c.CreateFunction("obj_code", query("select code from s_objects where link = $1"));
            // attr(link, code): the value of the document link's attribute code (rem1_app), the first one; NULL if none
            c.CreateFunction("attr", query("select value from rem1_app where link_up = $1 and object = obj_id($2)"));
            // the name of an object (the dictionary of the automaton's functions)
            c.CreateFunction("OBJ_NAME", query("select name from s_objects where link = $1"));
            c.CreateFunction("user_id", (object[] a) => Scalar(c, "select uid from s_users where name = $1", Arg(a, 0) ?? login));
            c.CreateFunction("suser_sname", (object[] a) => login);
            c.CreateFunction("scope_identity", (object[] a) => Scalar(c, "select last_insert_rowid()"));
            c.CreateFunction("getdate", (object[] a) => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            c.CreateFunction("tsql_add", (object[] a) => Add(Arg(a, 0), Arg(a, 1)));
            c.CreateFunction("upper", (object[] a) => Arg(a, 0) == null ? null : Convert.ToString(a[0], CultureInfo.InvariantCulture).ToUpperInvariant());
            c.CreateFunction("lower", (object[] a) => Arg(a, 0) == null ? null : Convert.ToString(a[0], CultureInfo.InvariantCulture).ToLowerInvariant());
            c.CreateFunction("len", (object[] a) => Arg(a, 0) == null ? null : (object)(long)Convert.ToString(a[0], CultureInfo.InvariantCulture).TrimEnd().Length);
            // left(s, n), the first n characters of s
            c.CreateFunction("left", (object[] a) => Arg(a, 0) == null ? null : Convert.ToString(a[0], CultureInfo.InvariantCulture) is string s && s.Length > Convert.ToInt32(a[1]) ? s.Substring(0, Convert.ToInt32(a[1])) : a[0]);
            // the code of an object's class (a document type's: which analytic signs procedures serve it)
            c.CreateFunction("obj_class_code", query("select class from obj_classes where object = obj_id($1)"));
            // raiserror(message): ends the statement with an error (SQL Server's RAISERROR), message as given
            c.CreateFunction<object>("raiserror", (object[] a) => throw new SqlError(50000, Convert.ToString(Arg(a, 0), CultureInfo.InvariantCulture)));
            c.CreateFunction("object_id", (object[] a) =>
            {
                string name = Convert.ToString(Arg(a, 0)) ?? "";
                bool temp = name.Contains('#');
                name = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
                return Scalar(c, "select rowid from " + (temp ? "sqlite_temp_master" : "sqlite_master") + " where name = $1 collate nocase", name);
            });
        }
    }
}
