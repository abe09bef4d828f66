/*
 * Client-side scenarios that sign and unsign payment orders through the crypto form, and offline
 * documents through the list toolbar, then check the results against the database, the files on
 * disk and SignedCms. Each [Fact] hands the fixture, this type and a scenario name to
 * ClientProcess.Run, and the scenario is a private static method that receives the main form.
 * Modal windows are driven by Modal: the first delegate opens the window, and each later predicate
 * acts through short-circuiting && and reports true only once its window was found and handled.
 * Close, Click and the grid helpers below are the shared vocabulary of those predicates.
 * InstallCertificate must run before any step that is expected to sign, since Refusals shows
 * signing failing without it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// ЭЦП документов (FormCrypto) из списка платёжных поручений: кнопка "ЭЦП" (SignDocuments) для отмеченных
    /// документов 15-1 и 15-2 (линки 15001, 15002); сертификат - в хранилище процесса сценария (makecert, certmgr)
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class SignatureTests
    {
        /// <summary>
        /// Reads back the server-side signatures of both payment orders. Ordering by link_up lets
        /// the test compare the link column as a sequence (15001 then 15002), and an empty result
        /// shows that every signature is gone.
        /// </summary>
        private const string SIGNED = "select link_up, signature from doc_signs where link_up in (15001, 15002) order by link_up";

        /// <summary>Файл автономного документа АД-1 (15101), как в seed.sql</summary>
        private const string OFFLINE = "/tmp/smartbudget-offline/15101.xml";

        private readonly ServedServiceFixture m_server;

        public SignatureTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void CheckedDocumentsAreSignedAndUnsigned()
        {
            // The scenario is named rather than passed as a delegate: Run receives this type and
            // the method name, and the scenario gets the main form as its only argument.
            ClientProcess.Run(m_server, GetType(), nameof(SignAndDelete));
        }

        [Fact]
        public void SigningIsRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(Refusals));
        }

        [Fact]
        public void ClosedWindowIsLeftAloneByItsDeletion()
        {
            ClientProcess.Run(m_server, GetType(), nameof(CloseWhileDeleting));
        }

        [Fact]
        public void OfflineFileIsSignedCheckedAndUnsigned()
        {
            ClientProcess.Run(m_server, GetType(), nameof(OfflineSignCheckUnsign));
        }

        [Fact]
        public void OfflineSigningIsRefused()
        {
            ClientProcess.Run(m_server, GetType(), nameof(OfflineRefusals));
        }

        /// <summary>
        /// Подписать: протокол установки, подписи сохранены на сервере и проверяются по подписанному тексту
        /// документа; Удалить ЭЦП: протокол удаления, подписей нет
        /// </summary>
        private static void SignAndDelete(FormMain main)
        {
            // The thumbprint is kept to prove later that each signature was made with this very
            // certificate.
            string thumbprint = InstallCertificate();
            // Both documents are ticked before the crypto form opens, so its grid must list
            // exactly two rows.
            FormDocList list = OpenWithChecked(main, "Платёжные поручения", "15-1", "15-2");
            FormCrypto crypto = null;
            var reports = new List<string>();
            DataTable texts = null, signed = null, unsigned = null;
            // Step order matters: signing must finish and its report be closed before the signer
            // column is read, and the signed texts and doc_signs rows are captured between the two
            // reports. Each predicate stops at its first false part, so nothing is clicked until
            // the form and its two rows are there.
            Modal(() => Tool(list, "ЭЦП").PerformClick(),
                () => (crypto = Application.OpenForms.OfType<FormCrypto>().SingleOrDefault()) != null && Signers(crypto).Length == 2
                      && Click(crypto, "Подписать"),
                () => Close(reports, "Установка ЭЦП"),
                () => Signers(crypto).All(s => s == "Пользователь бюджета") && (texts = SignInfo(crypto).Tables[1]) != null
                      && (signed = Query(SIGNED)) != null && Click(crypto, "Удалить ЭЦП"),
                () => Close(reports, "Удаление ЭЦП"),
                () => Signers(crypto).All(s => s == "") && (unsigned = Query(SIGNED)) != null && Click(crypto, "Выход"));

            // reports[0] and reports[1] are the joined texts of the two protocol windows, in the
            // order they were closed.
            Assert.Contains("Подписано документов: 2", reports[0]);
            // Exactly one signature row per document, because the sequence must equal both links
            // and nothing more.
            Assert.Equal(new[] { 15001L, 15002L }, signed.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["link_up"])));
            foreach (DataRow row in signed.Rows)
            {
                // Table 1 of the form's sign info holds the text signed for each link; Single
                // fails if a link has none or several.
                string text = (string)texts.Select("link = " + row["link_up"]).Single()["text"];
                Assert.Contains("Номер: 15-", text);
                // With true as the second argument the SignedCms is detached, and the content is
                // supplied here as the UTF-8 bytes of that text, so verification passes only if
                // exactly these bytes in that encoding were signed.
                var cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(text)), true);
                // The signature column stores the CMS message as Base64.
                cms.Decode(Convert.FromBase64String((string)row["signature"]));
                // With true only the signature itself is verified, so the self-signed test
                // certificate needs no trusted chain.
                cms.CheckSignature(true);
                // A signature made with any other certificate fails here, even if it is valid.
                Assert.Equal(thumbprint, cms.SignerInfos[0].Certificate.Thumbprint);
            }
            Assert.Contains("Удалено подписей: 2", reports[1]);
            // After Удалить ЭЦП the same query returns no rows for either document.
            Assert.Equal(0, unsigned.Rows.Count);
        }

        /// <summary>
        /// Ничего не отмечено - сообщение; нет сертификата - ошибка подписи; локальная копия документа и
        /// пользователь, который не подписывает (NASTR_USE_EDS), - кнопка "Подписать" недоступна
        /// </summary>
        private static void Refusals(FormMain main)
        {
            // With no numbers nothing is ticked, so pressing ЭЦП only brings up the warning.
            FormDocList list = OpenWithChecked(main, "Платёжные поручения");
            var messages = new List<string>();
            Modal(() => Tool(list, "ЭЦП").PerformClick(), () => Close(messages, "Внимание"));
            Assert.Equal("Отметьте документы для подписания.", messages[0]);

            // A fresh list with one ticked document. No certificate is installed in this scenario,
            // so signing ends with the server-side error about a missing key identifier.
            list = OpenWithChecked(main, "Платёжные поручения", "15-1");
            FormCrypto crypto = null;
            Modal(() => Tool(list, "ЭЦП").PerformClick(),
                () => (crypto = Application.OpenForms.OfType<FormCrypto>().SingleOrDefault()) != null && Signers(crypto).Length == 1
                      && Click(crypto, "Подписать"),
                () => Close(messages, "Внимание"),
                () => Click(crypto, "Выход"));
            // messages keeps growing across the scenario, so indexes 0, 1 and 2 follow the order
            // of the refusals.
            Assert.Equal("Ошибка установки ЭЦП на сервере : Не задан идентификатор ключа.", messages[1]);

            // A cached copy of document 15001 of this type makes the ticked 15-1 count as local.
            var local = new Document(new DocumentSchema("DOCUMENTS_0401060"), "15001", null);
            ObjectManager.SaveAsObjectCache(local, new DataSet());
            bool[] enabled = null;
            // Here the warning comes before the crypto form, so Close is the first step. The form
            // still opens, and its button states are recorded before Выход.
            Modal(() => Tool(list, "ЭЦП").PerformClick(),
                () => Close(messages, "Внимание"),
                () => (crypto = Application.OpenForms.OfType<FormCrypto>().Single()) != null && (enabled = SignDelete(crypto)) != null && Click(crypto, "Выход"));
            // The cached copy is removed right away, so the next step sees 15-1 as an ordinary
            // document again.
            ObjectManager.DeleteFromCache(local);
            Assert.StartsWith("Попытка подписания документа(ов) запрещенного(ых) к подписыванию. Документ 15001 локальный", messages[2]);
            // Order is Подписать, then Удалить ЭЦП: signing is disabled while deletion stays
            // available.
            Assert.Equal(new[] { false, true }, enabled);

            // Later calls run as user nosign, and the same list is reused.
            SmartClientSettings.UserName = SmartClientSettings.Password = "nosign";
            Modal(() => Tool(list, "ЭЦП").PerformClick(),
                () => (crypto = Application.OpenForms.OfType<FormCrypto>().SingleOrDefault()) != null && Signers(crypto).Length == 1
                      && (enabled = SignDelete(crypto)) != null && Click(crypto, "Выход"));
            // For this user Подписать is disabled too, although the document is no longer local.
            Assert.Equal(new[] { false, true }, enabled);
            // No fourth message: the nosign case disables the button without any warning.
            Assert.Equal(3, messages.Count);
        }

        /// <summary>Окно ЭЦП закрыто, пока удаляются подписи: после закрытия не показывается ни протокол, ни сообщение</summary>
        private static void CloseWhileDeleting(FormMain main)
        {
            FormDocList list = OpenWithChecked(main, "Платёжные поручения", "15-1");
            FormCrypto crypto = null;
            BackgroundWorker worker = null;
            // Удалить ЭЦП starts the form's private BackgroundWorker. It is read by reflection
            // after that click and before Выход, so the test can still wait on it once the form is
            // closed. If the field is null, the predicate fails before Выход is clicked.
            Modal(() => Tool(list, "ЭЦП").PerformClick(),
                () => (crypto = Application.OpenForms.OfType<FormCrypto>().SingleOrDefault()) != null && Signers(crypto).Length == 1
                      && Click(crypto, "Удалить ЭЦП") && (worker = (BackgroundWorker)typeof(FormCrypto).GetField("m_currentWorker",
                          BindingFlags.NonPublic | BindingFlags.Instance).GetValue(crypto)) != null && Click(crypto, "Выход"));
            var dialogs = new List<string>();
            // From here on, dialogs collects what WatchDialogs reports about windows after the
            // close, and the timer runs until the worker stops.
            Timer timer = WatchDialogs(main, dialogs, f => false);
            // Waiting on IsBusy covers the worker's completion, the point where a protocol or a
            // message could appear.
            WaitFor(() => !worker.IsBusy);
            timer.Stop();
            // An empty list shows that the finished deletion opened nothing for the closed form.
            Assert.Empty(dialogs);
        }

        /// <summary>
        /// Автономный документ АД-1 (файл OFFLINE), пользователь signer: "Просмотр" отдает файл программе рабочего стола
        /// (xdg-open здесь - сценарий, записывающий свой аргумент); "Подписать" - протокол, рядом .p7s с содержимым файла,
        /// сам файл удален, в списке одна подпись и статус; "Проверить ЭЦП" - подпись верна, а после изменения файла
        /// неверна; "Снять ЭЦП" возвращает файл; "Последний протокол" показывает протокол снятия
        /// </summary>
        private static void OfflineSignCheckUnsign(FormMain main)
        {
            // The certificate comes first; the switch to user signer happens only before the list
            // opens.
            string thumbprint = InstallCertificate();
            byte[] content = Encoding.UTF8.GetBytes("<Сведения период=\"11.2026\"><Сумма>125000.00</Сумма></Сведения>");
            Directory.CreateDirectory(Path.GetDirectoryName(OFFLINE));
            // A .p7s left by an earlier run is removed, so the signed file read later comes from
            // this run. The source file is then written with known bytes.
            File.Delete(OFFLINE + ".p7s");
            File.WriteAllBytes(OFFLINE, content);
            // A private bin directory gets a shell script named xdg-open that writes its first
            // argument to the file opened beside it.
            string bin = Path.Combine(Path.GetTempPath(), "bin"), opened = Path.Combine(bin, "opened");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/opened\"\n");
            RunTool("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"");
            // With bin first in PATH, this process and its children find the script before any
            // system xdg-open.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            SmartClientSettings.UserName = SmartClientSettings.Password = "signer";
            FormDocList list = OpenWithChecked(main, "Автономные документы", "АД-1");
            Tool(list, "Просмотр").PerformClick();
            // Просмотр can return before the script runs, so the test polls until opened holds a
            // non-blank path.
            WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Trim().Length > 0);
            Assert.Equal(OFFLINE, File.ReadAllText(opened).Trim());

            var reports = new List<string>();
            // Signing АД-1 needs one modal step: closing the signing protocol.
            Modal(() => Tool(list, "Подписать").PerformClick(), () => Close(reports, "Протокол подписывания"));
            Assert.Contains("Наложена ЭЦП, сертификат 'Test Signer'. Установлен признак готовности к отправке.", reports[0]);
            // Signing replaces the XML with its .p7s, so the original file no longer exists.
            Assert.False(File.Exists(OFFLINE));
            byte[] signed = File.ReadAllBytes(OFFLINE + ".p7s");
            var cms = new SignedCms();
            // The default SignedCms expects attached content, which is taken from the decoded
            // message itself.
            cms.Decode(signed);
            cms.CheckSignature(true);
            // The embedded content must equal the original bytes exactly.
            Assert.Equal(content, cms.ContentInfo.Content);
            Assert.Equal(thumbprint, cms.SignerInfos[0].Certificate.Thumbprint);

            // After the refresh the grid is polled until row АД-1 shows one signature, because the
            // click can return before the rows are reloaded.
            Tool(list, "Обновить").PerformClick();
            UltraGridRow row = null;
            WaitFor(() => (row = Grid(list).Rows.SingleOrDefault(r => r.Cells["number"].Text == "АД-1")) != null
                          && row.Cells["sig_count"].Text == "1");
            Assert.Equal(new[] { "Готов к отправке", OFFLINE + ".p7s" }, new[] { row.Cells["status"].Text, row.Cells["file_name"].Text });
            row.Cells["checked"].Value = true;
            Modal(() => Tool(list, "Проверить ЭЦП").PerformClick(), () => Close(reports, "Результат проверки"));
            Assert.Contains("Все наложенные подписи верны.", reports[1]);

            // The tampering works on a copy, so the untouched signed bytes can be written back
            // later.
            byte[] changed = (byte[])signed.Clone();
            // Code page 28591 maps each byte to one character, so the string index of the ASCII
            // digits 125000 is also their byte offset in the message. Its first digit becomes 9,
            // for example 125000 turns into 925000 inside the embedded content, while the
            // signature bytes stay as they were.
            changed[Encoding.GetEncoding(28591).GetString(signed).IndexOf("125000", StringComparison.Ordinal)] = (byte)'9';
            File.WriteAllBytes(OFFLINE + ".p7s", changed);
            Modal(() => Tool(list, "Проверить ЭЦП").PerformClick(), () => Close(reports, "Результат проверки"));
            // The content no longer matches what was signed, so the level-1 signature is reported
            // invalid.
            Assert.Contains("При проверке подписи уровня 1 произошла ошибка. Подпись неверна.", reports[2]);

            // The original .p7s is written back, so unsigning starts from a valid signature.
            File.WriteAllBytes(OFFLINE + ".p7s", signed);
            Modal(() => Tool(list, "Снять ЭЦП").PerformClick(), () => Close(reports, "Результат снятия подписи"));
            Assert.Contains("ЭЦП  уровня 1 снята.", reports[3]);
            // Unsigning restores the original file byte for byte and removes the .p7s.
            Assert.Equal(content, File.ReadAllBytes(OFFLINE));
            Assert.False(File.Exists(OFFLINE + ".p7s"));
            // The last-protocol window must repeat the unsign report word for word.
            Modal(() => Tool(list, "Последний протокол").PerformClick(), () => Close(reports, "Протокол"));
            Assert.Equal(reports[3], reports[4]);
            // The restored source file is removed, so the next run starts from the bytes it writes
            // itself.
            File.Delete(OFFLINE);
        }

        /// <summary>
        /// Автономные документы: ничего не отмечено и нет текущей строки - ничего не происходит; у пользователя budget
        /// не задан сертификат; у signer его нет в хранилище; с сертификатом - протокол: АД-2 (одна подпись) требует
        /// второго уровня, которого у signer нет, АД-3 уже подписан двумя подписями
        /// </summary>
        private static void OfflineRefusals(FormMain main)
        {
            // One .p7s suffix per signature level, the same naming that signing gives АД-1's file.
            string[] files = { "/tmp/smartbudget-offline/15102.xml.p7s", "/tmp/smartbudget-offline/15103.xml.p7s.p7s" };
            Directory.CreateDirectory(Path.GetDirectoryName(files[0]));
            Array.ForEach(files, f => File.WriteAllText(f, "-"));
            FormDocList list = OpenWithChecked(main, "Автономные документы");
            // With no ticks and no active row, Подписать has nothing to act on. It is clicked
            // outside Modal because no window is expected.
            Grid(list).ActiveRow = null;
            Tool(list, "Подписать").PerformClick();

            list = OpenWithChecked(main, "Автономные документы", "АД-2", "АД-3");
            var messages = new List<string>();
            // The first try runs as the scenario's starting user. Each try adds one message, so
            // the order of the three tries fixes messages[0], [1] and [2].
            Modal(() => Tool(list, "Подписать").PerformClick(), () => Close(messages, "Ошибка"));
            // signer has no certificate in the store yet, which gives the second error.
            SmartClientSettings.UserName = SmartClientSettings.Password = "signer";
            Modal(() => Tool(list, "Подписать").PerformClick(), () => Close(messages, "Ошибка"));
            // Only now is the certificate installed, so the third try reaches the per-document
            // checks and ends with a protocol.
            InstallCertificate();
            Modal(() => Tool(list, "Подписать").PerformClick(), () => Close(messages, "Протокол подписывания"));
            // The files are removed before the assertions, so a failing assertion leaves none
            // behind.
            Array.ForEach(files, File.Delete);

            // Trim drops the whitespace around the message texts; only the first two messages are
            // compared exactly.
            Assert.Equal(new[] { "Не задан сертификат для подписывания.", "Ошибка получения сертификата." }, messages.Take(2).Select(m => m.Trim()));
            // One protocol reports on both documents: АД-2 lacks the second level, and АД-3 needs
            // no more signatures.
            Assert.Contains("Пользователь не имеет 2 уровня подписи.", messages[2]);
            Assert.Contains("Документ уже подписан необходимым количеством подписей.", messages[2]);
        }

        /// <summary>Сертификат с закрытым ключом в хранилище пользователя, как в README; его отпечаток</summary>
        private static string InstallCertificate()
        {
            // The key file goes to the temp directory, and its PKCS#12 password is test for both
            // makecert and certmgr.
            string pfx = Path.Combine(Path.GetTempPath(), "signer.pfx");
            // -r makes the certificate self-signed with subject CN=Test Signer, the name the
            // offline protocol shows, and -sky signature gives it a signing key.
            RunTool("makecert", "-r -n \"CN=Test Signer\" -sky signature -eku 1.3.6.1.5.5.7.3.4 -p12 \"" + pfx + "\" test");
            // -c targets the current user's store and My is the personal store. The certificate is
            // added here and its private key imported by the next call; signing needs both.
            RunTool("certmgr", "-add -c -p test My \"" + pfx + "\"");
            RunTool("certmgr", "-importKey -c -p test My \"" + pfx + "\"");
            // The thumbprint is read from the same pfx, so it matches the certificate placed in
            // the store.
            return new X509Certificate2(pfx, "test").Thumbprint;
        }

        private static void RunTool(string file, string arguments)
        {
            // UseShellExecute must be false for the output to be redirected.
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Output is read to the end before WaitForExit, otherwise a full pipe buffer could
                // keep the tool from exiting.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A non-zero exit fails the test with the tool's standard output as the message;
                // standard error is not captured.
                Assert.True(process.ExitCode == 0, output);
            }
        }

        /// <summary>Список узла навигатора node с отметками у документов с номерами numbers</summary>
        private static FormDocList OpenWithChecked(FormMain main, string node, params string[] numbers)
        {
            FormDocList list = OpenFromNavigator(main, node);
            // Rows are matched by the exact text of number. With no numbers nothing is ticked, and
            // numbers missing from the grid are ignored.
            foreach (UltraGridRow row in Grid(list).Rows.Where(r => numbers.Contains(r.Cells["number"].Text)))
            {
                row.Cells["checked"].Value = true;
            }
            return list;
        }

        /// <summary>Закрывает открытое окно (протокол FormPrint или сообщение) с заголовком title; его текст - в texts</summary>
        private static bool Close(List<string> texts, string title)
        {
            // Matches the exact caption; if several such windows are open, the first one is taken.
            Form form = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Text == title);
            // false tells the calling predicate that the window is not there yet.
            if (form == null)
            {
                return false;
            }
            // A protocol (FormPrint) is read as the texts of all its controls joined by spaces,
            // which is why assertions on it use Contains; any other window gives its message text.
            texts.Add(form is FormPrint ? string.Join(" ", Descendants(form).Select(c => c.Text)) : MessageText(form));
            form.Close();
            return true;
        }

        private static bool Click(Form form, string text)
        {
            // Always returns true, so a click can be chained with && inside Modal predicates.
            Button(form, text).PerformClick();
            return true;
        }

        /// <summary>Кто подписал документы (строки грида ЭЦП)</summary>
        private static string[] Signers(FormCrypto crypto)
        {
            // One entry per grid row; an unsigned row gives an empty string, as SignAndDelete
            // checks after deletion.
            return Grid(crypto).Rows.Select(r => r.Cells["signer"].Text).ToArray();
        }

        private static bool[] SignDelete(FormCrypto crypto)
        {
            // The result order is fixed: Подписать first, then Удалить ЭЦП.
            return new[] { "Подписать", "Удалить ЭЦП" }.Select(t => Button(crypto, t).Enabled).ToArray();
        }

        private static DataSet SignInfo(FormCrypto crypto)
        {
            // The private field is read by reflection, so renaming it breaks this helper at run
            // time rather than at compile time.
            return (DataSet)typeof(FormCrypto).GetField("m_signInfoDataSet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(crypto);
        }

        private static DataTable Query(string sql)
        {
            // global:: reaches the root KSCommon namespace, which the nested KSCommon namespace
            // imported above would otherwise shadow. D holds a DataSet, and only its first table
            // is returned.
            return ((DataSet)((global::KSCommon.Services.ServerQueryResult)CommonUtils.GetDataSet(sql)).D).Tables[0];
        }
    }
}
