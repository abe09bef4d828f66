/*
 * Shows a document's budget classification rows on up to three tabs and writes the edited rows
 * back. The constructor copies the target table and wires the shared dialog so that OK commits
 * edits and replaces that table in the document. OnLoad fetches the field layout from the web
 * service, builds the tabs allowed by the mask, and shows the RBS account looked up from the main
 * table's account and correspondent. InitDialog and AddTab are static helpers that the other
 * dialogs here also use to build OK and Cancel panels and bound grid tabs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Бюджетная классификация документа: строки его таблицы coords (без координат - таблицы 2) на вкладках схемы БК
    /// (GBKFs: вкладка 1-3, ее название, поля и их заголовки); видны вкладки маски visibleTabs (1 - первая, 2 - вторая,
    /// 4 - третья), добавление строк - если canAppendRow. Над вкладками - счет РБС (GRA) счета и корреспондента
    /// документа (поля baccount, bcorr основной таблицы). ОК - строки в документ
    /// </summary>
    public class FormBC : Form
    {
        private const string ACCOUNT_FIELD = "baccount";
        private const string CORR_FIELD = "bcorr";

        private readonly Document m_document;
        private readonly string m_alias;
        private readonly int m_visibleTabs;
        private readonly DataTable m_table;
        private readonly TabControl m_tabs = new TabControl { Dock = DockStyle.Fill };
        /// <summary>
        /// Shows the RBS account text above the tabs, filled at the end of OnLoad.
        /// </summary>
        private readonly Label m_rbsAccount = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };

        public FormBC(IDocument document, IDataCoordinates coords, int visibleTabs, bool canAppendRow)
        {
            m_document = (Document)document;
            // The alias comes from coords when it has a non-empty one; otherwise it is the table
            // resolved from index 2.
            m_alias = coords != null && !Misc.IsStringEmpty(coords.Alias) ? coords.Alias : document.Schema.ResolveAlias("2");
            m_visibleTabs = visibleTabs;
            DataTable table = m_document.GetTable(m_alias, false);
            // All editing happens on this copy until OK. It is null when the document has no such
            // table, and OnLoad then reports the problem and cancels.
            m_table = table == null ? null : table.Copy();
            var addButton = new Button { Text = "Добавить строку", AutoSize = true, Enabled = canAppendRow };
            addButton.Click += (sender, e) => m_table.Rows.Add(m_table.NewRow());
            InitDialog(this, "Бюджетная классификация", new Size(560, 320), () =>
            {
                // Commits a pending cell edit through the form's binding manager for the copy
                // before it replaces the document table.
                BindingContext[m_table].EndCurrentEdit();
                m_document.SmartReplace(m_alias, m_table);
                return true;
            }, addButton);
            Controls.Add(m_tabs);
            Controls.Add(m_rbsAccount);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Without a table there is nothing to bind, so the form closes as cancelled before any
            // service call.
            if (m_table == null)
            {
                MessageBox.Show(String.Format("В документе нет таблицы {0}.", m_alias), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
                return;
            }
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            // If the service could not be obtained, the failed lookup result itself is passed on
            // as the error to show.
            ServerResult result = sgr.S ? sgr.Service.GetBKFields(SmartClientSettings.ConnectionString) : (ServerResult)sgr;
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения схемы бюджетной классификации. "))
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            // The payload is packed bytes that unpack to a DataSet. Its first table lists fields
            // with the tab, tab_name, field and title columns.
            DataTable fields = Misc.UnPackData<DataSet>((byte[])((ServerQueryResult)result).D).Tables[0];
            for (int tab = 1; tab <= 3; tab++)
            {
                // Only schema fields that exist as columns of the table copy are kept for a tab.
                DataRow[] rows = fields.Select("tab = " + tab).Where(r => m_table.Columns.Contains(r["field"].ToString())).ToArray();
                // Tab n is shown when bit n-1 of the mask is set and it has at least one kept
                // field. For example, visibleTabs 5 (binary 101) shows tabs 1 and 3, and tab 2 is
                // skipped.
                if ((m_visibleTabs & (1 << (tab - 1))) != 0 && rows.Length > 0)
                {
                    // The tab title is taken from the first field row of that tab.
                    AddTab(m_tabs, rows[0]["tab_name"].ToString(), m_table, rows.Select(r => new KeyValuePair<string, string>(r["field"].ToString(), r["title"].ToString())));
                }
            }
            m_rbsAccount.Text = "Счет РБС: " + GetRbsAccount(sgr.Service);
        }

        /// <summary>Счет РБС (GRA) для счета и корреспондента документа: номер и наименование; service - прокси веб-сервиса</summary>
        private string GetRbsAccount(KSSmartService service)
        {
            string alias = m_document.Schema.ResolveAlias("1");
            string account = m_document.GetText(new DataCoordinates(alias, ACCOUNT_FIELD));
            string corr = m_document.GetText(new DataCoordinates(alias, CORR_FIELD));
            long number;
            // Both values must parse as whole numbers; the parsed number itself is discarded. For
            // example, an empty correspondent gives the "not specified" text without any service
            // call.
            if (!long.TryParse(account, out number) || !long.TryParse(corr, out number))
            {
                return "не указаны счет и корреспондент документа";
            }
            // The correspondent is passed before the account, together with the document's object
            // code.
            ServerQueryResult result = service.GetRBSAccount(SmartClientSettings.ConnectionString, corr, account, m_document.Schema.ObjectCode);
            // A lookup failure is only logged and turned into short label text, so the dialog
            // still opens.
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения счета РБС [{0}, {1}]. {2}", account, corr, result.L));
                return "ошибка получения";
            }
            DataTable accounts = Misc.UnPackData<DataSet>((byte[])result.D).Tables[0];
            // Only the first returned row is shown. An empty result shows "нет".
            return accounts.Rows.Count == 0 ? "нет" : String.Format("{0} {1}", accounts.Rows[0]["ACCOUNT"], accounts.Rows[0]["NAME"]);
        }

        /// <summary>
        /// Окно-диалог: заголовок text, размер size, внизу - кнопки "Отмена", "ОК" (ok; true - окно закрывается с
        /// DialogResult.OK) и buttons
        /// </summary>
        internal static void InitDialog(Form form, string text, Size size, Func<bool> ok, params Button[] buttons)
        {
            form.Text = text;
            form.ClientSize = size;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            var okButton = new Button { Text = "ОК" };
            // When ok returns false, DialogResult None keeps the form open. FormBasis uses this
            // when no record is chosen.
            okButton.Click += (sender, e) => form.DialogResult = ok() ? DialogResult.OK : DialogResult.None;
            var cancelButton = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel panel = ButtonPanel.Create();
            panel.Controls.AddRange(new Control[] { cancelButton, okButton });
            // Extra buttons are added after Cancel and OK in the panel's control order.
            panel.Controls.AddRange(buttons);
            form.Controls.Add(panel);
            // CancelButton makes Escape act as the Cancel button.
            form.CancelButton = cancelButton;
        }

        /// <summary>Вкладка с гридом строк таблицы table: колонки - поля titles (поле, заголовок)</summary>
        internal static DataGridView AddTab(TabControl tabs, string text, DataTable table, IEnumerable<KeyValuePair<string, string>> titles)
        {
            // With AutoGenerateColumns off, only the listed fields appear. With AllowUserToAddRows
            // off, new rows come only from the dialogs' add buttons.
            var grid = new DataGridView
            {
                Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            foreach (KeyValuePair<string, string> title in titles)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = title.Key, DataPropertyName = title.Key, HeaderText = title.Value });
            }
            // Columns bind by DataPropertyName once the source is set. Grids on several tabs bound
            // to one table share the form's binding manager for it, and that is what the callers'
            // BindingContext[table].EndCurrentEdit commits.
            grid.DataSource = table;
            var page = new TabPage(text);
            page.Controls.Add(grid);
            tabs.TabPages.Add(page);
            return grid;
        }
    }
}
