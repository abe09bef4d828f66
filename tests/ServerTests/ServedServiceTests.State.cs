using System.Data;
using System.Linq;
using System.Xml;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Данные бюджетных обязательств для платёжных поручений через SOAP: обязательство БО-1 (линк 201) с
    /// остатком на дату (GBD) и с получателем (GPBD), счет РБС счета БК 21002 и корреспондента 3 (GRA), настройки
    /// реквизитов 11 и 12 (DVC) и проверки получателя (NCPB)
    /// </summary>
    public partial class ServedServiceTests
    {
        [Fact]
        public void ObligationDataAndSettingsOfPaymentOrders()
        {
            DataRow before = Data<DataSet>(Call("GBD", "cD", "2026-12-01 00:00:00.000", "lB", "201")).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "БО-1", "01.02.0001", 50000.0, 50000.0 }, new[] { before["number"], before["kbk"], before["summa"], before["rest"] });
            DataRow paid = Data<DataSet>(Call("GPBD", "cD", "2026-12-15 00:00:00.000", "lnb", "201", "c1", "1", "a1", "20001", "c2", "2", "a2", "20002")).Tables[0].Rows[0];
            Assert.Equal(new object[] { 25000.0, "7701234567", "40702810100000000001" }, new[] { paid["rest"], paid["POST_INN"], paid["POST_ACC"] });
            Assert.Equal("03201021002", Data<DataSet>(Call("GRA", "nC", "3", "nA", "21002", "oC", PP)).Tables[0].Rows[0]["ACCOUNT"]);

            XmlElement dates = Call("DVC");
            Assert.Equal("true", Value(dates, "S"));
            Assert.Equal(new[] { "1", "10" }, dates["D", dates.NamespaceURI].ChildNodes.Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("true", Value(Call("NCPB"), "D"));
            Assert.Equal("false", Value(m_server.Call("GBD", "cS", m_server.ConnectionStringFor("wrong"), "cD", "", "lB", "201"), "S"));
        }
    }
}
