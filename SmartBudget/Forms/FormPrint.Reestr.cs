/*
 * Builds the registry print window for the documents whose links the form receives. On Load,
 * LoadReport asks the server which report belongs to the first document's type. When there is one
 * and the user may use it, LoadReport fills the report name, the variant list, the grouping list
 * and one text box per report setting. Build saves the user's choice, requests the report data,
 * fetches the modules and template archives through Download and makes the Excel books. m_report
 * is the mode switch: null means the documents themselves are printed, and every server argument
 * in Build branches on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Allabex.Reports;
using Allabex.Repmaker;
using ICSharpCode.SharpZipLib.Zip;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Печать реестра отмеченных документов: отчет, который сервер назначил типу документов (GDTp), с выбором
    /// варианта настроек, группировки и значений настроек, или печать самих документов; данные строит сервер (GRpD),
    /// книги Excel - построитель отчетов по шаблону, скачанному с сервера
    /// </summary>
    public partial class FormPrint
    {
        /// <summary>
        /// Links of the marked documents as strings. LoadReport parses only the first one to find
        /// the document type. Build passes all of them joined by commas, either as the document
        /// list or as the value of every filter item.
        /// </summary>
        private readonly string[] m_links;
        /// <summary>
        /// Proxy obtained in LoadReport and reused by Build and Download; when getting the service
        /// fails, LoadReport returns false and the form closes.
        /// </summary>
        private KSSmartService m_service;
        /// <summary>
        /// Object code of the first document's type, read from rem1 through dbo.obj_code; it goes
        /// to GetDocType and, in document mode, to GetReportData as the report code.
        /// </summary>
        private string m_docCode;
        /// <summary>Отчет: линк вызова (gate), имя, код объекта отчета; null - печать самих документов</summary>
        private string[] m_report;
        /// <summary>
        /// Unpacked report settings: table 0 holds the report items (obj_code, link, name, orders),
        /// table 1 their properties (link_up, prop_code, value), and the table const has one row of
        /// constants such as linkRep and userId.
        /// </summary>
        private DataSet m_settings;
        /// <summary>
        /// Grouping rows (name, checked) from the server's GroupTable, in the same order as the
        /// m_groups items; Build pairs row i with item i.
        /// </summary>
        private DataTable m_group;
        /// <summary>
        /// Link of the first SQUERY_GROUP item; it is sent to GetGroup and written into the
        /// ReportsGroup and into every grouping row in Build.
        /// </summary>
        private string m_groupLink;
        /// <summary>
        /// Setting objects and their text boxes share indexes, because Build copies box i into
        /// control i; both lists must always be appended together.
        /// </summary>
        private readonly List<ReportCommonControl> m_controls;
        private readonly List<TextBox> m_controlBoxes;
        private readonly Label m_reportName;
        private readonly ComboBox m_variants;
        private readonly CheckedListBox m_groups;
        private readonly TableLayoutPanel m_layout;

        /// <summary>Папка шаблонов и модулей отчетов, скачанных с сервера</summary>
        private static string ReportsPath
        {
            // Computed again on each access from Mapper.LocalPath; Build also passes it to the
            // server as two of the path arguments.
            get { return Path.Combine(Mapper.LocalPath, "Reports"); }
        }

        /// <summary>
        /// Only builds the window; nothing is requested from the server until the Load event, so
        /// network errors cannot surface here.
        /// </summary>
        public FormPrint(string[] links)
        {
            m_links = links;
            m_controls = new List<ReportCommonControl>();
            m_controlBoxes = new List<TextBox>();
            m_reportName = new Label { AutoSize = true };
            m_variants = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 };
            m_groups = new CheckedListBox { Width = 300, Height = 60, CheckOnClick = true };
            // Two columns: AddRow puts a caption into the first and the control into the second,
            // so rows come purely from the order of additions.
            m_layout = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
            Text = "Печать реестра";
            ClientSize = new Size(460, 240);
            StartPosition = FormStartPosition.CenterScreen;
            var build = new Button { Text = "Сформировать", AutoSize = true };
            build.Click += (s, e) => Build();
            var close = new Button { Text = "Закрыть", AutoSize = true };
            close.Click += (s, e) => Close();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // With right-to-left flow, the first control added (close) ends up rightmost, and
            // build sits to its left.
            buttons.Controls.AddRange(new Control[] { close, build });
            AddRow("Отчет", m_reportName);
            AddRow("Вариант", m_variants);
            AddRow("Группировка", m_groups);
            // WinForms docks controls in reverse order of addition, so the bottom-docked buttons
            // take their edge first and the fill panel gets the remaining space.
            Controls.Add(m_layout);
            Controls.Add(buttons);
            Load += (s, e) =>
            {
                if (!LoadReport())
                {
                    // Close is queued instead of called inside the Load handler, so it runs after
                    // the handler has returned.
                    BeginInvoke(new MethodInvoker(Close));
                }
            };
        }

        private void AddRow(string caption, Control control)
        {
            m_layout.Controls.Add(new Label { Text = caption, AutoSize = true });
            m_layout.Controls.Add(control);
        }

        /// <summary>
        /// Reads one column of the single const row; a missing table or column throws, which in
        /// Build is caught and shown.
        /// </summary>
        private string Const(string name)
        {
            return m_settings.Tables["const"].Rows[0][name].ToString();
        }

        /// <summary>Значение свойства property элемента отчета link (для пользователя - его значение)</summary>
        private string Value(object link, string property)
        {
            // Several rows may match; the last one wins, and with none the result is an empty
            // string. Example: link 12 and SQUERY_NASTR_SOURCE select the rows with link_up = 12
            // and that prop_code.
            DataRow[] rows = m_settings.Tables[1].Select(string.Format("link_up = {0} and prop_code = '{1}'", link, property));
            return rows.Length == 0 ? "" : rows[rows.Length - 1]["value"].ToString();
        }

        /// <summary>
        /// Тип документов, отчет для них и доступ к нему, настройки отчета (варианты, группировка, значения настроек)
        /// </summary>
        private bool LoadReport()
        {
            // Each server step reports its own error through ShowErrMsg with a step prefix and
            // returns false, which makes the Load handler close the form.
            string cs = SmartClientSettings.ConnectionString;
            string user = SmartClientSettings.UserName;
            ServerGetResult sgr = ServiceWrapper.GetService(cs);
            if (CommonUtils.ShowErrMsg(sgr, "Печать реестра: "))
            {
                return false;
            }
            m_service = sgr.Service;
            // Only the first link is used to find the type. long.Parse makes the value numeric
            // before it enters the query text, and it throws if that link is not a number.
            ServerResult docType = CommonUtils.GetDataSet(m_service, string.Format("select dbo.obj_code(object) as code from rem1 where link = {0}", long.Parse(m_links[0])));
            if (CommonUtils.ShowErrMsg(docType, "Тип документов: "))
            {
                return false;
            }
            m_docCode = ((DataSet)((ServerQueryResult)docType).D).Tables[0].Rows[0]["code"].ToString();
            ServerQueryResult printType = m_service.GetDocType(m_docCode, cs);
            if (CommonUtils.ShowErrMsg(printType, "Тип печати: "))
            {
                return false;
            }
            // GetDocType returns a string array of gate link, report name and object code. A
            // missing array or gate link makes the form print the documents themselves, with
            // variants and grouping disabled.
            string[] report = printType.D as string[];
            if (report == null || report[0] == null)
            {
                m_reportName.Text = "Печать документов";
                m_variants.Enabled = m_groups.Enabled = false;
                return true;
            }
            // The check uses the gate link and the user name; when the S flag of the answer is
            // false, the report name is shown in a warning and loading stops.
            if (!m_service.GetUserSqueryAccess(cs, report[0], user).S)
            {
                MessageBox.Show(string.Format("Нет доступа к отчету \"{0}\".", report[1]), "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            ServerQueryResult settings = m_service.GetReportSettings(cs, report[0], report[1], user);
            if (CommonUtils.ShowErrMsg(settings, "Настройки отчета: "))
            {
                return false;
            }
            m_report = report;
            m_settings = Misc.UnPackData<DataSet>((byte[])settings.D);
            m_reportName.Text = report[1];
            DataTable items = m_settings.Tables[0];

            // Variants are the SQUERY_FILTER items, sorted by orders and then by link.
            var variants = new DataView(items, "obj_code = 'SQUERY_FILTER'", "orders, link", DataViewRowState.CurrentRows);
            if (variants.Count > 0)
            {
                // The server gets linkRep and the link of the last variant, and its answer is
                // compared as text with each variant link to preselect one.
                ServerQueryResult saved = m_service.GetNewReportVariant(cs, Const("linkRep"), variants[variants.Count - 1]["link"].ToString(), user);
                if (CommonUtils.ShowErrMsg(saved, "Вариант отчета: "))
                {
                    return false;
                }
                m_variants.DisplayMember = "name";
                m_variants.ValueMember = "link";
                // DisplayMember and ValueMember are set before binding, so SelectedValue in Build
                // yields the variant link.
                m_variants.DataSource = variants;
                // FindIndex returns -1 when no link matches, and Math.Max turns that into the
                // first variant. Example: variants 5, 8, 9 and an answer of "8" select index 1,
                // while "4" selects index 0.
                m_variants.SelectedIndex = Math.Max(0, variants.Cast<DataRowView>().ToList().FindIndex(v => v["link"].ToString() == (string)saved.D));
            }

            // Only the first SQUERY_GROUP item is used, even if the settings hold more.
            DataRow[] group = items.Select("obj_code = 'SQUERY_GROUP'");
            if (group.Length > 0)
            {
                m_groupLink = group[0]["link"].ToString();
                ServerQueryResult groups = m_service.GetGroup(cs, m_groupLink, report[1], "");
                if (CommonUtils.ShowErrMsg(groups, "Группировка отчета: "))
                {
                    return false;
                }
                m_group = Misc.UnPackData<DataSet>((byte[])groups.D).Tables["GroupTable"];
                foreach (DataRow row in m_group.Rows)
                {
                    // Items are added in row order, which keeps item i and m_group row i together
                    // for Build.
                    m_groups.Items.Add(row["name"].ToString().Trim(), Convert.ToBoolean(row["checked"]));
                }
            }

            // Each SQUERY_NASTR_CODE property defines one setting: link_up is the setting item,
            // value is its code, and the sibling properties of the same item give control type,
            // source and initial value.
            foreach (DataRow code in m_settings.Tables[1].Select("prop_code = 'SQUERY_NASTR_CODE'"))
            {
                object link = code["link_up"];
                var control = new ReportCommonControl
                {
                    SelectedLink = Convert.ToInt32(link), Code = code["value"].ToString(), ControlType = Value(link, "SQUERY_NASTR_OBJECT"),
                    Source = Value(link, "SQUERY_NASTR_SOURCE"), Value = Value(link, "SQUERY_NASTR_VALUE"), Save = true
                };
                // An empty date setting defaults to today in yyyy-MM-dd form, so the box never
                // starts empty for dates.
                if (Misc.IsStringEmpty(control.Value) && control.ControlType == "DATEBOX")
                {
                    control.Value = DateTime.Today.ToString("yyyy-MM-dd");
                }
                var box = new TextBox { Text = control.Value, Width = 300 };
                // The caption is the name of the item with that link in table 0; indexing [0]
                // throws if no such item exists.
                AddRow(items.Select("link = " + link)[0]["name"].ToString(), box);
                m_controls.Add(control);
                m_controlBoxes.Add(box);
            }
            return true;
        }

        /// <summary>
        /// Сохраняет выбор пользователя (SRSs), получает данные отчета (GRpD), строит по шаблону книги и открывает их
        /// </summary>
        private void Build()
        {
            string cs = SmartClientSettings.ConnectionString;
            try
            {
                Cursor = Cursors.WaitCursor;
                byte[] rcCompr = null;
                // Defaults for document mode: no settings, filters or grouping, and the text
                // "null" as the variant.
                string nastr = "", otbors = "", group = null, variant = "null";
                if (m_report != null)
                {
                    // rc collects the user id and report link from const, then the settings, the
                    // variant and the grouping, and is saved compressed before any data is
                    // requested.
                    var rc = new ReportControls { m_user = Const("userId"), Link = Const("linkRep") };
                    for (int i = 0; i < m_controls.Count; i++)
                    {
                        // The box text replaces the control value, and nastr gathers code=value
                        // pairs, each ending with a semicolon. Example: codes p1 and p2 with
                        // values 3 and 7 give "p1=3;p2=7;".
                        m_controls[i].Value = m_controlBoxes[i].Text;
                        nastr += string.Format("{0}={1};", m_controls[i].Code, m_controls[i].Value);
                    }
                    rc.m_commonControls.AddRange(m_controls);
                    // A variant is sent only when one is selected; otherwise the text "null" goes
                    // to the server.
                    if (m_variants.SelectedIndex >= 0)
                    {
                        variant = m_variants.SelectedValue.ToString();
                        rc.UseVariant = true;
                        rc.getActiveVariant = variant;
                    }
                    // Every SQUERY_OTBOR item, in orders-then-link order, gets the full
                    // comma-joined link list. Example: items F1 and F2 with links 10 and 11 give
                    // "F1=10,11;F2=10,11".
                    otbors = string.Join(";", m_settings.Tables[0].Select("obj_code = 'SQUERY_OTBOR'", "orders, link").Select(r => r["name"] + "=" + string.Join(",", m_links)));
                    if (m_group != null)
                    {
                        rc.m_groups.Add(new ReportsGroup { SelectedLink = m_groupLink });
                        // A copy is changed, so m_group keeps the server's values for the next
                        // build. Each checked state is converted to the column's own type, and
                        // each row gets link_up set to the grouping link.
                        DataTable table = m_group.Copy();
                        table.Columns.Add("link_up");
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            table.Rows[i]["checked"] = Convert.ChangeType(m_groups.GetItemChecked(i), table.Columns["checked"].DataType);
                            table.Rows[i]["link_up"] = m_groupLink;
                        }
                        // string.Join over the compressed bytes writes them as comma-separated
                        // decimal numbers.
                        group = string.Join(",", Misc.SerializeAndCompress(table));
                    }
                    // The same compressed rc is saved here and later passed to GetReportData; a
                    // false answer from SaveReportSettings ends the build.
                    rcCompr = Misc.SerializeAndCompress(rc);
                    if (!m_service.SaveReportSettings(rcCompr, cs))
                    {
                        MessageBox.Show("Настройки отчета не сохранены.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                // Report mode sends the report's object code, name and gate link with an empty
                // link list. Document mode sends the type code and the joined links, with the
                // report fields left empty.
                ServerResult result = m_service.GetReportData(SmartClientSettings.UserName, cs, m_report != null ? m_report[2] : m_docCode,
                    m_report != null ? "" : string.Join(",", m_links), ReportsPath, ReportsPath, nastr, otbors, m_report != null ? m_report[1] : "",
                    "", "", group, m_report != null ? m_report[0] : "", variant, rcCompr);
                if (CommonUtils.ShowErrMsg(result, "Отчет не построен: "))
                {
                    return;
                }
                DataSet data = Misc.UnPackData<DataSet>((byte[])((ServerQueryResult)result).D);
                // The template name is the Value of the templName row in c_nastr; a missing row
                // throws and is caught below.
                string templName = data.Tables["c_nastr"].Select("Nastr = 'templName'")[0]["Value"].ToString();
                if (Misc.IsStringEmpty(templName))
                {
                    MessageBox.Show("Не указан шаблон отчета.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                Directory.CreateDirectory(ReportsPath);
                // A PrepareModules error is shown, the module download is skipped and the build
                // goes on; a template error, in contrast, ends it.
                if (!CommonUtils.ShowErrMsg(m_service.PrepareModules(), "Модули отчетов: "))
                {
                    Download("MODULES.zip");
                }
                if (CommonUtils.ShowErrMsg(m_service.PrepareTemplate(templName), string.Format("Шаблон {0}: ", templName)))
                {
                    return;
                }
                Download(templName + ".zip");
                string book = Path.Combine(Path.GetTempPath(), KSBase.Utils.GetUtcAppendedFileName(templName + ".xls"));
                // Make may return several books: with more than one, the user picks in a dialog;
                // otherwise the first book is started directly.
                List<string> books = ReportMaker.Make(Path.Combine(ReportsPath, templName + ".xml"), data, book);
                if (books.Count > 1)
                {
                    using (var form = new FormMultiResultOpen(books, 0))
                    {
                        form.ShowDialog(this);
                    }
                }
                else
                {
                    ReportClass.RunProcess(books[0], " ");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing row or a failed download, is logged and shown.
                // The finally block resets the cursor, also after the early returns.
                ClientLogger.Error("Ошибка построения отчета", ex);
                MessageBox.Show("Ошибка построения отчета: " + ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Архив name папки TEMP/OUT сервера (модули или шаблон), распакованный в папку отчетов; скачивается заново,
        /// когда хэш архива на сервере (GH) не тот, что у скачанного раньше
        /// </summary>
        private void Download(string name)
        {
            // The archive stays in the reports folder, so the next call can compare its hash.
            string zip = Path.Combine(ReportsPath, name);
            byte[] hash = m_service.GetHash(name);
            // A null hash from the server always forces a download. Otherwise the local archive is
            // reused only when its hash is equal byte for byte.
            if (hash != null && File.Exists(zip) && Misc.GetHashFromFile(zip).SequenceEqual(hash))
            {
                return;
            }
            using (var web = new WebClient())
            {
                // The address is TEMP/OUT/ plus the name, resolved against the application server
                // address; the download is written over the previous archive.
                web.DownloadFile(new Uri(new Uri(SmartClientSettings.AppServer), "TEMP/OUT/" + name), zip);
            }
            // The archive is unpacked into the reports folder after every download, but not when
            // the hash matched.
            new FastZip().ExtractZip(zip, ReportsPath, "");
        }
    }
}
