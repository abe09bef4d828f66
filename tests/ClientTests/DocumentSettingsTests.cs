/*
 * Drives the client's document settings window through scripted UI steps. Each public xUnit fact
 * passes the name of a private static scenario, together with the shared server, to
 * ClientProcess.Run, and the scenario receives a FormMain. Scenarios open a document list and
 * press its tools. They then chain Func<bool> steps built by Ready: each step finds the newest
 * visible form of a type, checks a readiness predicate and posts its action with BeginInvoke, so
 * an action that opens a modal window does not block the step. Results go into local lists and are
 * asserted after Modal returns, and message boxes are disposed only then. Several checks read the
 * operation automat back from the server through OperTree instead of trusting the tree shown on
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Settings;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Настройки документа (ShowDocumentSettings) со списка бюджетных обязательств, у которых свои засеянные
    /// настройки: выбор из справочного списка и автомат операций; итоги колонки списка (CountTotal)
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class DocumentSettingsTests
    {
        /// <summary>
        /// Document key used by the properties built directly in SingleRefer and Automat, so
        /// OperTree and FirstOperation read the automat tree of this document.
        /// </summary>
        private const string DOC = "DOCUMENTS_7700022";
        /// <summary>
        /// Server shared by the collection. Its ConnectionString and Call are used to seed values
        /// before a client scenario starts.
        /// </summary>
        private readonly ServedServiceFixture m_server;

        public DocumentSettingsTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void ReferSelectionIsSavedAndShown()
        {
            // The scenario is found by name, so nameof keeps the fact and the private static
            // method together when one of them is renamed.
            ClientProcess.Run(m_server, GetType(), nameof(ReferSelection));
        }

        [Fact]
        public void ReferSearchMarksAndFindsRowsOfTheSortedGrid()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ReferSearch));
        }

        [Fact]
        public void SingleReferKeepsOneRowChecked()
        {
            ClientProcess.Run(m_server, GetType(), nameof(SingleRefer));
        }

        [Fact]
        public void OperationWithFunctionAndConditionIsSaved()
        {
            ClientProcess.Run(m_server, GetType(), nameof(OperationSaved));
        }

        [Fact]
        public void EditedConditionsAreSavedAndDeleted()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ConditionEdits));
        }

        [Fact]
        public void NotWrapsTheContentOfTheThirdOperation()
        {
            ClientProcess.Run(m_server, GetType(), nameof(NotOnThirdOperation));
        }

        [Fact]
        public void DownAndUpMoveTheActiveOperation()
        {
            ClientProcess.Run(m_server, GetType(), nameof(DownAndUp));
        }

        [Fact]
        public void RefreshAndExportWaitForTheRunningWork()
        {
            ClientProcess.Run(m_server, GetType(), nameof(BusyWorkers));
        }

        [Fact]
        public void ExportedAutomatIsImportedAsTheSameTree()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ExportImport));
        }

        /// <summary>Свои значения автомата операций платёжных поручений у пользователей budget и nosign - сбрасываются в окне настроек</summary>
        [Fact]
        public void UserAutomatIsResetToTheCommonOne()
        {
            // Two users are seeded. AutomatReset later picks them by combo index 1 and 2, in this
            // order.
            foreach (string user in new[] { "1", "15001" })
            {
                // Stores a per-user value of the payment orders automat under document, property
                // key and user. The text "Автомат " plus the user is what AutomatReset waits to
                // see in the settings grid before it presses a reset button.
                XmlElement saved = m_server.Call("SvSlPmVl", "cS", m_server.ConnectionString, "pms", new[] { "DOCUMENTS_0401060", "AUTOMAT", user }, "prVl", "Автомат " + user);
                // The response's S child must read "true". Without the seeded value, the readiness
                // checks in AutomatReset could never be met.
                Assert.Equal("true", saved["S", saved.NamespaceURI].InnerText);
            }
            ClientProcess.Run(m_server, GetType(), nameof(AutomatReset));
        }

        [Fact]
        public void ColumnTotalsOfTheList()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ColumnTotals));
        }

        /// <summary>
        /// "Настройки": значения свойств; "Изменить" на справочном списке, отметка кода и "Сохранить"; окно настроек
        /// показывает новое значение и после повторного открытия
        /// </summary>
        private static void ReferSelection(FormMain main)
        {
            // The settings grid here has two rows: row 0 is the reference selection, and row 1 is
            // the operation automat, which the other scenarios make current before "Изменить".
            FormDocList list = OpenFromNavigator(main, "Бюджетные обязательства");
            var values = new List<string>();
            // The chain runs through the settings grid, then the reference list it opens, then the
            // settings grid again. The last step waits until the first value differs from the
            // recorded one, which shows that the save has reached the grid.
            Modal(() => Tool(list, "Настройки").PerformClick(),
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f =>
                {
                    values.Add(Values(f)[0]);
                    Button(f, "Изменить").PerformClick();
                }),
                () => Ready<FormDocumentSettingsRefer>(f => Descendants(f).OfType<UltraGrid>().Single().Rows.Count == 3, f =>
                {
                    UltraGrid grid = Descendants(f).OfType<UltraGrid>().Single();
                    // Single fails the test if the code is missing or duplicated. Setting the
                    // CHECK value marks the row without a mouse click.
                    grid.Rows.Single(r => r.Cells["CODE"].Text == "01.04.0003").Cells["CHECK"].Value = true;
                    Button(f, "Сохранить").PerformClick();
                }),
                () => Ready<FormDocumentSettings>(f => Values(f)[0] != values[0], f =>
                {
                    values.Add(Values(f)[0]);
                    f.Close();
                }));
            // Reopening the window shows that the choice was stored, not just held by the closed
            // form.
            Modal(() => Tool(list, "Настройки").PerformClick(),
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f =>
                {
                    values.Add(Values(f)[0]);
                    f.Close();
                }));
            // First nothing is chosen, then the chosen code appears after saving, and the same
            // code appears after reopening.
            Assert.Equal(new[] { "Не выбрано", "01.04.0003", "01.04.0003" }, values);
        }

        /// <summary>
        /// Поиск в справочном списке (коды 01.02.0001, 01.03.0002, 01.04.0003) с последней строки: "Отметить" назад
        /// отмечает обе строки до нее, вперед - нечего ("Данные не найдены."); после сортировки по убыванию кода
        /// "Найти" делает текущей найденную строку
        /// </summary>
        private static void ReferSearch(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Бюджетные обязательства");
            var messages = new List<string>();
            // Message boxes are kept and disposed only after Modal returns, as in the other
            // scenarios.
            var closed = new List<Form>();
            string marked = null;
            string found = null;
            Modal(() => Tool(list, "Настройки").PerformClick(),
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f => Button(f, "Изменить").PerformClick()),
                () => Ready<FormDocumentSettingsRefer>(f => Refer(f).Rows.Count == 3, f =>
                {
                    // The search starts from the last of the three rows. A backward search
                    // therefore has two rows before it, and a forward search has none.
                    Refer(f).ActiveRow = Refer(f).Rows[2];
                    Button(f, "Поиск").PerformClick();
                }),
                () => Ready<FormDocumentSettingsReferUtils>(f => f.Text == "Поиск", f => Search(f, "Код", "01", true, "Отметить")),
                () => Ready<FormDocumentSettingsRefer>(f => true, f =>
                {
                    // Marking backward from row 2 checks both earlier rows, so Checked returns
                    // "01.02.0001,01.03.0002".
                    marked = Checked(f);
                    // The second search runs forward from the same active row and finds nothing,
                    // which raises the message box handled by the next step.
                    Button(f, "Поиск").PerformClick();
                }),
                () => Ready<FormDocumentSettingsReferUtils>(f => f.Text == "Поиск", f => Search(f, "Код", "01", false, "Отметить")),
                () => Ready<Form>(IsMessage, f => { messages.Add(DialogText(f)); f.Close(); closed.Add(f); }),
                () => Ready<FormDocumentSettingsRefer>(f => true, f => Button(f, "Сортировка").PerformClick()),
                SortDownByCode(),
                () => Ready<FormDocumentSettingsRefer>(f => Refer(f).Rows[0].Cells["CODE"].Text == "01.04.0003", f => Button(f, "Поиск").PerformClick()),
                () => Ready<FormDocumentSettingsReferUtils>(f => f.Text == "Поиск", f => Search(f, "Наименование", "Оплата", false, "Найти")),
                () => Ready<FormDocumentSettingsRefer>(f => true, f =>
                {
                    // After the descending sort, a forward search by name for "Оплата" makes the
                    // matching row active. Its code is read from ActiveRow, not from a fixed
                    // position.
                    found = Refer(f).ActiveRow.Cells["CODE"].Text;
                    f.Close();
                }),
                () => Ready<FormDocumentSettings>(f => true, f => f.Close()));
            closed.ForEach(f => f.Dispose());
            Assert.Equal("01.02.0001,01.03.0002", marked);
            // Single also shows that exactly one message box was collected during the chain.
            Assert.Contains("Данные не найдены.", messages.Single());
            Assert.Equal("01.02.0001", found);
        }

        /// <summary>
        /// Выбор одного кода (SINGLE_REFER), пока ничего не выбрано: отметка третьей строки снимает отметку первой, и
        /// после сортировки по убыванию кода отметка последней строки снимает отметку первой
        /// </summary>
        private static void SingleRefer(FormMain main)
        {
            // The property is built directly, and ShowEditForm opens its reference list without
            // the settings window. "Не выбрано" is the text ReferSelection sees before any choice,
            // and the other array entries are passed as they stand.
            var property = new DocPropertyRefer(DOC, new DocumentSettingsUsers(), new[] { "Коды бюджетной классификации", "KBK_FILTER", "SINGLE_REFER", "1", "1", "Не выбрано", "DICTIONARY_KBK" });
            var closed = new List<Form>();
            var marked = new List<string>();
            // Row 0 is clicked, then row 2. Each following step waits for the previous click to
            // show: first any checked row, then row 2 itself.
            Modal(() => property.ShowEditForm(),
                () => Ready<FormDocumentSettingsRefer>(f => Refer(f).Rows.Count == 3, f => Click(Refer(f), Refer(f).Rows[0], "CHECK")),
                () => Ready<FormDocumentSettingsRefer>(f => Checked(f) != "", f => Click(Refer(f), Refer(f).Rows[2], "CHECK")),
                () => Ready<FormDocumentSettingsRefer>(f => Refer(f).Rows[2].Cells["CHECK"].Text == "True", f =>
                {
                    // Only row 2 may be checked now, so Checked returns "01.04.0003". A mark left
                    // on row 0 would put "01.02.0001," in front.
                    marked.Add(Checked(f));
                    Button(f, "Сортировка").PerformClick();
                }),
                SortDownByCode(),
                () => Ready<FormDocumentSettingsRefer>(f => Refer(f).Rows[0].Cells["CODE"].Text == "01.04.0003", f => Click(Refer(f), Refer(f).Rows[2], "CHECK")),
                () => Ready<FormDocumentSettingsRefer>(f => Refer(f).Rows[2].Cells["CHECK"].Text == "True", f =>
                {
                    // After the descending sort, row 0 is the checked "01.04.0003" and row 2 is
                    // "01.02.0001". Clicking row 2 must leave only "01.02.0001" checked.
                    marked.Add(Checked(f));
                    f.Close();
                }),
                () => Ready<Form>(IsMessage, f => { closed.Add(f); Button(f, "No").PerformClick(); }));
            closed.ForEach(f => f.Dispose());
            // One record is taken before the sort and one after; each holds exactly one code.
            Assert.Equal(new[] { "01.04.0003", "01.02.0001" }, marked);
        }

        /// <summary>
        /// Автомат операций: удалить нечего (ничего не выбрано), новая операция из справочника операций, условие без
        /// поля не проходит контроль, условие "Очередность = вторая", функция "НЕ" вокруг него, сохранение; дерево
        /// автомата на сервере
        /// </summary>
        private static void OperationSaved(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Бюджетные обязательства");
            var messages = new List<string>();
            var closed = new List<Form>();
            // Starts as true so the assert fails if the step that reads the tool state never runs.
            bool deleteEnabled = true;
            string condition = null;
            Modal(() => Tool(list, "Настройки").PerformClick(),
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f =>
                {
                    // Making row 1 current before "Изменить" opens FormDocumentSettingsOper
                    // instead of the reference list.
                    Grid(f).CurrentCell = Grid(f).Rows[1].Cells[0];
                    Button(f, "Изменить").PerformClick();
                }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count > 0, f =>
                {
                    // Nothing is selected in the freshly loaded tree, so the delete tool is
                    // expected to be disabled.
                    deleteEnabled = Tool(f, "Удалить объект").Enabled;
                    Tool(f, "Добавить объект").PerformClick();
                }),
                ChooseOperation("102"),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count == 2, f => Tool(f, "Добавить элемент условия").PerformClick()),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes[1].HasNodes, f => Tool(f, "Контроль автомата").PerformClick()),
                () => Ready<Form>(IsMessage, f => { messages.Add(DialogText(f)); f.Close(); closed.Add(f); }),
                () => Ready<FormDocumentSettingsOper>(f => true, f =>
                {
                    ComboBox field = Combo(f, "fieldBox");
                    // Choosing by item text keeps the step independent of the field order. IndexOf
                    // gives -1, meaning no selection, if the field is absent.
                    field.SelectedIndex = field.Items.IndexOf("Очередность");
                    // Value index 1 produces the text "вторая" in the condition node, as the
                    // condition assert shows.
                    Combo(f, "valueBox").SelectedIndex = 1;
                    // The node text is read before wrapping. Once "НЕ" is added, the condition
                    // moves under the new function node, which the tree check below follows.
                    condition = Tree(f).Nodes[1].Nodes[0].Text;
                    // Making the operation node active again makes the next added element a
                    // function around the existing condition. The readiness check confirms this by
                    // expecting "НЕ" as the operation's first child.
                    Tree(f).ActiveNode = Tree(f).Nodes[1];
                    Tool(f, "Добавить элемент условия").PerformClick();
                }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes[1].Nodes[0].Text == "НЕ", f => Tool(f, "Сохранить").PerformClick()),
                () => Ready<Form>(IsMessage, f => { messages.Add(DialogText(f)); f.Close(); closed.Add(f); }),
                () => Ready<FormDocumentSettingsOper>(f => true, f => f.Close()),
                () => Ready<FormDocumentSettings>(f => Values(f)[1].Contains("102 Перечисление налога"), f => f.Close()));
            // окна сообщений Mono не освобождаются: их финализатор раскладывает окно-владельца не в своем потоке
            closed.ForEach(f => f.Dispose());
            // The first message comes from "Контроль автомата" on the condition without a field.
            // The second comes from saving, and only its administrator hint is checked.
            Assert.False(deleteEnabled);
            Assert.Contains("Операция содержит неопределенное условие.", messages[0]);
            Assert.Contains("обратитесь к системному администратору", messages[1]);
            Assert.Equal("Очередность = вторая", condition);
            // Each row is {id, text, kind, parent id}. The operation is found by its text, the
            // function by having the operation as parent, and the condition by having the function
            // as parent.
            string[][] tree = OperTree();
            string[] operation = tree.Single(r => r[1] == "2 - 102 Перечисление налога");
            string[] function = tree.Single(r => r[3] == operation[0]);
            // Skip(1).Take(2) compares the text and kind. For the condition, Take(3) also checks
            // that its parent is the function's id.
            Assert.Equal(new[] { "НЕ", "AUTO_OPERATOR_NOT" }, function.Skip(1).Take(2));
            Assert.Equal(new[] { "Очередность = вторая", "AUTO_EXPR", function[0] }, tree.Single(r => r[3] == function[0]).Skip(1).Take(3));
        }

        /// <summary>
        /// Условия первой операции автомата бюджетных обязательств, каждое изменение сохраняется: новое условие
        /// "Очередность = вторая", вырезанное и вставленное обратно; "= Пусто" у списка значений; поле "Сумма" с
        /// "= Пусто"; измененное и удаленное условие удаляется и на сервере
        /// </summary>
        private static void ConditionEdits(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Бюджетные обязательства");
            var messages = new List<string>();
            var closed = new List<Form>();
            var saved = new List<string>();
            // Builds three steps for one saved edit. They make the first condition of the first
            // operation active, apply the edit, save, dismiss the message, and then record that
            // operation's element texts from the server as one comma-joined string.
            Func<bool>[] Save(Action<FormDocumentSettingsOper> edit)
            {
                return new Func<bool>[]
                {
                    () => Ready<FormDocumentSettingsOper>(f => true, f =>
                    {
                        // This node exists only after the opening steps have added and pasted a
                        // condition. Every Save group works on that same node.
                        Tree(f).ActiveNode = Tree(f).Nodes[0].Nodes[0];
                        edit(f);
                        Tool(f, "Сохранить").PerformClick();
                    }),
                    () => Ready<Form>(IsMessage, f => { messages.Add(DialogText(f)); f.Close(); closed.Add(f); }),
                    () => Ready<FormDocumentSettingsOper>(f => true, f => saved.Add(string.Join(",", FirstOperation())))
                };
            }
            // The step array joins the opening steps, four Save groups and the closing steps. Each
            // Save group adds one entry to saved, in that order.
            Modal(() => Tool(list, "Настройки").PerformClick(), new Func<bool>[]
            {
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f =>
                {
                    Grid(f).CurrentCell = Grid(f).Rows[1].Cells[0];
                    Button(f, "Изменить").PerformClick();
                }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count > 0, f =>
                {
                    Tree(f).ActiveNode = Tree(f).Nodes[0];
                    Tool(f, "Добавить элемент условия").PerformClick();
                }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes[0].HasNodes, f =>
                {
                    ComboBox field = Combo(f, "fieldBox");
                    field.SelectedIndex = field.Items.IndexOf("Очередность");
                    Combo(f, "valueBox").SelectedIndex = 1;
                    // The condition is cut and pasted back into the operation node. The first save
                    // then records "Очередность = вторая", which shows the field and value
                    // survived the round trip.
                    Tool(f, "Вырезать условие").PerformClick();
                    Tree(f).ActiveNode = Tree(f).Nodes[0];
                    Tool(f, "Вставить условие").PerformClick();
                })
            }.Concat(Save(f => { }))
            .Concat(Save(f => Function(f, "= Пусто")))
            .Concat(Save(f =>
            {
                // The field changes to "Сумма" and keeps the "= Пусто" function, so the third
                // record is "Сумма = Пусто".
                ComboBox field = Combo(f, "fieldBox");
                field.SelectedIndex = field.Items.IndexOf("Сумма");
                Function(f, "= Пусто");
            }))
            .Concat(Save(f =>
            {
                // The function changes and the element is then deleted. The save must remove it on
                // the server, so the last record is an empty string.
                Function(f, "= Не пусто");
                Tool(f, "Удалить элемент условия").PerformClick();
            }))
            .Concat(new Func<bool>[]
            {
                () => Ready<FormDocumentSettingsOper>(f => true, f => f.Close()),
                () => Ready<FormDocumentSettings>(f => true, f => f.Close())
            }).ToArray());
            closed.ForEach(f => f.Dispose());
            // Every save shows a message, and all of them must carry the administrator hint.
            Assert.All(messages, m => Assert.Contains("обратитесь к системному администратору", m));
            // Entries in order: the pasted condition, the same field with "Пусто", then "Сумма"
            // with "Пусто", and finally no elements.
            Assert.Equal(new[] { "Очередность = вторая", "Очередность = Пусто", "Сумма = Пусто", "" }, saved);
        }

        /// <summary>
        /// Автомат операций платёжных поручений: третья операция (101 еще раз), условие в ней и "НЕ" вокруг него (без
        /// сохранения)
        /// </summary>
        private static void NotOnThirdOperation(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            var closed = new List<Form>();
            string[] wrapped = null;
            // Steps for adding one operation: wait until the tree holds count - 1 nodes, press
            // "Добавить объект", then pick the code. For "101" with count 3, the step waits for
            // two nodes.
            Func<bool>[] AddOperation(string code, int count)
            {
                return new Func<bool>[]
                {
                    () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count == count - 1, f => Tool(f, "Добавить объект").PerformClick()),
                    ChooseOperation(code)
                };
            }
            // Adding "101" when an operation with that code is already in the tree raises a
            // question. It is answered "Yes" before the third node appears.
            Modal(() => Tool(list, "Настройки").PerformClick(), new Func<bool>[]
            {
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f =>
                {
                    Grid(f).CurrentCell = Grid(f).Rows[1].Cells[0];
                    Button(f, "Изменить").PerformClick();
                })
            }.Concat(AddOperation("102", 2)).Concat(AddOperation("101", 3)).Concat(new Func<bool>[]
            {
                () => Ready<Form>(IsMessage, f => { closed.Add(f); Button(f, "Yes").PerformClick(); }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count == 3, f =>
                {
                    // The third node is the repeated 101 operation. The first add puts a condition
                    // in it.
                    Tree(f).ActiveNode = Tree(f).Nodes[2];
                    Tool(f, "Добавить элемент условия").PerformClick();
                    // Making the operation active again before the second add wraps the condition
                    // in "НЕ". The operation then keeps one child, "НЕ", which has one child of
                    // its own.
                    Tree(f).ActiveNode = Tree(f).Nodes[2];
                    Tool(f, "Добавить элемент условия").PerformClick();
                    // Each child is recorded as "text: child count", so the expected "НЕ: 1"
                    // covers both the wrapping and the number of wrapped elements.
                    wrapped = Tree(f).Nodes[2].Nodes.Cast<UltraTreeNode>().Select(n => n.Text + ": " + n.Nodes.Count).ToArray();
                    // Closing raises an unsaved-changes question that is answered "No", so nothing
                    // reaches the server.
                    f.Close();
                }),
                () => Ready<Form>(IsMessage, f => { closed.Add(f); Button(f, "No").PerformClick(); }),
                () => Ready<FormDocumentSettings>(f => true, f => f.Close())
            }).ToArray());
            closed.ForEach(f => f.Dispose());
            Assert.Equal(new[] { "НЕ: 1" }, wrapped);
        }

        /// <summary>
        /// Автомат операций платёжных поручений с двумя операциями (без сохранения): "Вниз" на первой, затем "Вверх" на
        /// ней же - она остается активной, номера операций меняются местами, окно открыто
        /// </summary>
        private static void DownAndUp(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            var closed = new List<Form>();
            var orders = new List<string>();
            // Presses a tool, then records the operation texts in order plus the active node's
            // text. After "Вниз" the record is "1- 102 Перечисление налога,2- 101 Оплата
            // поставщику: 2- 101 Оплата поставщику".
            void Move(FormDocumentSettingsOper f, string tool)
            {
                Tool(f, tool).PerformClick();
                // If no node is active, ?. gives null, and the record ends with an empty text
                // after the colon.
                orders.Add(string.Join(",", Tree(f).Nodes.Cast<UltraTreeNode>().Select(n => n.Text)) + ": " + Tree(f).ActiveNode?.Text);
            }
            Modal(() => Tool(list, "Настройки").PerformClick(),
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f =>
                {
                    Grid(f).CurrentCell = Grid(f).Rows[1].Cells[0];
                    Button(f, "Изменить").PerformClick();
                }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count == 1, f => Tool(f, "Добавить объект").PerformClick()),
                ChooseOperation("102"),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count == 2, f =>
                {
                    // The original 101 operation is first and the added 102 is second. The 101
                    // node is made active and then moved.
                    Tree(f).ActiveNode = Tree(f).Nodes[0];
                    Move(f, "Вниз");
                }),
                () => Ready<FormDocumentSettingsOper>(f => true, f => Move(f, "Вверх")),
                () => Ready<FormDocumentSettingsOper>(f => true, f => f.Close()),
                () => Ready<Form>(IsMessage, f => { closed.Add(f); Button(f, "No").PerformClick(); }),
                () => Ready<FormDocumentSettings>(f => true, f => f.Close()));
            closed.ForEach(f => f.Dispose());
            // "Вниз" moves 101 to place 2 and renumbers both nodes, and "Вверх" brings it back to
            // place 1. In both records the active node is the moved operation.
            Assert.Equal(new[]
            {
                "1- 102 Перечисление налога,2- 101 Оплата поставщику: 2- 101 Оплата поставщику",
                "1- 101 Оплата поставщику,2- 102 Перечисление налога: 1- 101 Оплата поставщику"
            }, orders);
        }

        /// <summary>
        /// Автомат операций платёжных поручений: "Обновить" еще раз, пока идет загрузка, и "Экспорт" отмеченной
        /// операции, пока идет пересоздание процедуры ("Ген. SQL"), ждут своей работы, а не падают
        /// </summary>
        private static void BusyWorkers(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            var errors = new List<Exception>();
            // Runs two actions back to back inside one posted UI action and keeps any exception in
            // errors, so failures show up in the assert after the chain.
            void Twice(Action first, Action second)
            {
                try
                {
                    first();
                    second();
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }
            Modal(() => Tool(list, "Настройки").PerformClick(),
                () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f =>
                {
                    Grid(f).CurrentCell = Grid(f).Rows[1].Cells[0];
                    Button(f, "Изменить").PerformClick();
                }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count == 1, f =>
                {
                    // The cast to ToolStripSplitButton lets PerformButtonClick raise the button's
                    // own click instead of opening its drop-down.
                    var refresh = (ToolStripSplitButton)Tool(f, "Обновить");
                    // The second refresh is pressed right after the first, while its load may
                    // still be running.
                    Twice(refresh.PerformButtonClick, refresh.PerformButtonClick);
                }),
                () => Ready<FormDocumentSettingsOper>(f => Tree(f).Nodes.Count == 1, f =>
                {
                    // Export works on checked operations, so the only node is checked first.
                    Tree(f).Nodes[0].Checked = true;
                    // "Экспорт" is pressed right after "Ген. SQL" starts regenerating the
                    // procedure.
                    Twice(() => Button(f, "Ген. SQL").PerformClick(), () => Tool(f, "Экспорт").PerformClick());
                }),
                () => Ready<FormDocumentSettingsOper>(f => true, f => f.Close()),
                () => Ready<FormDocumentSettings>(f => true, f => f.Close()));
            // Neither pair of presses may throw.
            Assert.Empty(errors);
        }

        /// <summary>
        /// Выгрузка всего автомата и загрузка с заменой дают то же дерево; без отмеченных операций выгружать нечего
        /// </summary>
        private static void ExportImport(FormMain main)
        {
            DocPropertyOper property = Automat();
            // Loads the automat the same way OperTree does, and the load must succeed before
            // exporting. L is passed as the failure message.
            ObjectManager.PrepareManager(property).Load();
            Assert.True(property.LoadResult.S, property.LoadResult.L);
            // Only the texts in column 1 are kept for the before and after comparison.
            string[] before = OperTree().Select(r => r[1]).ToArray();
            // An empty id list with false yields the marker "$NO_EXPORT$" in D instead of exported
            // data.
            Assert.Equal("$NO_EXPORT$", ((ServerQueryResult)property.ExportAutomat(new string[0], false)).D);
            // Passing null with true exports the whole automat. D of the result is the text
            // imported back below.
            ServerResult export = property.ExportAutomat(null, true);
            Assert.True(export.S, export.L);
            // The true argument requests loading with replacement, so the tree is compared as a
            // whole rather than with appended copies.
            ServerResult import = property.ImportAutomat((string)((ServerQueryResult)export).D, true);
            Assert.True(import.S, import.L);
            // The texts must be equal in the same order as before the export.
            Assert.Equal(before, OperTree().Select(r => r[1]));
        }

        /// <summary>
        /// Автомат операций платёжных поручений - свойство пользователя: свое значение пользователя budget после
        /// "Сбросить", nosign (третий в списке) после "Сбросить для всех" (ответ "Yes") - общее, а общее не меняется
        /// </summary>
        private static void AutomatReset(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            var values = new List<string>();
            var closed = new List<Form>();
            // Steps for one user: select the combo index, wait until row 1 shows that user's
            // seeded value, press the reset button and answer "Yes". Row 1 is recorded once it no
            // longer shows the seeded value.
            Func<bool>[] Reset(int index, string user, string button)
            {
                return new Func<bool>[]
                {
                    () => Ready<FormDocumentSettings>(f => Grid(f).Rows.Count == 2, f => Descendants(f).OfType<ComboBox>().Single().SelectedIndex = index),
                    () => Ready<FormDocumentSettings>(f => Values(f)[1] == "Автомат " + user, f =>
                    {
                        Grid(f).CurrentCell = Grid(f).Rows[1].Cells[0];
                        Button(f, button).PerformClick();
                    }),
                    () => Ready<Form>(IsMessage, f => { closed.Add(f); Button(f, "Yes").PerformClick(); }),
                    () => Ready<FormDocumentSettings>(f => Values(f)[1] != "Автомат " + user, f => values.Add(Values(f)[1]))
                };
            }
            // Index 1 is the first seeded user with "Сбросить", and index 2 is the second with
            // "Сбросить для всех". A closing step then reads the common value.
            Modal(() => Tool(list, "Настройки").PerformClick(), Reset(1, "1", "Сбросить").Concat(Reset(2, "15001", "Сбросить для всех")).Concat(new Func<bool>[]
            {
                () => Ready<FormDocumentSettings>(f => true, f =>
                {
                    // Index 0 shows the common value. Reading it last shows that neither reset
                    // changed it.
                    Descendants(f).OfType<ComboBox>().Single().SelectedIndex = 0;
                    values.Add(Values(f)[1]);
                    f.Close();
                })
            }).ToArray());
            closed.ForEach(f => f.Dispose());
            // All three reads must give the common value "1 - 101 Оплата поставщику".
            Assert.Equal(Enumerable.Repeat("1 - 101 Оплата поставщику", 3), values);
        }

        /// <summary>"Итоги" списка платёжных поручений: сумма колонки "Сумма" по всем документам списка</summary>
        private static void ColumnTotals(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            UltraGrid grid = Descendants(list).OfType<UltraGrid>().Single();
            // The expected sum comes from the raw cell values using the invariant culture. For
            // example, rows holding 100.50 and 20 give 120.50.
            decimal expected = grid.Rows.Sum(r => Convert.ToDecimal(r.Cells["summa"].Value, CultureInfo.InvariantCulture));
            string total = null;
            Modal(() => Tool(list, "Итоги").PerformClick(),
                () => Ready<FormDocumentSettingsReferUtils>(f => true, f =>
                {
                    // The totals grid lists the column caption in cell 0 and its total in cell 1.
                    // Single fails if "Сумма" is missing or repeated.
                    total = Convert.ToString(Grid(f).Rows.Cast<DataGridViewRow>().Single(r => "Сумма".Equals(r.Cells[0].Value)).Cells[1].Value);
                    f.Close();
                }));
            // The total is displayed as text in the current culture, so it is parsed back with the
            // same culture before the decimals are compared.
            Assert.Equal(expected, decimal.Parse(total, CultureInfo.CurrentCulture));
        }

        /// <summary>Открытое окно типа T, готовое по ready: действие с ним - после шага таймера (оно может открыть свое модальное окно)</summary>
        private static bool Ready<T>(Func<T, bool> ready, Action<T> act) where T : Form
        {
            // OpenForms keeps its opening order, so LastOrDefault picks the most recently opened
            // visible form of type T.
            T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
            // A false result means nothing was done, so the step can be asked again without side
            // effects.
            if (form == null || !ready(form))
            {
                return false;
            }
            // The action is posted instead of run here, because an action that opens a modal
            // dialog would otherwise block this call until the dialog closes.
            form.BeginInvoke(act, form);
            return true;
        }

        private static bool IsMessage(Form form)
        {
            // The comparison uses the runtime type name, so any form whose class is named
            // MessageBoxForm counts as a message box.
            return form.GetType().Name == "MessageBoxForm";
        }

        private static DataGridView Grid(Form form)
        {
            // Takes the first DataGridView found, without requiring it to be the only one in the
            // window.
            return Descendants(form).OfType<DataGridView>().First();
        }

        private static string[] Values(FormDocumentSettings form)
        {
            // Column 1 holds the value text. Trailing newlines are trimmed so that comparisons
            // such as "Автомат 1" match exactly.
            return Grid(form).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[1].Value).TrimEnd('\n')).ToArray();
        }

        private static UltraTree Tree(Form form)
        {
            // Single fails if the window has no tree or more than one.
            return Descendants(form).OfType<UltraTree>().Single();
        }

        private static ComboBox Combo(Form form, string name)
        {
            return Descendants(form).OfType<ComboBox>().Single(c => c.Name == name);
        }

        private static UltraGrid Refer(FormDocumentSettingsRefer form)
        {
            return Descendants(form).OfType<UltraGrid>().Single();
        }

        /// <summary>Коды отмеченных строк справочного списка через запятую</summary>
        private static string Checked(FormDocumentSettingsRefer form)
        {
            // Cells are compared by their display text "True", so unchecked rows and rows with
            // empty cells are skipped.
            return string.Join(",", Refer(form).Rows.Where(r => r.Cells["CHECK"].Text == "True").Select(r => r.Cells["CODE"].Text));
        }

        /// <summary>Справочник операций: выбрать операцию с кодом code</summary>
        private static Func<bool> ChooseOperation(string code)
        {
            return () => Ready<Form>(f => f.Text == "Справочник", f =>
            {
                DataGridView grid = Descendants(f).OfType<DataGridView>().Single();
                // The row is found by any cell equal to the code, and its cell 1 becomes current
                // before "Выбрать". Single fails if the code is missing or appears in several
                // rows.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells.Cast<DataGridViewCell>().Any(c => code.Equals(c.Value))).Cells[1];
                Button(f, "Выбрать").PerformClick();
            });
        }

        /// <summary>Окно сортировки: по убыванию кода</summary>
        private static Func<bool> SortDownByCode()
        {
            return () => Ready<FormDocumentSettingsReferUtils>(f => f.Text == "Сортировка", f =>
            {
                // Only the "Код" row of the sort grid gets a direction, and cell 1 holds it.
                Grid(f).Rows.Cast<DataGridViewRow>().Single(r => "Код".Equals(r.Cells[0].Value)).Cells[1].Value = "По убыванию";
                Button(f, "ОК").PerformClick();
            });
        }

        /// <summary>Окно поиска: условие "=" со значением value у колонки column (у прочих - нет), назад - back, кнопка button</summary>
        private static void Search(Form form, string column, string value, bool back, string button)
        {
            // Every row is rewritten, so conditions left from an earlier search are cleared. Only
            // the matching column gets "=" and the value.
            foreach (DataGridViewRow row in Grid(form).Rows)
            {
                bool match = column.Equals(row.Cells[0].Value);
                row.Cells[1].Value = match ? "=" : "";
                row.Cells[2].Value = match ? value : "";
            }
            Descendants(form).OfType<CheckBox>().Single(c => c.Text == "Назад").Checked = back;
            // "От текущей строки" is always cleared, and the direction comes only from back.
            Descendants(form).OfType<CheckBox>().Single(c => c.Text == "От текущей строки").Checked = false;
            Button(form, button).PerformClick();
        }

        private static void Function(Form form, string function)
        {
            // IndexOf gives -1 if the function text is missing, which leaves no function selected.
            ComboBox box = Combo(form, "functionBox");
            box.SelectedIndex = box.Items.IndexOf(function);
        }

        /// <summary>Тексты элементов первой операции автомата бюджетных обязательств на сервере</summary>
        private static string[] FirstOperation()
        {
            string[][] tree = OperTree();
            // The first operation is found by its text. Its elements are the rows whose parent id
            // in column 3 equals the operation's id.
            string operation = tree.Single(r => r[1] == "1 - 101 Оплата поставщику")[0];
            return tree.Where(r => r[3] == operation).Select(r => r[1]).ToArray();
        }

        private static DocPropertyOper Automat()
        {
            // The array supplies the caption, the key AUTOMAT and the kind OPERATION. The
            // remaining entries are passed empty or "0" as they stand.
            return new DocPropertyOper(DOC, new DocumentSettingsUsers(), new[] { "Автомат операций", "AUTOMAT", "OPERATION", "", "0", "", "" });
        }

        /// <summary>Элементы автомата бюджетных обязательств на сервере {id, текст, вид, id родителя, ...}</summary>
        private static string[][] OperTree()
        {
            DocPropertyOper property = Automat();
            ObjectManager.PrepareManager(property).Load();
            Assert.True(property.LoadResult.S, property.LoadResult.L);
            // D holds a three-level array, and index 2 holds the element rows, each {id, text,
            // kind, parent id, ...}.
            return ((string[][][])((ServerQueryResult)property.LoadResult).D)[2];
        }
    }
}
