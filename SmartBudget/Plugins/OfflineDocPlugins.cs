/*
 * Drives offline signing and signature checks of document files, and holds several small document
 * plugin helpers. SignOffDoc loads each selected document's fields into m_paths and starts two
 * background jobs in turn. prepareDataWork checks the files and sign levels on the service,
 * prepareDataComplete picks a certificate, and filesSignWork signs each file, saves the signature
 * and deletes the original. The rows are then rendered as an HTML protocol, which is kept for
 * LastOffDocSign. CheckOffDocSign verifies or removes signatures through VerifyFile, and the
 * remaining classes wrap save calls, load sums through a stored procedure, set defaults for
 * "other" accounts, and merge rows by their ACCOUNT2/CORR2 key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Scripts;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSCore;
using KSCommon.Services;
using KSCrypto;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinGrid.ExcelExport;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class OfflineDocPlugins
    {
        /// <summary>
        /// HTML of the last protocol built by GetAutonomSignHtml. It stays empty until a signing or
        /// check run finishes, and LastOffDocSign shows nothing while it is empty.
        /// </summary>
        private static string m_autonomProtocol = "";
        /// <summary>
        /// Fills m_paths with one string array per link, which the rest of the class reads by
        /// position: 0 link, 1 squery_object, 2 sig_count, 3 sig_names, 4 status, 5 date, 6
        /// date_exec, 7 doc_name, 8 name_bp, 9 file_name. Index 4 is overwritten with the per-file
        /// result text, and the last element is used as the file path.
        /// </summary>
        private static void InitPaths(DocumentList docList, string[] docLinks)
        {
            m_paths = PluginUtils.GetListFieldsValues(docList, docLinks, new string[] { "link", "squery_object",
				"sig_count", "sig_names", "status", "date", "date_exec", "doc_name", "name_bp", "file_name" });
        }

		/// <summary>
		/// Подписывание документов
		/// </summary>
        protected static object SignOffDoc(string selectedLinks, DocumentList docList)
        {
            // selectedLinks is a comma-separated list of links, for example "12,15" gives two
            // links. An empty list does nothing, and the method always returns null.
            if (Misc.IsStringEmpty(selectedLinks))
                return null;
            string[] links = selectedLinks.Split(',');
            // m_paths is static, so each run replaces the rows of the previous run.
            InitPaths(docList, links);

            if (m_paths == null || m_paths.Length == 0)
            {
				ClientLogger.Error("Не найдены файлы по указанным линкам.");
                return null;
            }

            // The worker receives m_paths itself. Statuses it writes into a row's index 4
            // therefore land in the same arrays the protocol is built from later, including rows
            // it rejects.
            m_messageForm = new FormMessage("Ждите", "Получение данных");
			// prepareDataWork and prepareDataComplete take DoWorkEventArgs and
			// RunWorkerCompletedEventArgs, so they act as background-worker work and completion
			// handlers. The modal form stays open until prepareDataComplete closes it.
			Utils.StartToWork(prepareDataWork, prepareDataComplete, m_paths);
			m_messageForm.ShowDialog();

			return null;
        }

        /// <summary>
        /// Wait dialog shared by both background stages. Each completion handler closes it before
        /// the next stage or the protocol is shown.
        /// </summary>
        private static FormMessage m_messageForm = null;

		/// <summary>
		/// Rows built by InitPaths, laid out as described there. The same arrays are passed to the
		/// workers and later printed in the protocol.
		/// </summary>
		private static string[][] m_paths = null;

		/// <summary>
		/// Подготовка потока к выполнению тяжелой работы
		/// </summary>
		static void prepareDataWork(object sender, DoWorkEventArgs e)
		{
			// Filters rows that can be signed now. A row passes only if its file exists, the
			// service reports a numeric sign level for its squery_object, the document has fewer
			// signatures than that level, and the user holds the next level. A rejected row gets
			// its reason in index 4 and is skipped.
			try
			{
                string[][] paths = (string[][])e.Argument;
				List<string[]> goodPaths = new List<string[]>();

                // A failure to get the service throws and reaches the catch below, so no row is
                // checked at all.
                ServerGetResult res = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!res.S)
                    throw new Exception(res.L);
                foreach(string[] curPath in paths)
                {
                    // The last field, file_name, is the local file path. It is trimmed because the
                    // value may carry padding.
                    string path = curPath[curPath.Length - 1].Trim();

                    if (!File.Exists(path))
                    {
                        curPath[4] = "Файл не найден.";
                        continue;
                    }

                    // Определяем возможный уровень подписывания
                    ServerQueryResult qres = res.Service.GetSignLevel(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString,
                        curPath[1]);
                    if (!qres.S)
                    {
                        curPath[4] = String.Format("Ошибка подписывания. {0}", qres.U);
                        continue;
                    }
                    
                    int maxSignLevel;
                    // qres.D must be a string holding an integer. A non-string or non-numeric
                    // value rejects the row.
                    if (!int.TryParse(qres.D as string ?? string.Empty, out maxSignLevel))
                    {
                        ClientLogger.Error("Не удалось определить уровень подписывания.");
                        curPath[4] = "Ошибка подписывания.";
                        continue;
                    }

                    // Определяем текущий уровень подписывания
                    int curSignLevel;
                    // An empty or non-numeric sig_count counts as no signatures yet.
                    if (Misc.IsStringEmpty(curPath[2]) || !int.TryParse(curPath[2], out curSignLevel))
                        curSignLevel = 0;

                    // For example, with a maximum level of 2, a document with 2 signatures is
                    // rejected here, while one with 1 signature goes on to check level 2.
                    if (curSignLevel >= maxSignLevel)
                    {
                        ClientLogger.Error("Документ уже подписан необходимым количеством подписей.");
                        curPath[4] = "Документ уже подписан необходимым количеством подписей.";
                        continue;
                    }

                    // Asks the service whether the current user may apply the next level,
                    // curSignLevel + 1.
                    qres = res.Service.CheckSignLevel(SmartClientSettings.ConnectionString, curSignLevel + 1);
                    if (!qres.S)
                    {
                        ClientLogger.Error(String.Format("Ошибка проверки на сервисе. {0}", qres.L));
                        curPath[4] = String.Format("Пользователь не имеет {0} уровня подписи.",
                            curSignLevel + 1);
                        continue;
                    }
                    // On success qres.D is cast to bool. false means the service refused this
                    // level, and the row keeps the service message.
                    if (!(bool)qres.D)
                    {
                        curPath[4] = String.Format("Ошибка подписывания. {0}", qres.U);
                        continue;
                    }

                    goodPaths.Add(curPath);
                }

                // The result layout is [0] accepted rows, [1] the crypto settings result, and [2]
                // an empty slot that prepareDataComplete fills with the selected certificate.
                e.Result = new object[]
				{
					goodPaths.ToArray(),
					CryptoSettings.GetCryptoSettings(),
					null
				};
			}
			catch(Exception err)
			{
                ClientLogger.Error("Ошибка получения данных. ", err);
                // On failure slot 0 is null and slot 1 carries the error result, which
                // prepareDataComplete reports before stopping.
                e.Result = new object[]
				{
					null,
					ServiceWrapper.GetResultObject(null, err),
					null
				};
			}
		}

		/// <summary>
		/// Подготовка потока выполнена
		/// </summary>
        static void prepareDataComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			// Runs after prepareDataWork. It closes the wait form, stops on an error result,
			// requires a certificate ID and lets the crypto component select the certificate, then
			// starts the signing stage.
			if (m_messageForm != null)
			{
				m_messageForm.Hide();
				m_messageForm.Close();
			}

			object[] result = (object[])e.Result;
			// Returns early when CommonUtils.ShowErrMsg reports slot 1 as an error, so a failed
			// preparation never reaches the certificate step.
			if (CommonUtils.ShowErrMsg(result[1] as ServerResult, "Ошибка получения данных."))
				return;
            
            // Slot 1 holds a ServerQueryResult whose D is the CryptoSettings object returned by
            // CryptoSettings.GetCryptoSettings.
            CryptoSettings cryptoSettings = (CryptoSettings)((ServerQueryResult)result[1]).D;
            if (Misc.IsStringEmpty(cryptoSettings.CertID))
            {
                ClientLogger.Error("Не задан сертификат для подписывания.");
                MessageBox.Show("Не задан сертификат для подписывания. ",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                CDigSigClass crypto = new CDigSigClass();
                string cert = crypto.SelectCertificate(cryptoSettings.CertID);
                // Rewrites slots 1 and 2 so that filesSignWork receives [accepted rows, settings,
                // certificate string].
                result[1] = cryptoSettings;
                result[2] = cert;
            }
            catch (Exception err)
            {
                ClientLogger.Error("Ошибка получения сертификата. ", err);
                MessageBox.Show("Ошибка получения сертификата. ", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

			// A second wait form replaces the first one, which was closed above.
			m_messageForm = new FormMessage("Ждите", "Подписывание данных");
			Utils.StartToWork(filesSignWork, filesSignComplete, result);
			m_messageForm.ShowDialog();
		}

        static void filesSignWork(object sender, DoWorkEventArgs e)
		{
            // Signs each accepted row's file. No e.Result is set on success, because
            // filesSignComplete reads only the shared row arrays through the protocol.
            try
			{
                ServerGetResult res = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!res.S)
                    throw new Exception(res.L);

                object[] args = (object[])e.Argument;
				string[][] paths = (string[][])args[0];
                CryptoSettings cryptoSettings = (CryptoSettings)args[1];

                CDigSigClass crypto = new CDigSigClass();

				foreach (string[] curPath in paths)
				{
					string path = curPath[curPath.Length - 1].Trim();

                    int signCount;
                    // Same sig_count rule as in prepareDataWork: an empty or non-numeric value
                    // counts as 0.
                    if (Misc.IsStringEmpty(curPath[2]) || !int.TryParse(curPath[2], out signCount))
                        signCount = 0;

                    // вначале проверим ранее наложенные подписи
                    if (signCount > 0)
                    {
                        // With decrypt false, VerifyFile checks a copy of the file, so the
                        // existing signatures are validated without touching the file about to be
                        // signed.
                        string s = VerifyFile("Ошибка подписывания.", res.Service, path, false);
                        if (!Misc.IsStringEmpty(s))
                        {
                            curPath[4] = s;
                            continue;
                        }
                    }

                    string outFile;
                    try
                    {
                        // The signed output is taken to be path + ".p7s". For example, "a.xml"
                        // becomes "a.xml.p7s" and signCount goes from 0 to 1. The count is raised
                        // only after SignFile returns without throwing.
                        crypto.SignFile(path, (string)args[2]);
                        outFile = path + ".p7s";
                        signCount++;
                    }
                    catch (System.Runtime.InteropServices.COMException x)
                    {
                        // A COM failure is reported with the crypto component's own last error
                        // text. Any other exception gets the generic message below.
                        string err = crypto.GetLastError();
                        ClientLogger.Error(String.Format("Ошибка подписывания. {0}", err), x);
                        curPath[4] = String.Format("Ошибка подписывания. {0}", err);
                        continue;
                    }
                    catch (System.Exception err)
                    {
                        ClientLogger.Error("Ошибка подписывания. ", err);
                        curPath[4] = "Ошибка подписывания. ";
                        continue;
                    }

                    // sig_names is a comma-separated list of certificate IDs. "" becomes "ID1",
                    // and "ID1" becomes "ID1,ID2".
                    if (Misc.IsStringEmpty(curPath[3]))
                        curPath[3] = cryptoSettings.CertID;
                    else
                        curPath[3] += String.Format(",{0}", cryptoSettings.CertID);

                    try
                    {
                        // Sends the new signature count, the updated name list, the document link
                        // (index 0) and the signed file path to the service.
                        ServerQueryResult qres = res.Service.SaveAuttonomSign(SmartClientSettings.ConnectionString,
                            signCount.ToString(), curPath[3], curPath[0], outFile);
                        if (!qres.S)
                            throw new Exception(qres.L);
                    }
                    catch (Exception err)
                    {
                        ClientLogger.Error("Ошибка сохранения подписи. ", err);
                        curPath[4] = "Ошибка подписывания. ";
                        // If the service does not store the signature, the new .p7s file is
                        // removed and the original stays in place, so the row can be signed again
                        // later.
                        File.Delete(outFile);
                        continue;
                    }


                    curPath[4] = String.Format("Наложена ЭЦП, сертификат '{0}'. Установлен признак готовности к отправке.",
                        cryptoSettings.CertID);

                    // The unsigned original is deleted only after the signature has been saved on
                    // the service.
                    File.Delete(path);
				}
			}
			catch(Exception err)
			{
                ClientLogger.Error("Ошибка подписания файлов. ", err);
				// A failure here, such as no service, aborts all remaining rows. Rows not yet
				// reached keep whatever status they had.
				e.Result = null;
			}
		}

		/// <summary>
		/// Подписывание заверщено
		/// </summary>
		static void filesSignComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			// Closes the wait form and shows the protocol, which lists every row from m_paths,
			// including those rejected in prepareDataWork.
			if (m_messageForm != null)
			{
				m_messageForm.Hide();
				m_messageForm.Close();
			}

            using (FormPrint printForm = new FormPrint(GetAutonomSignHtml("Результат подписывания"), false))
            {
                printForm.Text = "Протокол подписывания";
                printForm.ShowDialog();
            }
        }

        private static string GetAutonomSignHtml(string header)
        {
            // Builds the protocol HTML from m_paths and stores it in m_autonomProtocol, so
            // LastOffDocSign can show it again.
            StringBuilder sb = new StringBuilder("<HTML><HEAD>" +
                "<STYLE type=\"text/css\">.myClass {" +
                "font-family: 'Arial',sans-serif; " +
				"font-size: 9pt; " +
				"color:black}" +
				"</STYLE></HEAD><BODY>");

            sb.AppendFormat(@"<P class=myClass><B><LEFT>{0}</LEFT></B></P>", header);

            // These six headers line up with row indexes 4 to 9: status, date, date_exec,
            // doc_name, name_bp and file_name.
            String[] cols = new String[]{ "Результат", "Дата", "Дата выгрузки", "Наименование",
				"Наименование бюджетополучателя", "Файл" };
            
            sb.AppendFormat(@"<TABLE class=myClass border=1 frame=border><COLGROUP span=""{0}"" width=""0*"">",
                cols.Length);
            sb.Append("<TR>");
			foreach (string s in cols)
				sb.AppendFormat("<TH NOWRAP class=myClass>{0}", s);
            sb.Append("</TR>");

            foreach (string[] curPath in m_paths)
			{
                sb.Append("<TR>");
				// Starts at index 4, so the link, squery_object, sig_count and sig_names fields
				// are not printed.
				for (int i = 4; i < curPath.Length; i++)
					sb.AppendFormat("<TD>{0}</TD>", curPath[i]);
			    sb.Append("</TR>");
			}
			
            // The assignment both caches the HTML and returns it.
            return m_autonomProtocol = sb.Append("</TABLE></BODY></HTML>").ToString();
        }
		
        private static string VerifyFile(string errMess, KSSmartService serv, string path, bool decrypt)
		{
            // Returns "" on success or an error text beginning with errMess. It first reads the
            // revocation-list setting from the service and uses the number before the first '#' as
            // hours: "24#x" gives 24, and a non-numeric value gives 1.
            int hours;
            try
            {
                ServerQueryResult qres = serv.CheckRevocationList(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString);
                if (!qres.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при получении настройки. {0}", qres.L));
                    // A service or read failure stops here and counts as a failed verification,
                    // without calling the crypto component.
                    return errMess;
                }
                string value = (string)qres.D;
                value = value.Split('#')[0];
                if (!int.TryParse(value, out hours))
                    hours = 1;
            }
            catch (Exception err)
            {
                ClientLogger.Error("Ошибка получения настройки. ", err);
                return errMess;
            }

            CDigSigClass crypto = new CDigSigClass();

            try
            {
                // With decrypt false, verification runs on a copy under a unique name, so the file
                // at path is left as it is. With true, path itself is passed to crypto.VerifyFile.
                string file = path;
				if (!decrypt)
                {
                    file = Utils.GetUniqueFileName(path);
                    File.Copy(path, file);
                }
                crypto.VerifyFile(file, hours);
            }
            catch (System.Runtime.InteropServices.COMException x)
			{
				// For COM errors the crypto component's last error text is appended to errMess,
				// both in the log and in the returned message.
				string err = crypto.GetLastError();
                ClientLogger.Error(errMess + err, x);
				return errMess + err;
			}
			catch(Exception err)
			{
                ClientLogger.Error(errMess, err);
				return errMess;
			}

            return "";
        }

        protected static object CheckOffDocSign(string selectedLinks, DocumentList docList, bool unsignMode)
        {
            // Runs synchronously, with no background worker. In unsign mode only the outermost
            // signature layer is processed, while check mode walks every layer. The outcome for
            // each row is written to index 4 and shown as a protocol.
            try
            {
                if (Misc.IsStringEmpty(selectedLinks))
                    return null;
                string[] links = selectedLinks.Split(',');
                InitPaths(docList, links);

                if (m_paths == null || m_paths.Length == 0)
                {
                    ClientLogger.Error("Не найдены файлы по указанным линкам.");
                    return null;
                }

                ServerGetResult res = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                foreach (string[] curPath in m_paths)
                {
                    string path = curPath[curPath.Length - 1];
                    if (!File.Exists(path))
                    {
                        curPath[4] = String.Format("Файл {0} не найден.", path);
                        continue;
                    }

                    int signCount;
                    // A non-numeric sig_count counts as 0, and such a row is reported as not
                    // signed.
                    if (!int.TryParse(curPath[2], out signCount))
                        signCount = 0;
                    if (signCount == 0)
                    {
                        curPath[4] = String.Format("Файл {0} не подписан.", path);
                        continue;
                    }

                    // Counts "p7s" occurrences in the path to match the signature layers.
                    // "a.xml.p7s.p7s" splits into three pieces, giving 2, which must equal
                    // sig_count.
                    string[] pieces = Regex.Split(path, "p7s");
                    if ((pieces.Length - 1) != signCount)
                    {
                        curPath[4] = String.Format("Файл {0} не соотвествует указанному числу подписей {1}", path, signCount);
                        continue;
                    }

                    // A service failure is thrown only once a row has passed the file checks, and
                    // it aborts the whole run through the catch below.
                    if (!res.S)
                        throw new Exception(String.Format("Ошибка на сервисе. {0}", res.L)); 
                    int i;
                    // Goes from the outermost layer inward, dropping the last four characters
                    // (".p7s") after each success. With signCount 2, "a.xml.p7s.p7s" is checked
                    // and then "a.xml.p7s". A failure breaks with i still above 0, so the row
                    // keeps the error text.
                    for (i = signCount; i > 0; i--)
                    {
                        string err;
                        if (unsignMode)
                            err = String.Format("При снятии подписи уровня {0} произошла ошибка. ", i);
                        else
                            err = String.Format("При проверке подписи уровня {0} произошла ошибка. ", i);
                        string s = VerifyFile(err, res.Service, path, unsignMode);
                        if (!Misc.IsStringEmpty(s))
                        {
                            curPath[4] = s;
                            break;
                        }
                        path = path.Substring(0, path.Length - 4);
                        if (unsignMode)
                        {
                            // Setting i to 0 before leaving marks the single processed layer as
                            // done, so the success message below is written.
                            i = 0;
                            break;
                        }
                    }
                    // i reaches 0 only when the loop ran to the end or unsign mode forced it
                    // there. Rows that broke on an error keep their message.
                    if (i == 0)
                        curPath[4] = unsignMode ? String.Format("ЭЦП  уровня {0} снята.", signCount) : "Все наложенные подписи верны.";
                }

                // The header text doubles as the protocol's heading and the window title.
                string tHeader = unsignMode ? "Результат снятия подписи" : "Результат проверки";
                using (FormPrint printForm = new FormPrint(GetAutonomSignHtml(tHeader), false))
                {
                    printForm.Text = tHeader;
                    printForm.ShowDialog();
                }
            }
            catch (Exception err)
            {
                // Any exception, including the service failure above, ends the whole run with a
                // message box and no protocol.
                ClientLogger.Error("Ошибка проверки подписи. ", err);
                MessageBox.Show("Ошибка проверки подписи.", "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                
            }
            return null;
        }

        public static object LastOffDocSign(string selectedLinks)
        {
            // Shows the protocol from the last signing or check run. selectedLinks is not read.
            if (Misc.IsStringEmpty(m_autonomProtocol))
                return null;
            using (FormPrint printForm = new FormPrint(m_autonomProtocol, false))
            {
                printForm.Text = "Протокол";
                printForm.ShowDialog();
            }
            return null;
        }
    }

    /// <summary>
    /// Сохранить документ с проверками 
    /// </summary>
    public class AddDocSaveExBase
    {
        /// <summary>
        /// Forwards the arguments to Document.AddDocSaveEx and returns its result.
        /// </summary>
        protected static object Exec(Document doc, object[] args)
        {
            return doc.AddDocSaveEx(args);
        }
    }

    /// <summary>
    /// Сохранить документ 
    /// </summary>
    public class AddDocSaveBase
    {
        /// <summary>
        /// Forwards the arguments to Document.AddDocSave and returns its result.
        /// </summary>
        protected static object Exec(Document doc, object[] args)
        {
            return doc.AddDocSave(args);
        }
    }

    /// <summary>
    /// Сохранить отредактированный документ 
    /// </summary>
    public class EditDocSaveBase
    {
        /// <summary>
        /// Takes the field name from args[1] and points the document's active coordinate at it,
        /// keeping only the part after the first dot: "1.summa" becomes "summa". It then passes
        /// that cell's text and args to EditDocSave. It returns null without saving when there is
        /// no active coordinate or the column is missing.
        /// </summary>
        protected static object Exec(FormDocument form, Document doc, object[] args)
        {
            IDataCoordinates activeCoord = doc.GetActiveCoord();

            if (activeCoord == null || activeCoord.IsEmpty())
                return null;
            
            activeCoord.Field = (string)args[1];
			if (activeCoord.Field.Contains("."))
				activeCoord.Field = activeCoord.Field.Split('.')[1];

            if (doc.HasColumn(activeCoord) == false)
            {
				ClientLogger.Error(String.Format("Не найдена колонка {0} .",
					activeCoord.Field));
                return null;
            }

            return doc.EditDocSave(doc.GetText(activeCoord), args);
        }
    }

    /// <summary>
    /// Подгрузить данные в таблицу 
    /// </summary>
    public class LoadSumBase
    {
        /// <summary>
        /// Lets through only an optionally negative integer or dot-decimal, and returns "NULL"
        /// otherwise. "-12.5" stays as it is, while "1,5", "" and null become NULL. This keeps the
        /// numeric parts of the EXECUTE text to digits.
        /// </summary>
        private static string SqlNumber(string value)
        {
            return value != null && Regex.IsMatch(value, @"^-?[0-9]+(\.[0-9]+)?$") ? value : "NULL";
        }

        protected static object Exec(Document doc, IDataCoordinates gridCoord, object[] args, IDataCoordinates curCoord)
        {
            // args[0] is the load mode and args[1] chooses which account/correspondent pair to
            // read, so at least two arguments are needed.
            if (args == null || args.Length < 2)
            {
                ClientLogger.Error("Некорректное число аргументов вызова LoadSum.");
                return null;
            }

            string mode = (string)args[0];
			string whatLoad = (string)args[1];
            string account = String.Empty, corr = String.Empty;
            // "1" and "2" select the account1/corr1 or account2/corr2 aliases. Any other value
            // leaves both names empty.
            switch (whatLoad)
            {
                case "1":
                    account = "1.account1";
                    corr = "1.corr1";
                    break;
                case "2":
                    account = "1.account2";
                    corr = "1.corr2";
                    break;
            }
            
            // Проверить все ли горизонтальные части получены
            string loadModeString = doc.GetLoadSumMode();
            if (Misc.IsStringEmpty(loadModeString))
                return null;

            // Получить горизонтальные компоненты
            string[][] calls = doc.GetCallAliases(account);
            // Only the first alias pair returned for each name is used to read its value. An empty
            // value becomes NULL.
            account = doc.GetText(new DataCoordinates(calls[0][0], calls[0][1]));
            if (Misc.IsStringEmpty(account))
                account = "NULL";
            calls = doc.GetCallAliases(corr);
            corr = doc.GetText(new DataCoordinates(calls[0][0], calls[0][1]));
            if (Misc.IsStringEmpty(corr))
                corr = "NULL";
            calls = doc.GetCallAliases("1.date");
            object val = doc.GetValue(new DataCoordinates(calls[0][0], calls[0][1]));
            string date;
            // A DateTime goes through DateTimeConverter.ConvertDBDate. Any other non-empty value
            // is used through ToString, and an empty one gives ''.
            if (val != null && val is DateTime)
            {
                date = DateTimeConverter.ConvertDBDate((DateTime)val);
            }
            else
            {
                date = Misc.IsStringEmpty(val) ? "" : val.ToString();
            }

            // For example, mode "1", account "40101", an empty corr and link 5 produce "@nMode =
            // 1, @nAccount = 40101, @nCorr = NULL, ...". String parameters have single quotes
            // doubled.
            String executeString = String.Format(@"EXECUTE [dbo].[Doc_BRLBO_Load] @nMode = {0}, @nAccount = {1}, "
                + "@nCorr = {2}, @dDate = '{3}', @nLink = {4}, @cObjCode = '{5}'", SqlNumber(mode), SqlNumber(account),
				SqlNumber(corr), date.Replace("'", "''"), doc.Link, loadModeString.Replace("'", "''"));
			ServerResult res = CommonUtils.GetDataSet(executeString);
			if (!res.S)
			{
				ClientLogger.Error(String.Format("Ошибка подгрузки суммы с сервиса [{0}]",
					executeString));
				return null;
			}

			DataSet data = (DataSet)((ServerQueryResult)res).D;

			// The target grid is gridCoord. If it is missing, the current coordinate is used, and
			// if both are missing nothing is written.
			if (gridCoord == null || gridCoord.IsEmpty())
			{
				if (curCoord == null || curCoord.IsEmpty())
				{
					ClientLogger.Error(@"Не удалось получить координаты подгрузки сумм.");
					return null;
				}
				gridCoord = curCoord;
			}

			// The first result table replaces the target grid's data.
			doc.SmartReplace(gridCoord.Alias, data.Tables[0]);

			// A second result table goes to the alias resolved from "6" in mode 1 or from "7" in
			// mode 2. An empty result, or the input returned unchanged, counts as unresolved, and
			// other modes ignore the table.
			if (data.Tables.Count > 1)
			{
				switch (mode)
				{
					case "1":
						string alias = doc.Schema.ResolveAlias("6");
						if (Misc.IsStringEmpty(alias) || alias.Equals("6"))
						{
							ClientLogger.Error("Не удалось определить 6-й алиас.");
							break;
						}
						doc.SmartReplace(alias, data.Tables[1]);
						break;
					case "2":
						alias = doc.Schema.ResolveAlias("7");
						if (Misc.IsStringEmpty(alias) || alias.Equals("7"))
						{
							ClientLogger.Error("Не удалось определить 7-й алиас.");
							break;
						}
						doc.SmartReplace(alias, data.Tables[1]);
						break;
				}
			}

            return null;
        }
    }

    public class InitAccOthersBase
    {
        /// <summary>
        /// Инициализация счетов "Прочие"
        /// </summary>
        protected static object Exec(Document doc)
        {
            // Writes 1 into every cell the document maps for "1.purpose, 1.dict". It then sends
            // AliasReadOnly with false for 1.ccorr and 1.corr_n, and AliasComboEmptyRow with true
            // for dict_account_page_cash.
            if (doc == null)
                throw new Exception("Передан не инициализированный документ");

            string[][] aliases = doc.GetCallAliases("1.purpose, 1.dict");

            for (int i = 0; i < aliases.Length; i++)
            {
                DataCoordinates dc = new DataCoordinates(aliases[i][0], aliases[i][1]);
                doc.SetValue(dc, 1);
            }

            doc.SendMessage(GUISubMessage.AliasReadOnly, new GUISubMessageArg("1.ccorr", false));
            doc.SendMessage(GUISubMessage.AliasReadOnly, new GUISubMessageArg("1.corr_n", false));

            doc.SendMessage(GUISubMessage.AliasComboEmptyRow, new GUISubMessageArg("dict_account_page_cash", true));

            return null;
        }
    }

    public class RaspExtendEditBase
    {
        /// <summary>
        /// Columns whose filled-in values make up a row's weight and which ExecEdit carries over
        /// from the previous data.
        /// </summary>
        private static readonly string[] m_checkFields = { "XPAYSTATUS", "XPAYCINCOME", "XPAYCATE", "XPAYREASON", "XPAYPERIOD",
                                                           "XPAYINCNUMB", "XPAYINCDATE", "XPAYINCTYPE", "XPAY_STACK", "PAY_TYPE",
                                                           "CPAY_TYPE", "SUMMA" };

        private static string GetKey(DataRow row)
        {
            // The grouping key joins ACCOUNT2 and CORR2 with an underscore, for example
            // "40101_123".
            return String.Format("{0}_{1}", row["ACCOUNT2"], row["CORR2"]);
        }

        private static int GetWeight(DataRow row)
        {
            // Counts the m_checkFields columns that exist in the row's table and are non-empty
            // there. Missing columns add nothing.
            int res = 0;
            for (int i = 0; i < m_checkFields.Length; i++)
            {
                if (row.Table.Columns.IndexOf(m_checkFields[i]) >= 0 &&
                    !Misc.IsStringEmpty(row[m_checkFields[i]]))
                    res += 1;
            }

            return res;
        }

        protected static object ExecInit(int nastr, DataTable viewData)
        {
            // A nastr of 0 returns the data unchanged. Any other value keeps one row per
            // ACCOUNT2/CORR2 key.
            if (nastr == 0)
                return viewData;

            // Copying and clearing keeps the schema and drops every row. AcceptChanges leaves an
            // empty table with no pending changes.
            DataTable tempData = viewData.Copy();
            tempData.Rows.Clear();
            tempData.AcceptChanges();

            Hashtable accCorrIndex = new Hashtable();
            for (int i = 0; i < viewData.Rows.Count; i++)
            {
                DataRow curRow = viewData.Rows[i];
                string curKey = GetKey(curRow);
                if (!accCorrIndex.ContainsKey(curKey))
                {
                    accCorrIndex.Add(curKey, String.Empty);
                    int curWeight = GetWeight(curRow);
                    // Later rows with the same key replace the candidate only when strictly
                    // heavier. For weights 2, 5, 5 the first row of weight 5 is kept. Output rows
                    // follow the order in which keys first appear.
                    for (int j = i + 1; j < viewData.Rows.Count; j++)
                    {
                        DataRow subRow = viewData.Rows[j];
                        string subkey = GetKey(subRow);
                        if (subkey.Equals(curKey, StringComparison.InvariantCultureIgnoreCase))
                        {
                            int weight = GetWeight(subRow);
                            if (weight > curWeight)
                            {
                                curRow = subRow;
                                curWeight = weight;
                            }
                        }
                    }
                    // Имея максимально заполненную строку, заносим ее в результирующую таблицу
                    tempData.Rows.Add(curRow.ItemArray);
                }
            }
            // Commits the added rows so the result carries no pending inserts.
            tempData.AcceptChanges();
            return tempData;
        }

        private static Hashtable GetKeyGroups(DataRowCollection rows)
        {
            // Maps each key to a list of its rows in table order.
            Hashtable accCorrIndex = new Hashtable();
            foreach (DataRow curRow in rows)
            {
                string curKey = GetKey(curRow);
                if (accCorrIndex.ContainsKey(curKey))
                {
                    List<DataRow> curGroup = (List<DataRow>)accCorrIndex[curKey];
                    curGroup.Add(curRow);
                }
                else
                {
                    List<DataRow> curGroup = new List<DataRow> { curRow }; 
                    accCorrIndex.Add(curKey, curGroup);
                }
            }
            return accCorrIndex;
        }

        protected static object ExecEdit(int nastr, DataTable viewData, DataTable srcTable)
        {
            // Merges fresh data (srcTable) with the previous view. Keys present in both keep the
            // fresh rows with their m_checkFields values taken from the old data. Keys only in the
            // fresh data are removed, and keys only in the old data are added back.
            if (nastr == 0)
                return viewData;

            // Определить формат строк
            List<string> curColumns = new List<string>();
            // Only m_checkFields columns present in srcTable are copied. The old rows are read by
            // the same column names, so they must have them too.
            for (int i = 0; i < m_checkFields.Length; i++)
            {
                if (srcTable.Columns.IndexOf(m_checkFields[i]) >= 0)
                    curColumns.Add(m_checkFields[i]);
            }

            // Заполнить все группы строк в предыдущем датасете
            Hashtable prevGroups = GetKeyGroups(viewData.Rows);

            // Заполнить все группы в результирующем датасете
            DataTable resultData = srcTable.Copy();
            Hashtable resGroups = GetKeyGroups(resultData.Rows);

            // Проверить, что все строки в результирующем имеют нужную длинну и соответствуют старым строкам
            foreach (DictionaryEntry group in resGroups)
            {
                List<DataRow> list = (List<DataRow>)group.Value;
                if (prevGroups.ContainsKey(group.Key))
                {
                    List<DataRow> prevList = (List<DataRow>)prevGroups[group.Key];

                    foreach (DataRow resRow in list)
                    {
                        foreach (string curCaption in curColumns)
                        {
                            // Every row in a group copies from prevList[0] only. The other old rows
                            // with that key do not contribute values.
                            resRow[curCaption] = prevList[0][curCaption];
                        }
                    }
                }
                else
                {
                    foreach (DataRow resRow in list)
                    {
                        // Delete only marks the rows, and the AcceptChanges call at the end
                        // removes them. The loop walks the group list rather than the Rows
                        // collection.
                        resRow.Delete();
                    }
                }
            }

            // Для групп, которых не оказалось в результирующей таблице необходимо и их добавить
            foreach (DictionaryEntry group in prevGroups)
            {
                if (!resGroups.ContainsKey(group.Key))
                {
                    List<DataRow> list = (List<DataRow>)group.Value;
                    foreach (DataRow resRow in list)
                    {
                        // ItemArray is assigned by position, so the old rows' column order has to
                        // match the fresh table's.
                        resultData.Rows.Add(resRow.ItemArray);
                    }
                }
            }

            // Applies the deletions and makes the updated and added rows unchanged in the returned
            // table.
            resultData.AcceptChanges();
            return resultData;
        }
    }
}
