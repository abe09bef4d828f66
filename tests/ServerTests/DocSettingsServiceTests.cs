/*
 * SOAP tests of document settings, operations and automats for the payment order type, in the part
 * of ServedServiceTests that works with the Call and Data helpers of the other part. Id, Tree and
 * Branch turn replies into ids and into the texts of the operation tree, so every edit is checked
 * by what the tree shows afterwards. Tree is a fresh call each time, so it is read again after
 * every change.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Настройки документов (DocSettingsService) через SOAP на демонстрационных настройках платёжного поручения заглушки SQL Server
    /// </summary>
    public partial class ServedServiceTests
    {
        private string Id(XmlElement result)
        {
            // A failed call stops here with L as the message; otherwise D holds the new object's
            // id.
            Assert.True(Value(result, "S") == "true", Value(result, "L"));
            return Value(result, "D");
        }

        private string[][] Tree()
        {
            // Table 2 of the reply is the tree. Each row holds the id in [0], the text in [1], the
            // kind such as OPERATION in [2] and the parent id in [3].
            return Data<string[][][]>(Call("GOpDt", "dC", PP, "pC", "AUTOMAT"))[2];
        }

        /// <summary>
        /// Тексты операции id и ее элементов (строки до следующей операции)
        /// </summary>
        private static string[] Branch(string[][] tree, string id)
        {
            // Takes the row with the given id, then the following rows up to the next OPERATION
            // row; an unknown id gives an empty array. For example, the rows op, И, Очередность…,
            // Корреспондент… followed by the next operation give four texts.
            return tree.SkipWhile(r => r[0] != id).Take(1).Concat(tree.SkipWhile(r => r[0] != id).Skip(1).TakeWhile(r => r[2] != "OPERATION"))
                .Select(r => r[1]).ToArray();
        }

        [Fact]
        public void SettingsAndUsersAreRead()
        {
            // props[0] is the CORR_FILTER setting with its default display text at index 5, and
            // props[1] is the automat setting.
            string[][] props = Data<string[][]>(Call("GDSs", "dC", PP));
            Assert.Equal(new[] { "Корреспонденты в списке", "CORR_FILTER", "REFER", "1", "1", "ООО \"Ромашка\"", "DICTIONARY_CORR" }, props[0]);
            Assert.Equal(new[] { "AUTOMAT", "OPERATION", "1" }, props[1].Skip(1).Take(3));
            // The first two user rows: 0 for all users, 1 for the budget user.
            Assert.Equal(new[] { new[] { "0", "Все пользователи" }, new[] { "1", "Пользователь бюджета" } },
                Data<string[][]>(Call("GUrLs", "gS", true)).Take(2));
            // The id is given in lower case and still yields AUTOMAT.
            Assert.Equal("AUTOMAT", Data<string[][]>(Call("GStsPms", "dC", PP, "id", "1", "ids", new[] { "automat" })).Single()[1]);
        }

        [Fact]
        public void ValueIsSavedPerUserAndReset()
        {
            // Users 7 and 8 get different values for the same property.
            string[] user7 = { PP, "CORR_FILTER", "7" };
            Assert.Equal("true", Value(Call("SvSlPmVl", "pms", user7, "prVl", "Мой выбор"), "S"));
            Assert.Equal("true", Value(Call("SvSlPmVl", "pms", new[] { PP, "CORR_FILTER", "8" }, "prVl", "Другой"), "S"));
            Assert.Equal("Мой выбор", Value(Call("GPrDpVl", "ps", user7), "D"));
            // Resetting user 7 returns the default, while user 8 keeps Другой.
            Assert.Equal("ООО \"Ромашка\"", Value(Call("RsPrVl", "ps", user7), "D"));
            Assert.Equal("Другой", Value(Call("GPrDpVl", "ps", new[] { PP, "CORR_FILTER", "8" }), "D"));
            // RsPrVsAl, though given user 7, also brings user 8 back to the default, so it clears
            // the property for every user.
            Assert.Equal("true", Value(Call("RsPrVsAl", "ps", user7), "S"));
            Assert.Equal("ООО \"Ромашка\"", Value(Call("GPrDpVl", "ps", new[] { PP, "CORR_FILTER", "8" }), "D"));
            // For an unknown document code it reports false.
            Assert.Equal("false", Value(Call("RsPrVsAl", "ps", new[] { "DOCUMENTS_7700022", "AUTOMAT", "7" }), "S"));
        }

        [Fact]
        public void ReferDataIsReadAndSaved()
        {
            // The last element of ps is user 5. In the reply, data[0] describes the columns,
            // data[1] holds the rows, data[2] the saved selection and data[3] the display text.
            string[] ps = { PP, "CORR_FILTER", "REFER", "DICTIONARY_CORR", "5" };
            string[][][] data = Data<string[][][]>(Call("GRfDt", "ps", ps));
            Assert.Equal(new[] { "check", "key", "text", "text" }, data[0].Select(c => c[2]));
            Assert.Equal(new[] { "true", "1", "001", "ООО \"Ромашка\"" }, data[1][0]);
            // Before saving, user 5 sees key 1 selected, matching the ticked first row.
            Assert.Equal(new[] { "1" }, data[2][1]);
            Assert.Equal("\"Не выбрано\"", data[3][0][0]);
            // The reread shows that the saved selection comes from stVls (2 and 3), not from chLs.
            Assert.Equal("true", Value(Call("SvRfs", "ps", ps, "dN", data[2][0][0], "stVls", new[] { "2", "3" }, "chLs", new[] { "1" }, "dpVl", "Выбрано: 2"), "S"));
            Assert.Equal(new[] { "2", "3" }, Data<string[][][]>(Call("GRfDt", "ps", ps))[2][1]);
            Assert.Equal("Выбрано: 2", Value(Call("GPrDpVl", "ps", new[] { PP, "CORR_FILTER", "5" }), "D"));
            // User 0 still has key 1, so the save changed only user 5.
            ps[4] = "0";
            Assert.Equal(new[] { "1" }, Data<string[][][]>(Call("GRfDt", "ps", ps))[2][1]);
        }

        /// <summary>
        /// Операция с функцией и условиями правится и удаляется; автомат, который это разрешает, пересоздается,
        /// автомат бюджетных обязательств - нет
        /// </summary>
        [Fact]
        public void OperationWithFunctionAndConditionIsEdited()
        {
            // header[0] is the automat link, header[2] the automat id and header[3] the document
            // code; later calls use them in those roles.
            string[] header = Data<string[][][]>(Call("GOpDt", "dC", PP, "pC", "AUTOMAT"))[0][0];
            Assert.Equal(new[] { "1", "AUTOMAT", "1", PP, "DICTIONARY_OPERATIONS", "true", "Автомат операций платёжного поручения" }, header);
            // Adds operation 9 of type 102, whose tree text becomes 9 - 102 Перечисление налога.
            string op = Id(Call("InOp", "aId", header[2], "dcId", header[3], "oP", new[] { "9", "102" }));
            // The fourth value picks a 1-based item of the list: 2 would be вторая, and the later
            // UpCn sets 3, which gives пятая.
            string cond = Id(Call("InCn", "cVls", new[] { "Список значений", "=", "первая,вторая,пятая", "2", "QUEUE" }, "pLn", op));
            // A dictionary condition with key 2 chosen, which GCnChs later returns.
            string corr = Id(Call("InCn", "cVls", new[] { "Справочник", "=", "DICTIONARY_CORR", "ИП Иванов", "CORR" }, "chs", new[] { "2" }, "pLn", op));
            // The function groups both conditions under op as triples of AUTO_EXPR, condition id
            // and field; UpFn then turns OR into AND, shown as И.
            string func = Id(Call("InFn", "fT", "OR", "pLn", op, "chO", new[] { "AUTO_EXPR", cond, "QUEUE", "AUTO_EXPR", corr, "CORR" }));
            Assert.Equal("true", Value(Call("UpFn", "pLn", op, "oId", func, "fT", "AND"), "S"));
            // Through pLn, UpCn also moves cond under the function.
            Assert.Equal("true", Value(Call("UpCn", "oId", cond, "cVls", new[] { "Список значений", "=", "первая,вторая,пятая", "3", "QUEUE" }, "pLn", func), "S"));
            Assert.Equal(new[] { "2" }, Data<string[]>(Call("GCnChs", "dC", PP, "aN", header[0], "ln", corr)));
            Assert.Equal(new[] { "9 - 102 Перечисление налога", "И", "Очередность = пятая", "Корреспондент = ИП Иванов" }, Branch(Tree(), op));
            Assert.Equal(new[] { func, "Справочник", "DICTIONARY_CORR" }, Tree().Single(r => r[0] == corr).Skip(3).Take(3));
            // Deleting the function removes its conditions from the tree and also clears the
            // choices of corr.
            Assert.Equal("true", Value(Call("DlOpIt", "ln", func), "S"));
            Assert.Equal(new[] { "9 - 102 Перечисление налога" }, Branch(Tree(), op));
            Assert.Empty(Data<string[]>(Call("GCnChs", "dC", PP, "aN", header[0], "ln", corr)));
            // The operation itself is deleted by its id together with its number 9.
            Assert.Equal("true", Value(Call("DlOp", "aN", header[0], "dC", PP, "oD", new[] { op, "9" }), "S"));
            Assert.DoesNotContain(Tree(), r => r[0] == op);

            // Automat 1 may be regenerated; automat 19001 refuses with the U text.
            Assert.Equal("true", Value(Call("GnAu", "aN", header[0], "dC", "AUTOMAT"), "S"));
            Assert.Equal("Пересоздание автомата не разрешено.", Value(Call("GnAu", "aN", "19001", "dC", "AUTOMAT"), "U"));
        }

        [Fact]
        public void ExportedOperationIsImported()
        {
            // An empty line list exports nothing and returns the $NO_EXPORT$ marker.
            Assert.Equal("$NO_EXPORT$", Data<string>(Call("ExAu", "aN", "1", "dC", "AUTOMAT", "lns", new string[0], "alEx", false)));
            string text = Data<string>(Call("ExAu", "aN", "1", "dC", "AUTOMAT", "lns", new[] { "1" }, "alEx", false));
            // The count is taken before the import, and the copy gets the next number: with 3
            // operations it becomes 4 - 101 Оплата поставщику.
            int count = Tree().Count(r => r[2] == "OPERATION");
            Assert.Equal("true", Value(Call("ImAu", "aN", "1", "dC", "AUTOMAT", "imDt", text, "rp", false), "S"));
            string[][] tree = Tree();
            string[] copy = tree.Last(r => r[2] == "OPERATION");
            Assert.Equal((count + 1) + " - 101 Оплата поставщику", copy[1]);
            // The children of the copy match those of operation 1 text for text; only the heading
            // row differs.
            Assert.Equal(Branch(tree, "1").Skip(1), Branch(tree, copy[0]).Skip(1));
            // The chosen key 1 of the copied Корреспондент condition is carried over.
            string corr = tree.SkipWhile(r => r[0] != copy[0]).First(r => r[1].StartsWith("Корреспондент"))[0];
            Assert.Equal(new[] { "1" }, Data<string[]>(Call("GCnChs", "dC", PP, "aN", "1", "ln", corr)));
        }
    }
}
