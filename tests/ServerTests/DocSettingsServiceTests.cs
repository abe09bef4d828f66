using System.Linq;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Services;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Настройки документов (DocSettingsService) на демонстрационных настройках платёжного поручения заглушки SQL Server
    /// </summary>
    [Collection("SqlServer")]
    public class DocSettingsServiceTests
    {
        private const string Doc = "DOCUMENTS_0401060";
        private readonly string m_cs;

        public DocSettingsServiceTests(SqlServerFixture sql)
        {
            m_cs = sql.ConnectionString;
        }

        private static T Unpack<T>(ServerQueryResult result)
        {
            Assert.True(result.S, result.L);
            return Misc.UnPackData<T>((byte[])result.D);
        }

        private static string Id(ServerQueryResult result)
        {
            Assert.True(result.S, result.L);
            return (string)result.D;
        }

        private string[][] Tree()
        {
            return Unpack<string[][][]>(DocSettingsService.GetOperData(m_cs, Doc, "AUTOMAT"))[2];
        }

        /// <summary>
        /// Тексты операции id и ее элементов (строки до следующей операции)
        /// </summary>
        private static string[] Branch(string[][] tree, string id)
        {
            return tree.SkipWhile(r => r[0] != id).Take(1).Concat(tree.SkipWhile(r => r[0] != id).Skip(1).TakeWhile(r => r[2] != "OPERATION"))
                .Select(r => r[1]).ToArray();
        }

        [Fact]
        public void SettingsAndUsersAreRead()
        {
            string[][] props = Unpack<string[][]>(DocSettingsService.GetDocumentSettings(m_cs, Doc));
            Assert.Equal(new[] { "Корреспонденты в списке", "CORR_FILTER", "REFER", "1", "1", "ООО \"Ромашка\"", "DICTIONARY_CORR" }, props[0]);
            Assert.Equal(new[] { "AUTOMAT", "OPERATION", "" }, props[1].Skip(1).Take(3));
            Assert.Equal(new[] { new[] { "0", "Все пользователи" }, new[] { "1", "Пользователь бюджета" } },
                Unpack<string[][]>(DocSettingsService.GetUserList(m_cs, true)).Take(2));
            Assert.Equal("AUTOMAT", Unpack<string[][]>(DocSettingsService.GetSubPropArr(m_cs, Doc, "1", new[] { "automat" })).Single()[1]);
        }

        [Fact]
        public void ValueIsSavedPerUserAndReset()
        {
            string[] user7 = { Doc, "CORR_FILTER", "7" };
            Assert.True(DocSettingsService.SaveParamValue(m_cs, user7, "Мой выбор").S);
            Assert.True(DocSettingsService.SaveParamValue(m_cs, new[] { Doc, "CORR_FILTER", "8" }, "Другой").S);
            Assert.Equal("Мой выбор", DocSettingsService.GetPropertyValue(m_cs, user7).D);
            Assert.Equal("ООО \"Ромашка\"", DocSettingsService.ResetProperty(m_cs, user7).D);
            Assert.Equal("Другой", DocSettingsService.GetPropertyValue(m_cs, new[] { Doc, "CORR_FILTER", "8" }).D);
            Assert.True(DocSettingsService.ResetPropValueAll(m_cs, user7).S);
            Assert.Equal("ООО \"Ромашка\"", DocSettingsService.GetPropertyValue(m_cs, new[] { Doc, "CORR_FILTER", "8" }).D);
            Assert.False(DocSettingsService.ResetPropValueAll(m_cs, new[] { Doc, "AUTOMAT", "7" }).S);
        }

        [Fact]
        public void ReferDataIsReadAndSaved()
        {
            string[] ps = { Doc, "CORR_FILTER", "REFER", "DICTIONARY_CORR", "5" };
            string[][][] data = Unpack<string[][][]>(DocSettingsService.GetReferData(m_cs, ps));
            Assert.Equal(new[] { "check", "key", "text", "text" }, data[0].Select(c => c[2]));
            Assert.Equal(new[] { "true", "1", "001", "ООО \"Ромашка\"" }, data[1][0]);
            Assert.Equal(new[] { "1" }, data[2][1]);
            Assert.Equal("\"Не выбрано\"", data[3][0][0]);
            Assert.True(DocSettingsService.SaveRefers(m_cs, ps, data[2][0][0], new[] { "2", "3" }, new[] { "1" }, "Выбрано: 2").S);
            Assert.Equal(new[] { "2", "3" }, Unpack<string[][][]>(DocSettingsService.GetReferData(m_cs, ps))[2][1]);
            Assert.Equal("Выбрано: 2", DocSettingsService.GetPropertyValue(m_cs, new[] { Doc, "CORR_FILTER", "5" }).D);
            ps[4] = "0";
            Assert.Equal(new[] { "1" }, Unpack<string[][][]>(DocSettingsService.GetReferData(m_cs, ps))[2][1]);
        }

        [Fact]
        public void OperationWithFunctionAndConditionsIsEdited()
        {
            string[] header = Unpack<string[][][]>(DocSettingsService.GetOperData(m_cs, Doc, "AUTOMAT"))[0][0];
            Assert.Equal(new[] { "1", "AUTOMAT", "1", Doc, "DICTIONARY_OPERATIONS", "true", "Автомат операций платёжного поручения" }, header);
            string op = Id(DocSettingsService.InsertOperation(m_cs, header[2], header[3], "9", "102"));
            string cond = Id(DocSettingsService.CondInsert(m_cs, new[] { "Список значений", "=", "первая,вторая,пятая", "2", "QUEUE" }, null, op));
            string corr = Id(DocSettingsService.CondInsert(m_cs, new[] { "Справочник", "=", "DICTIONARY_CORR", "ИП Иванов", "CORR" }, new[] { "2" }, op));
            string func = Id(DocSettingsService.FuncInsert(m_cs, "OR", op, new[] { "AUTO_EXPR", cond, "QUEUE", "AUTO_EXPR", corr, "CORR" }));
            Assert.True(DocSettingsService.FuncUpdate(m_cs, func, "AND", op).S);
            Assert.True(DocSettingsService.CondUpdate(m_cs, cond, new[] { "Список значений", "=", "первая,вторая,пятая", "3", "QUEUE" }, null, func).S);
            Assert.Equal(new[] { "2" }, Unpack<string[]>(DocSettingsService.GetConditionCheckedCodes(m_cs, Doc, header[0], corr)));
            Assert.Equal(new[] { "9 - 102 Перечисление налога", "И", "Очередность = пятая", "Корреспондент = ИП Иванов" }, Branch(Tree(), op));
            Assert.Equal(new[] { func, "Справочник", "DICTIONARY_CORR" }, Tree().Single(r => r[0] == corr).Skip(3).Take(3));
            Assert.True(DocSettingsService.ItemCascadeDelete(m_cs, func).S);
            Assert.Equal(new[] { "9 - 102 Перечисление налога" }, Branch(Tree(), op));
            Assert.Empty(Unpack<string[]>(DocSettingsService.GetConditionCheckedCodes(m_cs, Doc, header[0], corr)));
            Assert.True(DocSettingsService.OperDelete(m_cs, header[0], Doc, op, "9").S);
            Assert.DoesNotContain(Tree(), r => r[0] == op);
        }

        [Fact]
        public void ExportedOperationIsImported()
        {
            Assert.Equal("$NO_EXPORT$", Unpack<string>(DocSettingsService.ExportOperations(m_cs, "1", "AUTOMAT", new string[0], false)));
            string text = Unpack<string>(DocSettingsService.ExportOperations(m_cs, "1", "AUTOMAT", new[] { "1" }, false));
            int count = Tree().Count(r => r[2] == "OPERATION");
            Assert.True(DocSettingsService.ImportOperations(m_cs, "1", "AUTOMAT", text, false).S);
            string[][] tree = Tree();
            string[] copy = tree.Last(r => r[2] == "OPERATION");
            Assert.Equal((count + 1) + " - 101 Оплата поставщику", copy[1]);
            Assert.Equal(Branch(tree, "1").Skip(1), Branch(tree, copy[0]).Skip(1));
            string corr = tree.SkipWhile(r => r[0] != copy[0]).First(r => r[1].StartsWith("Корреспондент"))[0];
            Assert.Equal(new[] { "1" }, Unpack<string[]>(DocSettingsService.GetConditionCheckedCodes(m_cs, Doc, "1", corr)));
        }
    }
}
