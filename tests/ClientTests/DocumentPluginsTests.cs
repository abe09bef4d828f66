/*
 * Scenarios run the plugins attached to the document form's toolbar on documents 12-1 and 12-2 and
 * check the fields, rows and tree they change, without saving. As in DocumentFormTests, each fact
 * passes a private static scenario by name to ClientProcess.Run together with the shared server
 * fixture. The scenarios trigger plugins through toolbar tools named with their group. Call runs a
 * plugin script directly through the form's private ArgResolver to feed it wrong arguments. Error
 * dialogs are collected with WatchDialogs, and their order is asserted alongside the field and row
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Плагины формы документа (кнопки ее панели): реквизиты печатной формы и заполнение из БО, прочие счета и
    /// блокировка получателя, строки (подгрузка сумм, перенос, свертка и развертка по счетам), дерево оснований; вызовы
    /// с неверными аргументами. Документы 12010 (№ 12-1) и 12020 (№ 12-2), без сохранения
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class DocumentPluginsTests
    {
        /// <summary>
        /// This fixture is shared across the xUnit collection, so these tests do not run in
        /// parallel with the other classes of the collection.
        /// </summary>
        private readonly ServedServiceFixture m_server;

        public DocumentPluginsTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// Each fact only names its scenario method through nameof.
        /// </summary>
        [Fact]
        public void PrintAttributesAndFillingFromObligationComeFromServer()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ServerFields));
        }

        [Fact]
        public void OtherAccountsUnlockFieldsAndRecipientIsLockedByValue()
        {
            ClientProcess.Run(m_server, GetType(), nameof(OtherAccounts));
        }

        [Fact]
        public void RowsAreFoldedUnfoldedLoadedAndMoved()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Rows));
        }

        [Fact]
        public void BasesTreeIsEditedFromToolbar()
        {
            ClientProcess.Run(m_server, GetType(), nameof(BasesTree));
        }

        /// <summary>
        /// Подписи получателя 12-1 (SetAddAttr: StAdAt корреспондента 1); заполнение из БО-1, выбранного в справочнике
        /// (bStringfDS: BDSV, FILL_FROM_BO); без аргументов или без БО - сообщения, документ не меняется
        /// </summary>
        private static void ServerFields(FormMain main)
        {
            FormDocument form = Open(main, "12-1");
            var dialogs = new List<string>();
            // The predicate matches the selection window, which carries a "Выбрать" button.
            Timer timer = WatchDialogs(main, dialogs, f => Descendants(f).OfType<Button>().Any(b => b.Text == "Выбрать"));
            // This call has one argument; it leaves "boss" empty and accounts for the first
            // expected dialog.
            Call(form, "SmartBudget.SetAddAttr('1.corr_link')");
            Assert.Equal("", Field(form, "boss").Text);
            // The second argument to Tool names the toolbar group that holds the tool.
            Tool(form, "Подписи получателя", "Заполнение реквизитов").PerformClick();
            Assert.Equal(new[] { "Петров Пётр Петрович", "Смирнова Анна Ивановна" }, new[] { Field(form, "boss").Text, Field(form, "buh_fio").Text });

            // No obligation is chosen yet, so this fill gives the "not filled" message (the second
            // dialog) and changes nothing.
            Tool(form, "Заполнить из БО", "Заполнение реквизитов").PerformClick();
            // A call with two arguments gives the third dialog, and the sum stays at 1700.
            Call(form, "SmartBudget.bStringfDS('FILL_FROM_BO','LINK_BO')");
            Assert.Equal("1700", Field(form, "summa").Text);
            Action chosen = WhenShown(f => Descendants(f).OfType<Button>().Any(b => b.Text == "Выбрать"), f =>
            {
                DataGridView grid = Descendants(f).OfType<DataGridView>().Single();
                // The row is picked by its "number" cell; Single requires exactly one such row.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => "БО-1".Equals(r.Cells["number"].Value)).Cells["number"];
                Descendants(f).OfType<Button>().Single(b => b.Text == "Выбрать").PerformClick();
            });
            Descendants(form).OfType<Button>().Single(b => b.Text == "..." && b.Top == Field(form, "bo_number").Top).PerformClick();
            chosen();
            // Once an obligation is chosen, the fill replaces the sum and note, while the document
            // number stays 12-1.
            Tool(form, "Заполнить из БО", "Заполнение реквизитов").PerformClick();
            timer.Stop();
            Assert.Equal(new[] { "12-1", "50000", "Договор поставки 12", "БО-1" },
                new[] { "number", "summa", "note", "bo_number" }.Select(f => Field(form, f).Text));
            // The order matches the three failing steps above: the one-argument call, the fill
            // without an obligation, and the two-argument call.
            Assert.Equal(new[]
            {
                "Ошибка: Некорректные параметры вызова модуля. OK",
                "Внимание: Не заполнено поле 1.link_bo. OK",
                "Ошибка: Некорректные аргументы вызова модуля. OK"
            }, dialogs);
        }

        /// <summary>
        /// Прочие счета 12-2 (InitAccOthers): флажки, поля счета получателя доступны, в списке - пустой пункт; получатель
        /// недоступен, пока отмечены прочие счета (DisableControlsByValues); вызов с тремя аргументами не меняет ничего
        /// </summary>
        private static void OtherAccounts(FormMain main)
        {
            FormDocument form = Open(main, "12-2");
            var combo = (ComboBox)Field(form, "account_page_cash");
            // The button is found once, before the plugins run, and is reused for the Enabled
            // checks.
            Button corrButton = Descendants(form).OfType<Button>().Single(b => b.Text == "..." && b.Top == Field(form, "corr").Top);
            Assert.True(((TextBox)Field(form, "ccorr")).ReadOnly);
            Assert.Equal(new object[] { "Лицевой счет учреждения", "Лицевой счет кассы учреждения" }, combo.Items.Cast<object>());
            // Before other accounts are on, locking leaves the recipient enabled.
            Tool(form, "Блокировка получателя", "Заполнение реквизитов").PerformClick();
            Assert.True(Field(form, "corr").Enabled);

            Tool(form, "Прочие счета", "Заполнение реквизитов").PerformClick();
            Assert.True(((CheckBox)Field(form, "purpose")).Checked && ((CheckBox)Field(form, "dict")).Checked);
            Assert.False(((TextBox)Field(form, "ccorr")).ReadOnly || ((TextBox)Field(form, "corr_n")).ReadOnly);
            // With other accounts on, the combo box gains an empty first item ahead of the two
            // account items.
            Assert.Equal(new object[] { "", "Лицевой счет учреждения", "Лицевой счет кассы учреждения" }, combo.Items.Cast<object>());

            // With "purpose" checked, locking disables both the recipient field and its button.
            Tool(form, "Блокировка получателя", "Заполнение реквизитов").PerformClick();
            Assert.False(Field(form, "corr").Enabled || corrButton.Enabled);
            ((CheckBox)Field(form, "purpose")).Checked = false;
            // With "purpose" unchecked, the same tool enables them again, so the lock follows the
            // check box value.
            Tool(form, "Блокировка получателя", "Заполнение реквизитов").PerformClick();
            Assert.True(Field(form, "corr").Enabled && corrButton.Enabled);
            // The three-argument call changes nothing, so the recipient stays enabled.
            Call(form, "SmartBudget.DisableControlsByValues('1.purpose','0','')");
            Assert.True(Field(form, "corr").Enabled);
        }

        /// <summary>
        /// Строки 12-1: свернуты по счетам (InitRaspExtendEdit: лучше заполненная строка счета), сумма свернутой строки
        /// - в строки ее счета (RaspExtendEdit); остатки ЛБО на дату документа (LoadSum: Doc_BRLBO_Load) - в суммы
        /// (MoveCandidates); вызовы без аргумента не меняют строк
        /// </summary>
        private static void Rows(FormMain main)
        {
            FormDocument form = Open(main, "12-1");
            UltraGrid rows = Descendants(form).OfType<UltraGrid>().Single();
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => false);
            // The grid gets focus before the row tools run.
            rows.Focus();
            // The three rows fold into one row per account: "Оплата" and "Связь".
            Tool(form, "Свернуть по счетам", "Расшифровка").PerformClick();
            Assert.Equal(new[] { "Оплата", "Связь" }, Column(rows, "note"));
            rows.ActiveRow = rows.Rows[0];
            // The sum is set on the folded row of the first account.
            rows.Rows[0].Cells["summa"].Value = 1800;
            Tool(form, "Развернуть по счетам", "Расшифровка").PerformClick();
            Assert.Equal(new[] { "Аванс", "Оплата", "Связь" }, Column(rows, "note"));
            // On unfolding, both rows of the first account take that folded sum of 1800, while the
            // other account's row keeps its 200.
            Assert.Equal(new[] { "1800", "1800", "200" }, Column(rows, "summa"));

            // This call leaves the three rows in place.
            Call(form, "SmartBudget.LoadSum('2')");
            Assert.Equal(3, rows.Rows.Count);
            // Loading replaces the three rows with two rows, one for each KBK, with the rests
            // filled in.
            Tool(form, "Подгрузить ЛБО", "Расшифровка").PerformClick();
            Assert.Equal(new[] { "01.02.0001", "01.03.0002" }, Column(rows, "kbk"));
            Assert.Equal(new[] { "90000", "5000" }, Column(rows, "rest"));
            Assert.Equal(new[] { "Оплата труда", "Услуги связи" }, Column(rows, "note"));

            Call(form, "SmartBudget.MoveCandidates('2.rest')");
            // Each rest is moved into the sum of its row, and the rest cell is cleared.
            Tool(form, "Остатки в суммы", "Расшифровка").PerformClick();
            timer.Stop();
            Assert.Equal(new[] { "90000", "5000" }, Column(rows, "summa"));
            Assert.Equal(new[] { "", "" }, Column(rows, "rest"));
            // Exactly one error dialog is expected in the whole scenario; the toolbar tools raise
            // none.
            Assert.Equal(new[] { "Ошибка: Некорректные аргументы вызова модуля. OK" }, dialogs);
        }

        /// <summary>
        /// Дерево оснований 12-1 (EditControl): узел вырезан и вставлен под другой, скопирован, удален, добавлен и
        /// изменяется; значение поля документа - текст дерева; не в дереве кнопка ничего не делает
        /// </summary>
        private static void BasesTree(FormMain main)
        {
            FormDocument form = Open(main, "12-1");
            var tree = (UltraTree)Field(form, "basis");
            // The tree tools act on the focused tree; the "Удалить" step near the end shows that
            // they do nothing once focus is elsewhere.
            tree.Focus();
            // All Node lookups come before the copy is pasted, because the paste duplicates node
            // texts and Single would then throw.
            tree.ActiveNode = Node(tree, "Счет 45");
            Tool(form, "Вырезать", "Дерево оснований").PerformClick();
            tree.ActiveNode = Node(tree, "Письмо 3");
            // The cut node is pasted under the active node.
            Tool(form, "Вставить", "Дерево оснований").PerformClick();
            // The active node is copied together with its pasted child.
            Tool(form, "Копировать", "Дерево оснований").PerformClick();
            tree.ActiveNode = Node(tree, "Акт 7");
            Tool(form, "Удалить", "Дерево оснований").PerformClick();
            tree.ActiveNode = Node(tree, "Договор 12");
            // The copy is pasted under the active node, which gives the second subtree in the
            // expected text.
            Tool(form, "Вставить", "Дерево оснований").PerformClick();
            // Adding makes a new empty node active and turns label editing on.
            Tool(form, "Добавить", "Дерево оснований").PerformClick();
            Assert.Equal("", tree.ActiveNode.Text);
            Assert.True(tree.LabelEdit);
            // The label edit is ended with cancel, and the text is then set directly.
            tree.ActiveNode.EndEdit(true);
            tree.ActiveNode.Text = "Приложение 1";
            Field(form, "note").Focus();
            // Focus is now in a field, not the tree, so this delete leaves the tree unchanged.
            Tool(form, "Удалить", "Дерево оснований").PerformClick();
            // The expected layout indents each node by two spaces per level and joins the lines
            // with "\n".
            string text = "Договор 12\n  Письмо 3\n    Счет 45\n  Приложение 1\nПисьмо 3\n  Счет 45";
            Assert.Equal(text, string.Join("\n", Nodes(((TreeView)tree).Nodes).Select(n => new string(' ', 2 * n.Level) + n.Text)));
            // The document's "basis" field holds the same text as the tree.
            Assert.Equal(text, Doc(form).GetText(new DataCoordinates("pp", "basis")));
        }

        /// <summary>Плагин со строкой вызова script, с аргументами формы (ее ArgResolver), как кнопка ее панели</summary>
        private static void Call(FormDocument form, string script)
        {
            // GetMethod returns null if the private method is absent, and CreateDelegate then
            // throws; the method's signature must match ArgumentResolverHandler.
            MethodInfo resolver = typeof(FormDocument).GetMethod("ArgResolver", BindingFlags.NonPublic | BindingFlags.Instance);
            // The delegate is bound to this form, so the script's arguments resolve against this
            // form's fields.
            Utils.ExecutePlugin(script, "", (ArgumentResolverHandler)Delegate.CreateDelegate(typeof(ArgumentResolverHandler), form, resolver));
        }

        private static string[] Column(UltraGrid grid, string key)
        {
            // Cells are read as Text, so sums compare as strings and an empty rest reads as "".
            return grid.Rows.Select(r => r.Cells[key].Text).ToArray();
        }

        private static UltraTreeNode Node(UltraTree tree, string text)
        {
            // The search covers nodes at every level, and Single requires exactly one node with
            // that text.
            return (UltraTreeNode)Nodes(((TreeView)tree).Nodes).Single(n => n.Text == text);
        }
    }
}
