using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Services;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Сохранение аналитических признаков (DocumentService) на засеянных признаках платёжных поручений
    /// </summary>
    [Collection("SqlServer")]
    public class AnaliticSignsTests
    {
        private readonly string m_cs;

        public AnaliticSignsTests(SqlServerFixture sql)
        {
            m_cs = sql.ConnectionString;
        }

        /// <summary>Признак, которого нет у типа документов: процедура отказывает, пользователь получает ее текст (#MSG#)</summary>
        [Fact]
        public void UnknownSignIsRefusedWithUserMessage()
        {
            ServerQueryResult result = DocumentService.SetDocsAnaliticSigns(m_cs, "DOCUMENTS_0401060", new[] { "14001" }, new[] { new[] { "1", "999" } });
            Assert.False(result.S);
            Assert.Equal("Признак 999 не относится к документам DOCUMENTS_0401060", result.U);
        }
    }
}
