/*
 * Six scenarios drive the client's document form and check the results both on screen and on the
 * server. Each xUnit fact hands ClientProcess.Run the shared server fixture, the test type and the
 * name of a private static scenario, and that scenario receives the main window. A scenario opens
 * a document, then works its fields, toolbar tools, rows grid and dictionary pickers. Dialog texts
 * raised along the way go into a list through WatchDialogs, which is stopped before the list is
 * asserted. Windows opened by a click are handled in WhenShown callbacks, and the action WhenShown
 * returns is called after that click. FromServer reloads a document by link so saved values can be
 * compared with what the form shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Форма документа (FormDocument): открытие из списка, изменение и сохранение, новый документ, строки таблицы,
    /// строки и поля из справочников, отказы в сохранении. Документы сеанса тестов - 11010 (№ 11-1) и 11020 (№ 11-2)
    /// и созданные тестами
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class DocumentFormTests
    {
        /// <summary>
        /// This is the fixture of the xUnit collection, so every test class in that collection
        /// shares this instance and does not run in parallel with the others; here it is only
        /// passed on to ClientProcess.Run.
        /// </summary>
        private readonly ServedServiceFixture m_server;

        public DocumentFormTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// Each fact names its scenario through nameof, so renaming a scenario method keeps the
        /// link checked at compile time.
        /// </summary>
        [Fact]
        public void DoubleClickOpensDocumentWithItsValues()
        {
            ClientProcess.Run(m_server, GetType(), nameof(OpenDocument));
        }

        [Fact]
        public void EditedValueIsSavedToServer()
        {
            ClientProcess.Run(m_server, GetType(), nameof(EditAndSave));
        }

        [Fact]
        public void NewDocumentFromListIsSavedWithLink()
        {
            ClientProcess.Run(m_server, GetType(), nameof(NewDocument));
        }

        [Fact]
        public void SaveRefusesEmptyRequiredFieldAndFailedControl()
        {
            ClientProcess.Run(m_server, GetType(), nameof(SaveRefusals));
        }

        [Fact]
        public void RowsAreAddedAndDeleted()
        {
            ClientProcess.Run(m_server, GetType(), nameof(AddAndDeleteRows));
        }

        [Fact]
        public void DictionariesFillFieldsAndRows()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Dictionaries));
        }

        /// <summary>Двойной щелчок по 11-1 в списке (EditDocument): форма с полями, справочным полем и строками</summary>
        private static void OpenDocument(FormMain main)
        {
            FormDocument form = Open(main, "11-1");
            // The caption is the schema name followed by the document link in square brackets.
            Assert.Equal("Платёжные поручения [11010]", form.Text);
            Assert.Equal("11-1", Field(form, "number").Text);
            Assert.Equal("2500", Field(form, "summa").Text);
            // The recipient is not typed into its field; Dictionaries fills it through the "..."
            // button beside it.
            Assert.True(((TextBox)Field(form, "corr")).ReadOnly);
            Assert.Equal(new DateTime(2026, 12, 10), ((DateTimePicker)Field(form, "date")).Value.Date);
            // Single requires the form to hold exactly one UltraGrid, the rows table, and throws
            // if there is none or more than one.
            UltraGrid rows = Descendants(form).OfType<UltraGrid>().Single();
            Assert.Equal(new[] { "01.02.0001" }, rows.Rows.Select(r => r.Cells["kbk"].Text));
            // Only the first five tools are compared, in toolbar order, so any tools after them
            // may change without breaking this check.
            Assert.Equal(new[] { "Сохранить", "Сохранить без контроля", "Сохранить изменения", "Добавить строку", "Удалить строку" },
                Tools(form).Select(t => t.Text).Take(5));
        }

        /// <summary>Назначение платежа 11-1 изменено и сохранено (EditDocSave, SAVE_DOC): на сервере и в списке</summary>
        private static void EditAndSave(FormMain main)
        {
            FormDocument form = Open(main, "11-1");
            // The eight hex characters of a fresh Guid make the note differ from anything an
            // earlier run saved, so the server check cannot pass on a stale value.
            string note = "Изменено " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Field(form, "note").Focus();
            Field(form, "note").Text = note;
            var dialogs = new List<string>();
            // The predicate matches no form, and the list is only read for the save protocol.
            Timer timer = WatchDialogs(main, dialogs, f => false);
            Tool(form, "Сохранить изменения").PerformClick();
            // The timer is stopped once the save has run, so the assertions read a list that no
            // longer changes.
            timer.Stop();
            Assert.Contains(dialogs, d => d.StartsWith("Протокол сохранения: Документ № 11-1 сохранен"));
            // The document is reloaded from the server at table "pp", column "note", not read from
            // the form.
            Assert.Equal(note, FromServer(form, "11010").GetText(new DataCoordinates("pp", "note")));
            // Exactly one document list window must be among the MDI children, or Single throws.
            FormDocList list = main.MdiChildren.OfType<FormDocList>().Single();
            UltraGrid grid = Descendants(list).OfType<UltraGrid>().Single();
            // The list row shows the new note without pressing "Обновить", unlike the row for a
            // new document in NewDocument.
            Assert.Equal(note, grid.Rows.Single(r => r.Cells["number"].Text == "11-1").Cells["note"].Text);
        }

        /// <summary>"Создать" в списке (Form_doc): пустая форма, сохраненная с контролем (SAVE), получает линк; после
        /// "Обновить" документ - в списке</summary>
        private static void NewDocument(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            // An "N" prefix plus six hex characters gives a number unused by earlier runs, which
            // the later list search relies on to find one row.
            string number = "N" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => f is FormDocument);
            string link = null;
            string empty = null;
            string shown = null;
            // The callback is registered before "Создать" is clicked. It runs against the new
            // form, and its results are kept in locals and asserted only after created() returns.
            Action created = WhenShown(f => f is FormDocument, f =>
            {
                // The concatenation is "" only when both the number and the sum are empty.
                empty = Field(f, "number").Text + Field(f, "summa").Text;
                Fill(f, number, "700");
                Tool(f, "Сохранить").PerformClick();
                // The link is read right after saving; SaveRefusals shows that a refused save
                // leaves it at "0".
                link = Doc((FormDocument)f).Link;
                // The caption now carries the link the save assigned, for example "Платёжные
                // поручения [<link>] 700".
                shown = f.Text + " " + Field(f, "summa").Text;
                f.Close();
            });
            Tool(list, "Создать").PerformClick();
            created();
            timer.Stop();
            Assert.Equal("", empty);
            Assert.Equal("Платёжные поручения [" + link + "] 700", shown);
            Assert.Contains(dialogs, d => d.StartsWith("Протокол сохранения: Документ № " + number + " сохранен"));
            // Reloading by link from the server proves that the saved number reached it.
            Assert.Equal(number, FromServer(list, link).GetText(new DataCoordinates("pp", "number")));
            // The new document shows up in the list only after "Обновить", and WaitFor is used
            // instead of checking the grid at once.
            Tool(list, "Обновить").PerformClick();
            UltraGrid grid = Descendants(list).OfType<UltraGrid>().Single();
            WaitFor(() => grid.Rows.Any(r => r.Cells["number"].Text == number));
        }

        /// <summary>
        /// Новый документ без номера не сохраняется (сообщение кода); с нулевой суммой - отказ контроля сервера (CHECK,
        /// протокол); без контроля (AddDocSave) он сохраняется
        /// </summary>
        private static void SaveRefusals(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, "Платёжные поручения");
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => f is FormDocument);
            var links = new List<string>();
            Action saved = WhenShown(f => f is FormDocument, f =>
            {
                // The first attempt has no number and a zero sum. The required field check answers
                // first (dialogs[0]), so the server control's message appears only on the second
                // attempt.
                Fill(f, "", "0");
                Tool(f, "Сохранить").PerformClick();
                links.Add(Doc((FormDocument)f).Link);
                // With a number filled, the zero sum now fails the server control (dialogs[1]).
                Fill(f, "Z-11", "0");
                Tool(f, "Сохранить").PerformClick();
                links.Add(Doc((FormDocument)f).Link);
                // The same zero sum is saved when control is skipped (dialogs[2]).
                Tool(f, "Сохранить без контроля").PerformClick();
                links.Add(Doc((FormDocument)f).Link);
                f.Close();
            });
            Tool(list, "Создать").PerformClick();
            saved();
            timer.Stop();
            // The three dialogs come in the order of the three save attempts; the first is
            // compared whole, including its button label "OK".
            Assert.Equal("Внимание: Не заполнено обязательное поле \"Номер\". Документ не сохранен. OK", dialogs[0]);
            Assert.StartsWith("Протокол контроля: Документ не прошел контроль: сумма документа должна быть больше нуля.", dialogs[1]);
            Assert.StartsWith("Протокол сохранения: Документ № Z-11 сохранен", dialogs[2]);
            // Both refused saves leave the link at "0", and only the third save gets the real link
            // that is reloaded below.
            Assert.Equal(new[] { "0", "0" }, links.Take(2));
            Assert.Equal("Z-11", FromServer(list, links[2]).GetText(new DataCoordinates("pp", "number")));
        }

        /// <summary>Строка добавлена в расшифровку 11-2 (AddLine), сохранена, удалена (DelLine) и сохранена снова</summary>
        private static void AddAndDeleteRows(FormMain main)
        {
            // Document 11-2 starts without rows, as the count of 1 after one addition shows.
            FormDocument form = Open(main, "11-2");
            UltraGrid rows = Descendants(form).OfType<UltraGrid>().Single();
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => false);
            rows.Focus();
            Tool(form, "Добавить строку").PerformClick();
            Assert.Equal(1, rows.Rows.Count);
            rows.Rows[0].Cells["kbk"].Value = "01.03.0002";
            rows.Rows[0].Cells["summa"].Value = 900;
            Tool(form, "Сохранить").PerformClick();
            // MultiRowCoord addresses column "kbk" of row 0 in the multi-row table "pp_rows".
            Assert.Equal("01.03.0002", FromServer(form, "11020").GetText(new MultiRowCoord("pp_rows", "kbk", 0)));

            // The active row is the one "Удалить строку" removes.
            rows.ActiveRow = rows.Rows[0];
            Tool(form, "Удалить строку").PerformClick();
            Assert.Equal(0, rows.Rows.Count);
            Tool(form, "Сохранить").PerformClick();
            timer.Stop();
            // After the second save the server copy has no rows left.
            Assert.Equal(0, FromServer(form, "11020").GetRowCount("pp_rows"));
            // Exactly one save protocol is expected for each of the two saves.
            Assert.Equal(2, dialogs.Count(d => d.StartsWith("Протокол сохранения")));
        }

        /// <summary>
        /// Получатель - из справочника корреспондентов (кнопка поля); строка КБК из справочника (AddDocAlias), ее КБК
        /// заменен (EditDocAlias), строки удалены (DelDocAlias); без сохранения
        /// </summary>
        private static void Dictionaries(FormMain main)
        {
            FormDocument form = Open(main, "11-1");
            var chosen = new List<string>();
            // The field's button is found by its "..." label and the same Top as the "corr" field;
            // a second such button on that line would make Single throw.
            Button corrButton = Descendants(form).OfType<Button>().Single(b => b.Text == "..." && b.Top == Field(form, "corr").Top);
            // Each picker handler is registered before the click that opens the picker, and
            // picked() is called after that click.
            Action picked = Choose("МУП \"Водоканал\"", chosen);
            corrButton.PerformClick();
            picked();
            Assert.Equal("МУП \"Водоканал\"", Field(form, "corr").Text);

            UltraGrid rows = Descendants(form).OfType<UltraGrid>().Single();
            picked = Choose("Услуги связи", chosen);
            Tool(form, "Добавить КБК").PerformClick();
            picked();
            // The row picked from the dictionary is appended after the existing row, and its note
            // comes from the chosen entry.
            Assert.Equal(new[] { "01.02.0001", "01.03.0002" }, rows.Rows.Select(r => r.Cells["kbk"].Text));
            Assert.Equal("Услуги связи", rows.Rows[1].Cells["note"].Text);

            rows.Focus();
            // Row 0 is made active so that "Изменить КБК" replaces its KBK; afterwards both rows
            // hold the same code.
            rows.ActiveRow = rows.Rows[0];
            picked = Choose("Услуги связи", chosen);
            Tool(form, "Изменить КБК").PerformClick();
            picked();
            Assert.Equal(new[] { "01.03.0002", "01.03.0002" }, rows.Rows.Select(r => r.Cells["kbk"].Text));
            // Choose records one caption for the recipient picker and two for the KBK pickers, in
            // the order they opened.
            Assert.Equal(new[] { "Получатель", "Выбор КБК", "Выбор КБК" }, chosen);

            // Nothing is saved, so these changes stay in the form.
            Tool(form, "Очистить расшифровку").PerformClick();
            Assert.Equal(0, rows.Rows.Count);
        }

        /// <summary>Номер, сегодняшняя дата и сумма нового документа</summary>
        private static void Fill(Form form, string number, string summa)
        {
            Field(form, "number").Text = number;
            var date = (DateTimePicker)Field(form, "date");
            // Checked is set before Value so the date counts as filled when the picker shows a
            // check box.
            date.Checked = true;
            date.Value = DateTime.Today;
            Field(form, "summa").Text = summa;
        }

        /// <summary>Документ link той же схемы, загруженный с сервера</summary>
        private static Document FromServer(Form form, string link)
        {
            // The schema comes from the form's own document, or from the list when a list window
            // is passed.
            DocumentSchema schema = (DocumentSchema)(form is FormDocument ? Doc((FormDocument)form).Schema
                : List((FormDocList)form).Schema);
            // A separate Document is built for the link, so the values compared come from the
            // server and not from the open form.
            var doc = new Document(schema, link, null);
            // A failed load fails the test here instead of surfacing later as wrong values.
            Assert.True(doc.LoadValues());
            return doc;
        }

        /// <summary>
        /// В окне выбора справочника, когда оно откроется, выбирается строка с текстом text; возвращает проверку WhenShown
        /// </summary>
        private static Action Choose(string text, List<string> captions)
        {
            // The selection window is recognised by its "Выбрать" button.
            return WhenShown(f => Descendants(f).OfType<Button>().Any(b => b.Text == "Выбрать"), f =>
            {
                captions.Add(f.Text);
                DataGridView grid = Descendants(f).OfType<DataGridView>().Single();
                // text.Equals(object) gives false for a null or non-string cell, so empty cells
                // never throw, and Single demands exactly one matching row.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => text.Equals(r.Cells["note"].Value)).Cells["note"];
                Descendants(f).OfType<Button>().Single(b => b.Text == "Выбрать").PerformClick();
            });
        }
    }
}
