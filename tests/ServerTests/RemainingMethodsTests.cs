/*
 * SOAP tests of the remaining service methods on the stub's demonstration data, sharing PP, Data,
 * Call and Sql with the other part of ServedServiceTests. Call puts the connection string first as
 * cS and then passes the name/value pairs it is given; Data checks S before unpacking D from
 * Base64, so a failed call fails with its L text. Rows added through Sql are removed in finally,
 * so the shared database stays as seeded. Calls that are expected to fail check S, U and L
 * directly, and the wrong-password case goes through m_server.Call with its own connection string.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Веб-методы без вызовов в клиенте через SOAP на демонстрационных данных заглушки SQL Server:
    /// окружение пользователя, журнал, рабочая дата, режимы документов, флаги и имя объекта, настройки и форматы,
    /// отчеты нового вида, роспись и лимиты
    /// </summary>
    public partial class ServedServiceTests
    {
        private const string PP = "DOCUMENTS_0401060";

        private static T Data<T>(XmlElement result)
        {
            Assert.True(Value(result, "S") == "true", Value(result, "L"));
            return Misc.UnPackData<T>(Convert.FromBase64String(Value(result, "D")));
        }

        private XmlElement Call(string method, params object[] args)
        {
            return m_server.Call(method, new object[] { "cS", m_server.ConnectionString }.Concat(args).ToArray());
        }

        private void Sql(string batch)
        {
            // EPD takes the batch packed the way the client sends it, and a failed batch fails the
            // test at once.
            Assert.Equal("true", Value(Call("EPD", "cm", Misc.SerializeAndCompress(batch)), "S"));
        }

        [Fact]
        public void UserAccountsDocumentsInfoAndComplexData()
        {
            // лицевой счет, открытый двум корреспондентам: в счетах пользователя он один раз
            Sql("insert into refer_items (list, link, code, name) values ('DICTIONARY_PERSONAL_ACCOUNT', 22001, '03222001', 'Лицевой счет 22'), "
                + "('DICTIONARY_PERSONAL_ACCOUNT', 22002, '03222001', 'Лицевой счет 22')");
            // Removal runs in finally, so a failing assertion does not leave the two accounts
            // behind for other tests.
            try
            {
                DataSet info = Data<DataSet>(Call("GUrIn"));
                // The same code at two links shows up once among the user's accounts.
                Assert.Single(info.Tables["first"].Rows.Cast<DataRow>(), r => (string)r["caccount"] == "03222001");
                // The second table counts documents per code, and payment orders count at least 5.
                Assert.Contains(info.Tables["second"].Rows.Cast<DataRow>(), r => (string)r["code"] == PP && Convert.ToInt32(r["cnt"]) >= 5);
            }
            finally
            {
                Sql("delete from refer_items where list = 'DICTIONARY_PERSONAL_ACCOUNT' and link in (22001, 22002)");
            }
            // The wrong password needs its own connection string, so Call is bypassed; S comes
            // back false.
            Assert.Equal("false", Value(m_server.Call("GUrIn", "cS", m_server.ConnectionStringFor("wrong")), "S"));

            DataSet complex = Data<DataSet>(Call("GCD"));
            // Table 1 lists its TITLE values in this order.
            Assert.Equal(new[] { "Наименование комплекса", "Номер релиза" }, complex.Tables[1].Rows.Cast<DataRow>().Select(r => (string)r["TITLE"]));
            Assert.Equal("3.0.1.6", Value(Call("GBkVr"), "D"));
        }

        [Fact]
        public void LogTestWritesEveryLevelAndPrimaryFilesGoByParts()
        {
            // LogTest answers with plain text, not with an S/D reply.
            Assert.Equal("Тесты успешно пройдены", m_server.Call("LogTest").InnerText);
            string log = File.ReadAllText(Path.Combine(m_server.RunDir, "KSSmartService.log"));
            // Level names are five characters wide in the log, hence INFO and WARN with a trailing
            // space.
            Assert.All(new[] { "DEBUG", "INFO ", "WARN ", "ERROR" }, level => Assert.Contains(level + " Тест записи в лог", log));
            Assert.Equal("true", Value(m_server.Call("CAPBP"), "D"));
        }

        [Fact]
        public void WorkDateIsSetAndRead()
        {
            // The date goes in as day.month.year, and GDt returns it in ISO form at midnight.
            Assert.Equal("true", Value(Call("StDT", "dT", "20.12.2026"), "S"));
            Assert.StartsWith("2026-12-20T00:00:00", Value(Call("GDt"), "D"));
            // Day 32 is rejected with S false and the U text.
            XmlElement wrong = Call("StDT", "dT", "32.12.2026");
            Assert.Equal("false", Value(wrong, "S"));
            Assert.Equal("Неверный формат даты", Value(wrong, "U"));
        }

        [Fact]
        public void ServiceModesChangeAndFillDocuments()
        {
            // The target links go into the temp table #TMP_EXEC_LINKS inside a packed batch.
            byte[] links = Misc.SerializeAndCompress("create table #TMP_EXEC_LINKS (link int) insert #TMP_EXEC_LINKS values (22001)");
            // cP1 and cP2 are passed as SQL literals, NULL and a quoted string, and the reply
            // contains the changed document.
            DataRow changed = Data<DataSet>(Call("ESDM", "qD", links, "dC", PP, "cM", "SET_NOTE", "cP1", "NULL", "cP2", "'Оплата по счёту 22'")).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "22-1", "Оплата по счёту 22" }, new[] { changed["number"], changed["note"] });

            // Mode parameters are name/value pairs; LINK_BO 201 is the source the document is
            // filled from.
            object[][] bo = { new object[] { "LINK_BO", "201" } };
            // oC and cM are also passed quoted; the filled row carries summa 50000 as a double,
            // along with note and kbk.
            DataRow filled = Data<DataSet>(Call("BDSV", "l", "22001", "oC", "'" + PP + "'", "cM", "'FILL_FROM_BO'", "cP", bo)).Tables[0].Rows[0];
            Assert.Equal(new object[] { "22-1", 50000d, "Договор поставки 12", "01.02.0001" }, new[] { filled["number"], filled["summa"], filled["note"], filled["kbk"] });
            // An unknown mode fails, and L names it.
            XmlElement unknown = Call("BDSV", "l", "22001", "oC", "'" + PP + "'", "cM", "'NO_SUCH_MODE'", "cP", bo);
            Assert.Equal("false", Value(unknown, "S"));
            Assert.Contains("Режим заполнения NO_SUCH_MODE не найден", Value(unknown, "L"));
        }

        [Fact]
        public void ExecDocIsSavedByTheTypesStoredSql()
        {
            // qr creates the temp table #exec_doc that lists the images to save.
            string query = "create table #exec_doc (link int, path varchar(255)) insert #exec_doc values (22001, 'uploads/scan-22.pdf')";
            Assert.Contains("Сохранено образов: 1", Data<string>(Call("SvExDc", "dC", "DOCUMENTS_PRIMARY", "qr", query)));
            // The same query for payment orders fails with the U text, because that type has no
            // saving method.
            XmlElement none = Call("SvExDc", "dC", PP, "qr", query);
            Assert.Equal("false", Value(none, "S"));
            Assert.Equal("Не определен метод сохранения первчиного образа.", Value(none, "U"));
        }

        [Fact]
        public void FlagsInitSearchNumberingAndPrintAttributes()
        {
            // 22002 is locked, with D 0 and the reason in U; 22001 gives 1.
            XmlElement locked = Call("GObFls", "cd", PP, "ln", "22002");
            Assert.Equal(new[] { "0", "Документ подписан и отправлен в банк" }, new[] { Value(locked, "D"), Value(locked, "U") });
            Assert.Equal("1", Value(Call("GObFls", "cd", PP, "ln", "22001"), "D"));
            // Link 201 is not found as a document of this type, so S is false and L names it.
            XmlElement unknown = Call("GObFls", "cd", PP, "ln", "201");
            Assert.Equal("false", Value(unknown, "S"));
            Assert.Contains("Документ 201 не найден", Value(unknown, "L"));

            Assert.Equal("Платёжные поручения", Data<string>(Call("GObNm", "cd", PP)));
            // An unknown object code yields an empty name rather than a failure.
            Assert.Equal("", Data<string>(Call("GObNm", "cd", "NO_SUCH_OBJECT")));
            Assert.Equal("FILL_FROM_BO", Value(Call("GIM", "oC", PP), "D"));
            DataRow search = Data<DataSet>(Call("GSS", "cSO", "SEARCH_CORR", "cOC", PP)).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "DICTIONARY_CORR", "SELECT_DICT_CORR" }, new[] { search["DICT"], search["METHOD"] });
            Assert.Equal("1", Value(Call("GANN", "cO", PP, "cP", "NASTR_AUTO_NUMBER"), "D"));

            // crLn 1 returns the print attributes: the head, the accountant and the executor.
            DataRow heads = Data<DataTable>(Call("StAdAt", "crLn", "1")).Rows[0];
            Assert.Equal(new object[] { "Петров Пётр Петрович", "Генеральный директор", "Смирнова Анна Ивановна", "Кузнецова Мария Сергеевна", "Экономист" },
                new[] { heads["BOSS"], heads["BOSS_DOL"], heads["BUH_FIO"], heads["ISP_FIO"], heads["ISP_DOL"] });
        }

        /// <summary>Справочник с условием отбора: условие записывается для процедуры LIST, справочник получен</summary>
        [Fact]
        public void DictionaryWithFilterCondition()
        {
            // sWh carries the filter condition, and the other fields stay empty.
            DataTable accounts = Data<DataSet>(Call("GDicV", "dC", "DICTIONARY_PERSONAL_ACCOUNT", "sFd", "", "sFr", "", "sWh", "code like '032%'", "rDC", "")).Tables[0];
            Assert.NotEmpty(accounts.Rows);
        }

        /// <summary>Отчет нового вида по коду: настройки отчета шлюза 17001 и вариант, запомненный за пользователем</summary>
        [Fact]
        public void NewReportSettingsByCodeKeepTheChosenVariant()
        {
            // The settings of REP_PP_CHECKED for gateway 17001 and variant 17022 group by
            // Получатель, then Дата.
            DataSet settings = Data<DataSet>(Call("GNRpSs", "gL", "17001", "vt", "17022", "ur", "budget", "rpC", "REP_PP_CHECKED"));
            Assert.Equal(new[] { "Получатель", "Дата" }, settings.Tables["GroupTable"].Rows.Cast<DataRow>().Select(r => (string)r["name"]));
            // The variant remembered for user budget is 17022.
            Assert.Equal("17022", Value(Call("GNRpV", "ln", "17010", "vt", "17020", "ur", "budget"), "D"));
            // An unknown report code gives S false and Отчет не найден.
            XmlElement unknown = Call("GNRpSs", "gL", "17001", "vt", "", "ur", "budget", "rpC", "NO_SUCH_REPORT");
            Assert.Equal("false", Value(unknown, "S"));
            Assert.Equal("Отчет не найден", Value(unknown, "U"));
        }

        /// <summary>Роспись (БР) и лимиты (ЛБО) по кодам бюджетной классификации строк на дату</summary>
        [Fact]
        public void BudgetScheduleAndLimitsOfCodesToDate()
        {
            // Each row gives the values for RZ, CS and VR, in that order.
            string[][] codes = { new[] { "01", "02", "0001" }, new[] { "01", "03", "0002" } };
            DataTable table = Data<DataSet>(Call("GBrLboTb", "dLn", "201", "dC", PP, "fds", new[] { "RZ", "CS", "VR" }, "vls", codes, "dSt", "2026-03-01", "pd", "")).Tables[0];
            // kbk joins the three values with dots, and br and lbo are the two sums; for example,
            // 01.02.0001 has 100000 and 80000.
            Assert.Equal(new[] { "01.02.0001|100000|80000", "01.03.0002|5000|5000" },
                table.Rows.Cast<DataRow>().Select(r => string.Format("{0}|{1}|{2}", r["kbk"], r["br"], r["lbo"])));
            // A non-numeric dLn makes the call fail with the U text.
            XmlElement wrong = Call("GBrLboTb", "dLn", "БО-1", "dC", PP, "fds", new[] { "RZ" }, "vls", codes, "dSt", "", "pd", "");
            Assert.Equal("false", Value(wrong, "S"));
            Assert.Equal("Ошибка получения таблицы БР/ЛБО", Value(wrong, "U"));
        }

        [Fact]
        public void FormatsAndSettingsOfAUser()
        {
            // User 22001 gets its own SUMMA format and query id 22.
            Assert.Equal("true", Value(Call("StFmDt", "dC", PP, "pC", "SUMMA", "fmD", new[] { "Сумма, руб.", "0.00", "1500.50" }, "uId", "22001"), "S"));
            Assert.Equal("true", Value(Call("SvFmPrQId", "dC", PP, "qId", "22", "uId", "22001"), "S"));
            string[][][] own = Data<string[][][]>(Call("GFmDt", "dC", PP, "pC", "SUMMA", "uId", "22001"));
            Assert.Equal("22", own[0][0][0]);
            Assert.Equal(new[] { "SUMMA", "Сумма, руб.", "0.00", "1500.50" }, own[1].Single());
            // User 22002 still sees the mask # ##0.00 at index 2, so the format is kept per user.
            Assert.Equal("# ##0.00", Data<string[][][]>(Call("GFmDt", "dC", PP, "pC", "SUMMA", "uId", "22002"))[1].Single()[2]);
            Assert.Contains("<caption>Сумма, руб.</caption>", Data<string>(Call("ExFmPr", "exP", new[] { PP, "22001" })));
            // An empty parameter array makes the export fail.
            Assert.Equal("false", Value(Call("ExFmPr", "exP", new string[0]), "S"));

            // Index 5 is the display value, here the default of CORR_FILTER for user 22001.
            Assert.Equal("ООО \"Ромашка\"", Data<string[][]>(Call("GStsPms", "dC", PP, "id", "22001", "ids", new[] { "CORR_FILTER" })).Single()[5]);
            Assert.Equal("ООО \"Ромашка\"", Value(Call("GPrDpVl", "ps", new[] { PP, "CORR_FILTER", "22001" }), "D"));
        }
    }
}
