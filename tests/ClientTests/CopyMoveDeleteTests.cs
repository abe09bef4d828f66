/*
 * Tests copying, moving, deleting and transferring documents from list windows, on server
 * documents, local drafts and obligations. Each fact passes one static scenario to
 * ClientProcess.Run; the server-only delete first inserts order 13-5 on the server through the
 * fixture. Scenarios check rows or set the active row, press list tools while collecting dialog
 * texts, and then assert on the list, on local draft files found under Mapper.LocalDocsPath, and
 * on Document objects. LocalDraft supplies local drafts for the delete and transfer scenarios, and
 * Delete answers the deletion dialogs with the requested button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Копирование, перемещение и удаление документов списков: платёжные поручения 13-1 - 13-4 (линки
    /// 13001-13004), бюджетные обязательства БО-13 (13201) и БО-13-2 (13520), черновик платёжного поручения Ч-13 (13301)
    /// и документы, сделанные тестами
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class CopyMoveDeleteTests
    {
        /// <summary>
        /// Navigator captions that OpenFromNavigator and the summaries use to name the lists.
        /// </summary>
        private const string ORDERS = "Платёжные поручения";
        private const string DRAFTS = "Черновики платёжных поручений";
        private const string OBLIGATIONS = "Бюджетные обязательства";
        private readonly ServedServiceFixture m_server;

        public CopyMoveDeleteTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void LinkedCopyIsSavedAsNewServerDocument()
        {
            ClientProcess.Run(m_server, GetType(), nameof(LinkedCopy));
        }

        [Fact]
        public void CopyToDraftsMakesLocalDraft()
        {
            ClientProcess.Run(m_server, GetType(), nameof(CopyToDrafts));
        }

        [Fact]
        public void ObligationIsCopiedIntoPaymentOrderDraft()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ObligationToDraft));
        }

        [Fact]
        public void MoveDsChangesDocumentsDs()
        {
            ClientProcess.Run(m_server, GetType(), nameof(MoveDs));
        }

        [Fact]
        public void DeleteRemovesServerDocumentAndLocalDraft()
        {
            ClientProcess.Run(m_server, GetType(), nameof(DeleteBoth));
        }

        [Fact]
        public void DeleteFromServerOnlyKeepsLocalDraft()
        {
            // Inserts order 13-5 with link 13005, amount 150 and date 15.12.2026 into rem1, ending
            // with select 1 as saved.
            string save = "insert into rem1 (link, link_up, object, number, date, summa, note) values (13005, null, dbo.obj_id('DOCUMENTS_0401060'), '13-5', "
                + "'2026-12-15 00:00:00.000', 150, 'Оплата по счету 13-5') select 1 as saved";
            // The statement goes through Misc.SerializeAndCompress and is sent with the fixture's
            // connection string.
            XmlElement saved = m_server.Call("EPD", "cS", m_server.ConnectionString, "cm", Misc.SerializeAndCompress(save));
            // The reply's S element must read true before the client scenario runs, so it has 13-5
            // to delete.
            Assert.Equal("true", saved["S", saved.NamespaceURI].InnerText);
            ClientProcess.Run(m_server, GetType(), nameof(DeleteServerOnly));
        }

        [Fact]
        public void ImageFormShowsCheckedDocuments()
        {
            ClientProcess.Run(m_server, GetType(), nameof(InitialForm));
        }

        [Fact]
        public void LocalDraftIsTransferredToServer()
        {
            ClientProcess.Run(m_server, GetType(), nameof(SaveOther));
        }

        [Fact]
        public void NothingCheckedAndDraftSchemaAreRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Refusals));
        }

        /// <summary>"Копировать" текущего 13-4 (CopyRoLinked): форма нового документа с его значениями и строкой;
        /// сохраненная, копия - новый документ сервера в списке</summary>
        private static void LinkedCopy(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, ORDERS);
            // Copy acts on the current row, so 13-4 is made active rather than checked.
            Grid(list).ActiveRow = Row(list, "13-4");
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => false);
            Tool(list, "Копировать").PerformClick();
            // The new document opens as an MDI child; the wait holds until one exists and Single
            // requires it to be alone.
            WaitFor(() => main.MdiChildren.OfType<FormDocument>().Any());
            FormDocument form = main.MdiChildren.OfType<FormDocument>().Single();
            Assert.Equal("Платёжные поручения [новый]", form.Text);
            // The copy already carries the source's table: one line with code 01.02.0001.
            Assert.Equal(new[] { "01.02.0001" }, Grid(form).Rows.Select(r => r.Cells["kbk"].Text));
            Reloaded(list, () => Tool(form, "Сохранить").PerformClick());
            timer.Stop();
            // Exactly one dialog, the save protocol naming 13-4.
            Assert.StartsWith("Протокол сохранения: Документ № 13-4 сохранен", dialogs.Single());
            UltraGridRow[] rows = Grid(list).Rows.Where(r => r.Cells["number"].Text == "13-4").ToArray();
            Assert.Equal(new[] { "1300", "1300" }, rows.Select(r => r.Cells["summa"].Text));
            // Both rows read 1300; the second match is the copy, whose link must equal the
            // bracketed part of the saved title, e.g. "[13005]" split on brackets gives "13005".
            Assert.Equal(List(list).GetRowLink(rows[1].ListIndex), form.Text.Split('[', ']')[1]);
            // Above 13004, the highest link of the seeded orders 13-1 to 13-4, so the copy is a
            // new server document.
            Assert.True(int.Parse(form.Text.Split('[', ']')[1]) > 13004);
        }

        /// <summary>Отмеченный 13-1 "В черновики" без фактов (CopyToDraft): после "Обновить" - его локальная копия, отметка
        /// снята</summary>
        private static void CopyToDrafts(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, ORDERS);
            Row(list, "13-1").Cells["checked"].Value = true;
            Tool(list, "Отмеченные без фактов", "В черновики").PerformClick();
            // Exactly one local order file must appear; the list shows the draft only after
            // Обновить.
            WaitFor(() => Drafts("DOCUMENTS_0401060").Length == 1);
            Reloaded(list, () => Tool(list, "Обновить").PerformClick());
            UltraGridRow[] rows = Grid(list).Rows.Where(r => r.Cells["number"].Text == "13-1").ToArray();
            // The draft's link is the part after '#' in its file name: a name like
            // DOCUMENTS_0401060#-7 gives "-7", while the original keeps 13001.
            Assert.Equal(new[] { "13001", Path.GetFileNameWithoutExtension(Drafts("DOCUMENTS_0401060")[0]).Split('#')[1] },
                rows.Select(r => List(list).GetRowLink(r.ListIndex)));
            Assert.Equal(new[] { "1310", "1310" }, rows.Select(r => r.Cells["summa"].Text));
            // The check is cleared on both the original and its draft.
            Assert.All(rows, r => Assert.Equal("False", r.Cells["checked"].Text));
        }

        /// <summary>
        /// Отмеченное БО-13-2 "БО в черновик ПП" (CopyBoToPp): в черновиках платёжных поручений - локальный черновик со
        /// ссылкой на БО, его счетами, получателем и строками (номер БО, коды БК), с реквизитами банка получателя из той
        /// единственной строки справочника счетов корреспондентов в ОФК, где и счет, и получатель - его, и с реквизитами
        /// банка плательщика из строки его счета и плательщика
        /// </summary>
        private static void ObligationToDraft(FormMain main)
        {
            FormDocList obligations = OpenFromNavigator(main, OBLIGATIONS);
            Row(obligations, "БО-13-2").Cells["checked"].Value = true;
            Tool(obligations, "БО в черновик ПП").PerformClick();
            WaitFor(() => Drafts("DOCUMENTS_T0401002").Length == 1);
            FormDocList drafts = OpenFromNavigator(main, DRAFTS);
            // The draft is found by link_bo 13520, the link of БО-13-2.
            UltraGridRow row = Grid(drafts).Rows.Single(r => r.Cells["link_bo"].Text == "13520");
            string link = List(drafts).GetRowLink(row.ListIndex);
            // A leading minus marks a local link, the same form as the code#-* file names.
            Assert.StartsWith("-", link);
            // Loads the draft as a Document of the drafts list's schema; LoadValues must succeed
            // before any field is read.
            var draft = new Document(List(drafts).Schema, link, List(drafts));
            Assert.True(draft.LoadValues());
            // Resolves each comma-separated alias to a pair used as section and field of a
            // MultiRowCoord on row i and returns the texts in alias order.
            Func<int, string, string[]> values = (i, fields) => draft.GetCallAliases(fields).Select(a => draft.GetText(new MultiRowCoord(a[0], a[1], i))).ToArray();
            // Each expected value pairs with the alias in the same position, so one misplaced
            // field shifts the comparison.
            Assert.Equal(new[]
            {
                "03201001", "Управление образования", "21001", "1", "03234643000000017300", "1", "ООО \"Ромашка\"", "7705123456",
                "03100643000000017300", "004525988", "ГУ Банка России по ЦФО//УФК по г. Москве", "40102810545370000003", "770501001", "1"
            }, values(0, "ACCOUNT1, CORR1_N, BACCOUNT, BCORR, ACCOUNT2, CORR2, CORR2_N, CCORR2, XCACCOUNT2, BIC2, BANK_N2, KS2, CPP2, CSUMKIND2"));
            Assert.Equal(new[] { "03231643000000017310", "004525988", "ГУ Банка России по ЦФО//УФК по г. Москве", "40102810545370000003", "7701000013", "770101001", "4" },
                values(0, "XCACCOUNT1, BIC1, BANK_N1, KS1, CCORR1, CPP1, CSUMKIND1"));
            // Two rows in section 2, one per line of the obligation.
            Assert.Equal(2, draft.GetRowCount(draft.Schema.ResolveAlias("2")));
            // Both rows carry the obligation number and the same codes, differing only in item
            // (310, 226) and citem (13545, 13548).
            const string BK = "2.NUM_BO, 2.dep, 2.div, 2.tgt, 2.exp, 2.item, 2.add_bk, 2.lcl, 2.citem";
            Assert.Equal(new[] { "БО-13-2", "075", "0702", "0220100590", "611", "310", "000", "13", "13545" }, values(0, BK));
            Assert.Equal(new[] { "БО-13-2", "075", "0702", "0220100590", "611", "226", "000", "13", "13548" }, values(1, BK));
        }

        /// <summary>"Образ в ДС - Переместить" у отмеченного БО-13 (MoveDS('м')): список заново, ДС документа изменен</summary>
        private static void MoveDs(FormMain main)
        {
            FormDocList obligations = OpenFromNavigator(main, OBLIGATIONS);
            Row(obligations, "БО-13").Cells["checked"].Value = true;
            Reloaded(obligations, () => Tool(obligations, "Переместить", "Образ в ДС").PerformClick());
            Assert.Equal("Образ перемещен", Row(obligations, "БО-13").Cells["ds"].Text);
            // An unchecked obligation keeps an empty ds, so only the checked one was moved.
            Assert.Equal("", Row(obligations, "БО-1").Cells["ds"].Text);
        }

        /// <summary>
        /// Отмечены 13-2 и локальный черновик: "Удалить" (DeleteDocuments) - подтверждение, выбор "Все", протокол сервера;
        /// в списке нет ни того ни другого, файла черновика нет
        /// </summary>
        private static void DeleteBoth(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, ORDERS);
            // Made and added to the list before checking, so its row exists; local is kept to test
            // the file afterwards.
            Document local = LocalDraft(list, "Ч-13-2");
            Row(list, "13-2").Cells["checked"].Value = true;
            Row(list, "Ч-13-2").Cells["checked"].Value = true;
            List<string> dialogs = Delete(main, list, "Все");
            // Three messages in order: the confirmation counting both checked rows, the delete
            // choice, and the report.
            Assert.Equal(3, dialogs.Count);
            Assert.StartsWith("Внимание: Выбрано 2 документа для удаления. Продолжить?", dialogs[0]);
            Assert.StartsWith("Удаление документов: ", dialogs[1]);
            // The report counts one of one, though two rows were checked.
            Assert.StartsWith("Отчет: Удалено документов: 1 из 1", dialogs[2]);
            Assert.DoesNotContain(Grid(list).Rows, r => r.Cells["number"].Text == "13-2" || r.Cells["number"].Text == "Ч-13-2");
            // IsCached false: the draft's local file was removed along with the server order.
            Assert.False(local.IsCached);
        }

        /// <summary>
        /// Отмечены 13-5 и локальный черновик: "Удалить" - подтверждение, выбор "На сервере", протокол сервера об одном
        /// документе; 13-5 удален, черновик остался
        /// </summary>
        private static void DeleteServerOnly(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, ORDERS);
            Document local = LocalDraft(list, "Ч-13-5");
            Row(list, "13-5").Cells["checked"].Value = true;
            Row(list, "Ч-13-5").Cells["checked"].Value = true;
            // На сервере limits deletion to the server; the draft must survive.
            List<string> dialogs = Delete(main, list, "На сервере");
            Assert.Equal(3, dialogs.Count);
            Assert.StartsWith("Отчет: Удалено документов: 1 из 1", dialogs[2]);
            Assert.DoesNotContain(Grid(list).Rows, r => r.Cells["number"].Text == "13-5");
            // The draft stays cached while 13-5 is gone from the list.
            Assert.True(local.IsCached);
        }

        /// <summary>"Удалить" отмеченных документов списка: подтверждение, выбор choice; сообщения по порядку</summary>
        private static List<string> Delete(FormMain main, FormDocList list, string choice)
        {
            var dialogs = new List<string>();
            // Each dialog goes to the callback, which clicks the button whose text equals choice,
            // if there is one, and returns whether it clicked.
            Timer timer = Answer(main, dialogs, dialog =>
            {
                Button button = Descendants(dialog).OfType<Button>().FirstOrDefault(b => b.Text == choice);
                button?.PerformClick();
                return button != null;
            });
            // The timer is stopped only after Reloaded returns, so all three messages are in
            // dialogs.
            Reloaded(list, () => Tool(list, "Удалить").PerformClick());
            timer.Stop();
            return dialogs;
        }

        /// <summary>"Образ документов" отмеченных 13-1 и 13-3 (EditInitialForm): форма образа с их строками; после нее
        /// отметки сняты</summary>
        private static void InitialForm(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, ORDERS);
            Row(list, "13-1").Cells["checked"].Value = true;
            Row(list, "13-3").Cells["checked"].Value = true;
            string[] shown = null;
            Action check = WhenShown(f => f is FormDocument, f =>
            {
                // The image form builds its grid later; the wait holds until a grid exists before
                // Grid reads it.
                WaitFor(() => Descendants(f).OfType<UltraGrid>().Any());
                UltraGrid grid = Grid(f);
                shown = new[] { f.Text }.Concat(grid.Rows.Select(r => r.Cells["number"].Text + " " + r.Cells["summa"].Text + " " + r.Cells["corr"].Text)).ToArray();
                f.Close();
            });
            Tool(list, "Образ документов").PerformClick();
            check();
            // The title takes the first checked link, 13001; rows give number, amount and corr of
            // 13-1 and 13-3 in that order.
            Assert.Equal(new[] { "Образ платёжных поручений [13001]", "13-1 1310 ООО \"Ромашка\"", "13-3 390 ПАО \"Связь\"" }, shown);
            // No list row may stay checked after the image form.
            Assert.DoesNotContain(Grid(list).Rows, r => r.Cells["checked"].Text == "True");
        }

        /// <summary>
        /// Отмеченный локальный черновик "Сохранить на сервер" (SaveOtherToServer): в окне переноса "Сохранить" -
        /// протокол сохранения, результат в строке; документ - на сервере, локального нет
        /// </summary>
        private static void SaveOther(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, ORDERS);
            // A fresh six-character number each run, so saved copies left by earlier runs never
            // match the draft's row.
            string number = "П" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Document local = LocalDraft(list, number);
            Row(list, number).Cells["checked"].Value = true;
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => f is FormTransferDocumets);
            string result = null;
            Action check = WhenShown(f => f is FormTransferDocumets, f =>
            {
                DataGridView grid = Descendants(f).OfType<DataGridView>().Single();
                Assert.Equal(number, grid.Rows[0].Cells["number"].Value);
                // Saving is pressed inside the handler and the result cell is read before the
                // window closes.
                Button(f, "Сохранить").PerformClick();
                result = (string)grid.Rows[0].Cells["result"].Value;
                f.Close();
            });
            Reloaded(list, () => Tool(list, "Сохранить на сервер").PerformClick());
            check();
            timer.Stop();
            Assert.StartsWith("Протокол сохранения: Документ № " + number + " сохранен", dialogs.Single());
            string link = List(list).GetRowLink(Row(list, number).ListIndex);
            // The result text must name the same link as the saved row in the list.
            Assert.Equal("Сохранен, линк " + link, result);
            // No leading minus: the link is a server link.
            Assert.False(link.StartsWith("-"));
            // After the transfer the local file is gone.
            Assert.False(local.IsCached);
        }

        /// <summary>
        /// Ничего не отмечено и нет текущей строки: инструменты копирования, удаления, образа и переноса просят выбрать
        /// документы; в черновиках копирование текущего в черновики (обоими модулями) отказывает
        /// </summary>
        private static void Refusals(FormMain main)
        {
            FormDocList list = OpenFromNavigator(main, ORDERS);
            // No active row and nothing checked, so each of the five list tools must refuse with
            // its own message.
            Grid(list).ActiveRow = null;
            var dialogs = new List<string>();
            Timer timer = WatchDialogs(main, dialogs, f => false);
            Tool(list, "Копировать").PerformClick();
            Tool(list, "Отмеченные без фактов", "В черновики").PerformClick();
            Tool(list, "Удалить").PerformClick();
            Tool(list, "Образ документов").PerformClick();
            Tool(list, "Сохранить на сервер").PerformClick();
            FormDocList drafts = OpenFromNavigator(main, DRAFTS);
            // In drafts Ч-13 is current, yet both copy tools reject the call with a module error.
            Grid(drafts).ActiveRow = Row(drafts, "Ч-13");
            Tool(drafts, "Копировать в черновики").PerformClick();
            Tool(drafts, "Копировать со связями").PerformClick();
            // Seven messages: five from the orders list and two from the drafts list.
            WaitFor(() => dialogs.Count == 7);
            timer.Stop();
            // Only the text up to the first dot is compared; a message without a dot becomes
            // empty, since IndexOf gives -1 and Substring(0, 0) follows.
            Assert.Equal(new[]
            {
                "Сообщение: Выберите документ для копирования.", "Внимание: Выберите документы для копирования.",
                "Внимание: Выберите документы для удаления.", "Внимание: Выберите документы для редактирования.",
                "Внимание: Выберите документы для сохранения.", "Ошибка вызова модуля: Некорректные параметры вызова модуля.",
                "Ошибка вызова модуля: Некорректные параметры вызова модуля."
            }, dialogs.Select(d => d.Substring(0, d.IndexOf('.') + 1)));
            // The refused copies left no local draft file.
            Assert.Empty(Drafts("DOCUMENTS_T0401002"));
        }

        /// <summary>Локальный черновик платёжного поручения с номером number, суммой и датой, добавленный в список</summary>
        private static Document LocalDraft(FormDocList list, string number)
        {
            // Link "0" gives a new document in the list's schema; Init comes before the SetValue
            // calls.
            var local = new Document(List(list).Schema, "0", List(list));
            local.Init();
            local.SetValue(new DataCoordinates("pp", "number"), number);
            local.SetValue(new DataCoordinates("pp", "date"), DateTime.Today);
            local.SetValue(new DataCoordinates("pp", "summa"), 130);
            // SaveToLocal must write the local file before AddToList puts the draft into the list,
            // where Row finds it by number.
            Assert.True(local.SaveToLocal());
            local.AddToList();
            return local;
        }

        /// <summary>Файлы локальных документов объекта code</summary>
        private static string[] Drafts(string code)
        {
            // An empty array while the folder does not exist, so waits and Assert.Empty work
            // before any local save; the code#-* pattern matches only local, negative links.
            return Directory.Exists(Mapper.LocalDocsPath) ? Directory.GetFiles(Mapper.LocalDocsPath, code + "#-*") : new string[0];
        }

    }
}
