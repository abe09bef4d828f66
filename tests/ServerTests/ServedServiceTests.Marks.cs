using System;
using System.Xml;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Протоколы и отметки через SOAP на засеянных платёжных поручениях 141-144 (линки 14001-14004): реестр
    /// (CrRrRp), браковка (SBR), сервисный режим (ESM), дополнительная информация (GASd)
    /// </summary>
    public partial class ServedServiceTests
    {
        private static string Html(XmlElement result)
        {
            Assert.True(Value(result, "S") == "true", Value(result, "L"));
            return Misc.UnPackData<string>(Convert.FromBase64String(Value(result, "D")));
        }

        [Fact]
        public void RegisterOfDocumentsIsBuiltFromTheirRows()
        {
            string html = Html(m_server.Call("CrRrRp", "cS", m_server.ConnectionString, "lns", new[] { "14001", "14002" }));
            Assert.Contains("<td>141</td>", html);
            Assert.Contains("<td>25000.00</td>", html);
            Assert.Contains("ООО \"Склад-Сервис\"", html);
            Assert.Contains("<td>Оплата услуг связи за ноябрь</td>", html);
        }

        /// <summary>Забракованный документ не авторизуется, его причина - в дополнительной информации; неизвестный режим - ошибка</summary>
        [Fact]
        public void RejectedDocumentIsNotAuthorized()
        {
            Html(m_server.Call("SBR", "cS", m_server.ConnectionString, "l", new[] { "14003" }, "r", "Нет договора"));
            string protocol = Html(m_server.Call("ESM", "cS", m_server.ConnectionString, "d", "DOCUMENTS_0401060", "m", "AUTHORIZE", "l", new[] { "14003", "14004" }));
            Assert.Contains("<td>143</td><td>12.12.2026</td><td>Не авторизован: забракован</td>", protocol);
            Assert.Contains("<td>144</td><td>14.12.2026</td><td>Авторизован</td>", protocol);
            Assert.Contains("<td>Причина браковки</td><td>Нет договора</td>", Html(m_server.Call("GASd", "cS", m_server.ConnectionString, "m", "DOCUMENT", "p", "14003")));
            Assert.Contains("<td>Состояние</td><td>Авторизован</td>", Html(m_server.Call("GASd", "cS", m_server.ConnectionString, "m", "DOCUMENT", "p", "14004")));

            XmlElement unknown = m_server.Call("ESM", "cS", m_server.ConnectionString, "d", "DOCUMENTS_0401060", "m", "NO_MODE", "l", new[] { "14004" });
            Assert.Equal("false", Value(unknown, "S"));
            Assert.Contains("Сервисный режим NO_MODE не найден", Value(unknown, "L"));
        }
    }
}
