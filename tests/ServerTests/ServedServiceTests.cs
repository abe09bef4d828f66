using System;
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
            Assert.Equal("SUCCESS", Value(m_server.Call("TSC", "cS", m_server.ConnectionString), "Rt"));
            XmlElement failed = m_server.Call("TSC", "cS", m_server.ConnectionStringFor("wrong"));
            Assert.Equal("LOGIN FAILED", Value(failed, "Rt"));
            Assert.Contains("Login failed", Value(failed, "Er"));
        }

        [Fact]
        public void PrimaryFileStoredListedReadBackAndRemoved()
        {
            byte[] content = Encoding.UTF8.GetBytes("скан акта " + Guid.NewGuid());
            XmlElement added = m_server.Call("AdPD", "cS", m_server.ConnectionString, "bts", content, "fN", @"C:\scans\act.pdf", "hash", MD5.Create().ComputeHash(content));
            Assert.Equal("true", Value(added, "S"));
            string path = Value(added, "D");
            Assert.EndsWith("_act.pdf", path);

            // клиент сохраняет первичный документ к документу 101 со ссылкой на файл
            string save = string.Format("insert into rem1 (link, link_up, object, note) values (901, 101, dbo.obj_id('DOCUMENTS_PRIMARY'), 'акт') "
                + "insert into rem1_app (link_up, object, value) values (901, dbo.obj_id('URL_PRIMARY_IMAGE'), '{0}') select 1 as saved", path);
            Assert.Equal("true", Value(m_server.Call("EPD", "cS", m_server.ConnectionString, "cm", Misc.SerializeAndCompress(save)), "S"));

            XmlElement list = m_server.Call("GPDsL", "cS", m_server.ConnectionString, "lns", new[] { "101" }, "iT", false);
            Assert.Equal("true", Value(list, "S"));
            System.Data.DataTable table = Misc.UnPackData<System.Data.DataTable>(Convert.FromBase64String(Value(list, "D")));
            Assert.Equal(path, table.Rows.Cast<System.Data.DataRow>().Single()["path"]);

            XmlElement file = m_server.Call("GPD", "cS", m_server.ConnectionString, "dcPh", path);
            Assert.Equal(content, Convert.FromBase64String(Value(file, "D")));

            XmlElement removed = m_server.Call("RmPDs", "cS", m_server.ConnectionString, "dcLn", "20", "lns", "901");
            Assert.Equal("true", Value(removed, "S"));
            Assert.Contains("Удалено первичных документов: 1", Misc.UnPackData<string>(Convert.FromBase64String(Value(removed, "D"))));
            Assert.Equal("false", Value(m_server.Call("GPD", "cS", m_server.ConnectionString, "dcPh", path), "S"));
        }
    }
}
