/*
 * Exercises the protocol and mark web methods over SOAP against seeded payment orders, addressed
 * by their links, and checks fragments of the returned HTML. The second test depends on its order
 * of calls. The rejection made by SBR has to be stored before ESM runs the AUTHORIZE mode, and the
 * later GASd calls read the state that both steps left behind.
 */
using System.Xml;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Протоколы и отметки через SOAP на засеянных платёжных поручениях 141-144 (линки 14001-14004): реестр
    /// (CrRrRp), браковка (SBR), сервисный режим (ESM), дополнительная информация (GASd)
    /// </summary>
    public partial class ServedServiceTests
    {
        [Fact]
        public void RegisterOfDocumentsIsBuiltFromTheirRows()
        {
            // Both links go in one call, so the register must contain rows built from the seeded
            // documents' data, including number, amount, counterparty name and purpose.
            string html = Data<string>(Call("CrRrRp", "lns", new[] { "14001", "14002" }));
            Assert.Contains("<td>141</td>", html);
            Assert.Contains("<td>25000.00</td>", html);
            Assert.Contains("ООО \"Склад-Сервис\"", html);
            Assert.Contains("<td>Оплата услуг связи за ноябрь</td>", html);
        }

        /// <summary>Забракованный документ не авторизуется, его причина - в дополнительной информации; неизвестный режим - ошибка</summary>
        [Fact]
        public void RejectedDocumentIsNotAuthorized()
        {
            Data<string>(Call("SBR", "l", new[] { "14003" }, "r", "Нет договора"));
            string protocol = Data<string>(Call("ESM", "d", "DOCUMENTS_0401060", "m", "AUTHORIZE", "l", new[] { "14003", "14004" }));
            // Only 14003 was rejected, so of the two documents sent in the same call only 144 is
            // authorized. This shows the rejection is checked per document.
            Assert.Contains("<td>143</td><td>12.12.2026</td><td>Не авторизован: забракован</td>", protocol);
            Assert.Contains("<td>144</td><td>14.12.2026</td><td>Авторизован</td>", protocol);
            Assert.Contains("<td>Причина браковки</td><td>Нет договора</td>", Data<string>(Call("GASd", "m", "DOCUMENT", "p", "14003")));
            Assert.Contains("<td>Состояние</td><td>Авторизован</td>", Data<string>(Call("GASd", "m", "DOCUMENT", "p", "14004")));

            // An unknown mode is expected inside a normal result carrying its error text, not as a
            // failed HTTP call.
            XmlElement unknown = Call("ESM", "d", "DOCUMENTS_0401060", "m", "NO_MODE", "l", new[] { "14004" });
            Assert.Equal("false", Value(unknown, "S"));
            Assert.Contains("Сервисный режим NO_MODE не найден", Value(unknown, "L"));
        }
    }
}
