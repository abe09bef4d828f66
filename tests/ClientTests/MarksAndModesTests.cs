/*
 * Checks the mark-based tools of the payment-order list: analytic signs, rejection with a reason,
 * and authorization in service mode, using seeded documents 141-144. A scenario marks rows by
 * number and clicks a toolbar tool, sometimes inside a submenu. An Answer timer, or a Modal list
 * of steps, handles the dialogs that follow and records their texts. Results are checked against
 * those texts, the grid, or a direct server query through AnaliticSigns.LoadSigns. Sign tools run
 * inside Reloaded, and rows are marked again before each one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Отметки и режимы списка платёжных поручений: аналитические признаки, браковка, сервисные режимы - на
    /// своих засеянных документах 141-144 (линки 14001-14004)
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class MarksAndModesTests
    {
        /// <summary>
        /// Menu that holds the analytic-sign tools; passed as Tool's second argument.
        /// </summary>
        private const string SIGNS = "Аналитические признаки";
        private readonly ServedServiceFixture m_server;

        public MarksAndModesTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void AnaliticSignsRunSetUndoneAndReset()
        {
            ClientProcess.Run(m_server, GetType(), nameof(AnaliticSignsScenario));
        }

        [Fact]
        public void BreakReasonSavedAndShown()
        {
            ClientProcess.Run(m_server, GetType(), nameof(BreakReasonScenario));
        }

        [Fact]
        public void BreakReasonSavedAgainAfterServerError()
        {
            ClientProcess.Run(m_server, GetType(), nameof(BreakReasonRetryScenario));
        }

        [Fact]
        public void ServiceModeShowsProtocol()
        {
            ClientProcess.Run(m_server, GetType(), nameof(ServiceModeScenario));
        }

        [Fact]
        public void NothingCheckedAndLocalDocumentsAreRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(RefusalsScenario));
        }

        /// <summary>
        /// Автомат ставит признаки по назначению платежа (аренда - 141, связь - 142), форма признаков показывает их серыми
        /// (у части документов); признак "На контроле", поставленный в форме, не снимают ни отмена последнего проставления,
        /// ни сброс, а они снимают поставленные автоматом
        /// </summary>
        private static void AnaliticSignsScenario(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            var dialogs = new List<string>();
            string[] states = null;
            // Returns false for any dialog it does not handle. For the signs form, the only dialog
            // with a CheckedListBox, it records each item as text=CheckState, checks item 2 and
            // saves.
            System.Windows.Forms.Timer timer = Answer(main, dialogs, dialog =>
            {
                var signs = Descendants(dialog).OfType<CheckedListBox>().SingleOrDefault();
                if (signs == null)
                {
                    return false;
                }
                states = Enumerable.Range(0, signs.Items.Count).Select(i => signs.Items[i] + "=" + signs.GetItemCheckState(i)).ToArray();
                // Item 2 is "На контроле", which the assert on states shows to be third in the
                // list.
                signs.SetItemCheckState(2, CheckState.Checked);
                Descendants(dialog).OfType<Button>().Single(b => b.Text == "Сохранить").PerformClick();
                return true;
            });
            Mark(form, "141", "142");
            Reloaded(form, () => Tool(form, "Проставить автоматически", SIGNS).PerformClick());
            // "2,2,0" per Signs: rent and communication are each on one of 141/142, and on-control
            // is on neither.
            Assert.Equal("2,2,0", Signs());

            Mark(form, "141", "142");
            Reloaded(form, () => Tool(form, "Расставить признаки", SIGNS).PerformClick());
            Assert.Equal(new[] { "Аренда (у части документов)=Indeterminate", "Связь (у части документов)=Indeterminate", "На контроле=Unchecked" }, states);
            // The form shows the automatic signs as Indeterminate, and its on-control check now
            // covers both documents.
            Assert.Equal("2,2,1", Signs());

            Mark(form, "141", "142");
            Reloaded(form, () => Tool(form, "Отменить последнее проставление", SIGNS).PerformClick());
            // Undoing the last setting removes the automatic signs but keeps the on-control sign
            // set in the form.
            Assert.Equal("0,0,1", Signs());

            Mark(form, "141", "142");
            Reloaded(form, () => Tool(form, "Проставить автоматически", SIGNS).PerformClick());
            Mark(form, "141", "142");
            Reloaded(form, () => Tool(form, "Сбросить признаки", SIGNS).PerformClick());
            timer.Stop();
            // A reset after a fresh automatic run has the same effect: only the on-control sign
            // remains.
            Assert.Equal("0,0,1", Signs());
            const string run = "Внимание: Проставить аналитические признаки для выбранных документов.";
            // Only the Внимание dialogs are compared, each cut to its first sentence, in the order
            // they appeared.
            Assert.Equal(new[]
            {
                run, "Внимание: Аналитические признаки успешно проставлены.", run, "Внимание: Последний аналитический признак успешно отменен.",
                run, "Внимание: Аналитические признаки успешно проставлены.", "Внимание: Сбросить аналитические признаки для выбранных документов?",
                "Внимание: Аналитические признаки сброшены успешно."
            }, dialogs.Where(d => d.StartsWith("Внимание")).Select(First));
        }

        /// <summary>Заголовок окна и первое предложение его текста</summary>
        private static string First(string dialog)
        {
            // Keeps everything up to and including the first '.', '!' or '?'. If none is found,
            // IndexOfAny returns -1 and the result is an empty string.
            return dialog.Substring(0, dialog.IndexOfAny(new[] { '.', '!', '?' }) + 1);
        }

        /// <summary>Состояние признаков аренда, связь, на контроле у документов 141 и 142 (0 - нет, 1 - у обоих, 2 - у одного)</summary>
        private static string Signs()
        {
            // Queries the server directly for links 14001 and 14002, which are documents 141 and
            // 142.
            var result = (ServerQueryResult)AnaliticSigns.LoadSigns("DOCUMENTS_0401060", new[] { "14001", "14002" });
            // S is the success flag; L is shown as the failure message.
            Assert.True(result.S, result.L);
            // One "checked" value per sign row, joined in table order: rent, communication, on
            // control.
            return string.Join(",", ((DataSet)result.D).Tables[0].Rows.Cast<DataRow>().Select(r => r["checked"].ToString()));
        }

        /// <summary>
        /// Без причины форма браковки не сохраняет; с причиной - протокол браковки, и причина видна в причинах браковки
        /// </summary>
        private static void BreakReasonScenario(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            var dialogs = new List<string>();
            System.Windows.Forms.Timer timer = Answer(main, dialogs, dialog =>
            {
                if (!(dialog is FormBreakReason))
                {
                    return false;
                }
                // The caption includes the mnemonic ampersand.
                UltraButton save = Descendants(dialog).OfType<UltraButton>().Single(b => b.Text == "&Сохранить");
                // BeginInvoke runs the clicks after the callback returns. The first save without a
                // reason must warn; the second, after the text is set, saves.
                dialog.BeginInvoke(new Action(() =>
                {
                    save.PerformClick();
                    Descendants(dialog).OfType<UltraTextEditor>().Single().Text = "КБК не соответствует";
                    save.PerformClick();
                }));
                return true;
            });
            Mark(form, "143");
            Reloaded(form, () => Tool(form, "Забраковать").PerformClick());
            Mark(form, "143");
            Tool(form, "Причины браковки").PerformClick();
            timer.Stop();
            // Index 1 is the missing-reason warning, 2 is the rejection protocol and 3 is the
            // reasons list.
            Assert.Equal("Внимание: Не введена причина браковки.", First(dialogs[1]));
            Assert.StartsWith("Протокол браковки: Документы забракованы", dialogs[2]);
            // Protocol lines are tab-separated: number, date, reason.
            Assert.Contains("143\t12.12.2026\tКБК не соответствует", dialogs[2]);
            Assert.StartsWith("Протокол браковки: Причины браковки", dialogs[3]);
            Assert.Contains("143\t12.12.2026\tКБК не соответствует", dialogs[3]);
        }

        /// <summary>
        /// Сервер отвечает ошибкой на сохранение причины браковки (неверный пароль базы): сообщение, форма браковки
        /// остается открытой, и сохранение можно повторить - протокол браковки
        /// </summary>
        private static void BreakReasonRetryScenario(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            Mark(form, "142");
            FormBreakReason reason = null;
            // Lookups are deferred because the reason form exists only once the first step has
            // found it.
            Func<UltraButton> save = () => Descendants(reason).OfType<UltraButton>().Single(b => b.Text == "&Сохранить");
            Func<string, Form> shown = text => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && DialogText(f).StartsWith(text));
            // Modal clicks the tool, then runs the steps in order. Each step returns false while
            // its window or state is not there yet, and true once it has acted.
            Modal(() => Tool(form, "Забраковать").PerformClick(),
                () =>
                {
                    reason = Application.OpenForms.OfType<FormBreakReason>().FirstOrDefault(f => f.Visible);
                    if (reason == null)
                    {
                        return false;
                    }
                    Descendants(reason).OfType<UltraTextEditor>().Single().Text = "Нет подписи";
                    // A wrong password makes the server reject the save.
                    SmartClientSettings.Password = "wrong";
                    reason.BeginInvoke(new Action(() => save().PerformClick()));
                    return true;
                },
                () =>
                {
                    Form error = shown("Ошибка: Ошибка забраковки документов.");
                    if (error == null)
                    {
                        return false;
                    }
                    error.Close();
                    // The password is restored before the retry, so the second save succeeds.
                    SmartClientSettings.Password = "budget";
                    return true;
                },
                () =>
                {
                    // Waits until the save button is enabled again, which shows the form stayed
                    // open and accepts another attempt.
                    if (!save().Enabled)
                    {
                        return false;
                    }
                    reason.BeginInvoke(new Action(() => save().PerformClick()));
                    return true;
                },
                () =>
                {
                    Form protocol = shown("Протокол браковки: Документы забракованы");
                    protocol?.Close();
                    return protocol != null;
                });
        }

        /// <summary>Авторизация после подтверждения: протокол сервисного режима, отметка документа снята</summary>
        private static void ServiceModeScenario(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            var dialogs = new List<string>();
            // The callback handles nothing and returns false, so the dialogs are only recorded.
            System.Windows.Forms.Timer timer = Answer(main, dialogs, dialog => false);
            Mark(form, "144");
            Tool(form, "Авторизовать", "Сервис").PerformClick();
            timer.Stop();
            Assert.Equal("Внимание: Авторизовать отмеченные документы?", First(dialogs[0]));
            Assert.StartsWith("Протокол сервисного режима: Авторизация документов", dialogs[1]);
            Assert.Contains("144\t14.12.2026\tАвторизован", dialogs[1]);
            // After authorization the row's mark is cleared.
            Assert.Equal("False", Row(form, "144").Cells["checked"].Text);
        }

        /// <summary>
        /// Ничего не отмечено и нет активной строки: каждый инструмент просит выбрать документы; отмечен локальный
        /// (несохраненный) документ: признаки и браковка просят сохранить его на сервер
        /// </summary>
        private static void RefusalsScenario(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            var dialogs = new List<string>();
            System.Windows.Forms.Timer timer = Answer(main, dialogs, dialog => false);
            // No active row, so no tool has a current document to fall back on.
            grid.ActiveRow = null;
            Tool(form, "Расставить признаки", SIGNS).PerformClick();
            Tool(form, "Забраковать").PerformClick();
            Tool(form, "Авторизовать", "Сервис").PerformClick();
            // One refusal per tool is expected before the local-document part starts.
            WaitFor(() => dialogs.Count == 3);

            DocumentList list = List(form);
            // локальный документ со своим отрицательным линком
            var local = new Document(list.Schema, "-14001", list);
            local.Init();
            // Required-field checks are turned off so the empty document can be saved locally.
            local.CheckRequiredFields = false;
            local.SaveToLocal();
            Reloaded(form, () => Tool(form, "Обновить").PerformClick());
            // Finds the grid row through the list's link for that row's ListIndex, because the
            // local document has no seeded number.
            grid.Rows.Single(r => list.GetRowLink(r.ListIndex) == local.Link).Cells["checked"].Value = true;
            Tool(form, "Расставить признаки", SIGNS).PerformClick();
            Tool(form, "Причины браковки").PerformClick();
            // Two more refusals, one from the signs tool and one from the rejection reasons tool.
            WaitFor(() => dialogs.Count == 5);
            timer.Stop();
            // The sign tool's text ends with '!', the others with '.', so First keeps different
            // endings.
            Assert.Equal(new[] { "Внимание: Выберите документы!", "Внимание: Выберите документы.", "Внимание: Выберите документы." },
                dialogs.Take(3).Select(First));
            Assert.All(dialogs.Skip(3), d => Assert.StartsWith("Внимание: Предварительно сохраните локальные документы на сервер.", d));
        }

        /// <summary>Отмечает строки документов с номерами numbers</summary>
        private static void Mark(FormDocList form, params string[] numbers)
        {
            foreach (string number in numbers)
            {
                // Sets the checked cell of each numbered row; marks already set stay set.
                Row(form, number).Cells["checked"].Value = true;
            }
        }
    }
}
