using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Веб-методы через SOAP: версия (GV), проверка соединения (TSC), файл первички (AdPD, GPDsL, GPD, RmPDs)
    /// </summary>
    public partial class ServedServiceTests : IClassFixture<ServedServiceFixture>
    {
        private readonly ServedServiceFixture m_server;

        public ServedServiceTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        private static string Value(XmlElement result, string name)
        {
            return result[name, result.NamespaceURI].InnerText;
        }

        [Fact]
        public void GetVersionAndTestSqlConnection()
        {
            Assert.Equal("3.0.1.6", m_server.Call("GV").InnerText);
            Assert.Equal("SUCCESS", Value(Call("TSC"), "Rt"));
            XmlElement failed = m_server.Call("TSC", "cS", m_server.ConnectionStringFor("wrong"));
            Assert.Equal("LOGIN FAILED", Value(failed, "Rt"));
            Assert.Contains("Login failed", Value(failed, "Er"));
        }

        [Fact]
        public void PrimaryFileStoredListedReadBackAndRemoved()
        {
            byte[] content = Encoding.UTF8.GetBytes("скан акта " + Guid.NewGuid());
            XmlElement added = Call("AdPD", "bts", content, "fN", @"C:\scans\act.pdf", "hash", MD5.Create().ComputeHash(content));
            Assert.Equal("true", Value(added, "S"));
            string path = Value(added, "D");
            Assert.EndsWith("_act.pdf", path);

            // клиент сохраняет первичный документ к документу 101 со ссылкой на файл
            string save = string.Format("insert into rem1 (link, link_up, object, note) values (901, 101, dbo.obj_id('DOCUMENTS_PRIMARY'), 'акт') "
                + "insert into rem1_app (link_up, object, value) values (901, dbo.obj_id('URL_PRIMARY_IMAGE'), '{0}') select 1 as saved", path);
            Assert.Equal("true", Value(Call("EPD", "cm", Misc.SerializeAndCompress(save)), "S"));

            XmlElement list = Call("GPDsL", "lns", new[] { "101" }, "iT", false);
            Assert.Equal("true", Value(list, "S"));
            System.Data.DataTable table = Misc.UnPackData<System.Data.DataTable>(Convert.FromBase64String(Value(list, "D")));
            Assert.Equal(path, table.Rows.Cast<System.Data.DataRow>().Single()["path"]);

            XmlElement file = Call("GPD", "dcPh", path);
            Assert.Equal(content, Convert.FromBase64String(Value(file, "D")));

            XmlElement removed = Call("RmPDs", "dcLn", "20", "lns", "901");
            Assert.Equal("true", Value(removed, "S"));
            Assert.Contains("Удалено первичных документов: 1", Misc.UnPackData<string>(Convert.FromBase64String(Value(removed, "D"))));
            Assert.Equal("false", Value(Call("GPD", "dcPh", path), "S"));
        }

        /// <summary>Хранилище первички - файл-сервер (4), папка которого не задана: файл не сохранен, и AdPD это сообщает</summary>
        [Fact]
        public void PrimaryFileNotStoredWithoutFileServerFolder()
        {
            string storage = "update settings set value = '{0}' where object = 'NASTR_PRIMARY_DOC_STORAGE' select 1 as saved";
            Assert.Equal("true", Value(Call("EPD", "cm", Misc.SerializeAndCompress(string.Format(storage, 4))), "S"));
            try
            {
                byte[] content = Encoding.UTF8.GetBytes("скан акта");
                XmlElement added = Call("AdPD", "bts", content, "fN", "act.pdf", "hash", MD5.Create().ComputeHash(content));
                Assert.Equal("false", Value(added, "S"));
            }
            finally
            {
                Call("EPD", "cm", Misc.SerializeAndCompress(string.Format(storage, 1)));
            }
        }

        // personal accounts (GDfAcc, StDfAcc) and administration (SAD, MW, CCV)
        private string[] DefaultAccount()
        {
            XmlElement result = Call("GDfAcc");
            Assert.Equal("true", Value(result, "S"));
            return result["D", result.NamespaceURI].ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        /// <summary>Лицевой счет по умолчанию: запомненный (SET_TFD) читается с номером, прежний заменяется новым</summary>
        [Fact]
        public void DefaultPersonalAccountSetAndReadBack()
        {
            Assert.Equal(new[] { "", "", "20001", "20002" }, DefaultAccount());
            Assert.Equal("true", Value(Call("StDfAcc", "oAcc", "", "nAcc", "20002"), "S"));
            Assert.Equal(new[] { "20002", "05201002", "20001", "20002" }, DefaultAccount());
            Assert.Equal("true", Value(Call("StDfAcc", "oAcc", "20002", "nAcc", "20001"), "S"));
            Assert.Equal(new[] { "20001", "03201001", "20001", "20002" }, DefaultAccount());
        }

        /// <summary>
        /// Комплексный администратор (budget) и пользователь без прав (clerk): работы MW для него не выполняются;
        /// версия кэша клиента ниже серверной получает серверную, равная - 0; сброс кэша клиентов администратором
        /// записывает новую версию в единственный файл настроек сервиса, и после перезапуска она та же
        /// </summary>
        [Fact]
        public void AdministratorRightsAndCacheVersion()
        {
            string clerk = m_server.ConnectionString.Replace("User ID=budget;Password=budget", "User ID=clerk;Password=clerk");
            Assert.Equal("true", Call("SAD").InnerText);
            Assert.Equal("false", m_server.Call("SAD", "cS", clerk).InnerText);
            XmlElement work = m_server.Call("MW", "cS", clerk, "cU", false, "cT", false, "chP", true);
            Assert.Equal("true", Value(work, "S"));
            Assert.Null(work["D", work.NamespaceURI]);

            string counter = Value(Call("CCV", "vn", "0"), "D");
            Assert.True(int.Parse(counter) > 0, counter);
            Assert.Equal("0", Value(Call("CCV", "vn", counter), "D"));

            byte[] config = File.ReadAllBytes(m_server.WebConfig);
            try
            {
                Assert.Equal("true", Value(Call("MW", "cU", true, "cT", false, "chP", false), "S"));
                m_server.Restart();
                Assert.Equal((int.Parse(counter) + 1).ToString(), Value(Call("CCV", "vn", "0"), "D"));
                Assert.Single(Directory.GetFiles(Path.GetDirectoryName(m_server.WebConfig)), f => Path.GetFileName(f).ToLowerInvariant() == "web.config");
            }
            finally
            {
                // файл настроек, переписанный под работающим сервисом, перезапускает его приложение посреди запросов
                File.WriteAllBytes(m_server.WebConfig, config);
                m_server.Restart();
            }
        }

        // электронный обмен (группа L)
        /// <summary>
        /// Настройки обмена (GRlSt, GPS) из засеянных строк; отбор 28н без отмеченных элементов ("все элементы")
        /// сохраняется (S28S); файл ЭоД объекта без формата обмена - ошибка процедуры (GEdFlTx)
        /// </summary>
        [Fact]
        public void ExchangeSettingsSelectionsAndEodRefusal()
        {
            Assert.Equal("№=N;ё=е", Value(Call("GRlSt", "nC", "PROTOCOLS_EOD_0401060"), "D"));
            XmlElement parse = Call("GPS");
            Assert.Equal(new[] { "0", "1" }, parse["D", parse.NamespaceURI].ChildNodes.Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("true", Value(Call("D28S"), "S"));
            Assert.Equal("true", Value(Call("S28S", "sLs", new[] { "0", "0", "0", "0" }, "rLs", new[] { "", "", "", "" }), "S"));
            XmlElement eod = Call("GEdFlTx", "dC", "DOCUMENTS_7700022", "sLns", "201");
            Assert.Equal("false", Value(eod, "S"));
            Assert.Equal("Для объекта DOCUMENTS_7700022 не задан формат электронного обмена.", Value(eod, "U"));
        }
    }
}
