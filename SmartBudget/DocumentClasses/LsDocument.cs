/*
 * Holds a document whose header row (alias "0") carries an account in CACCOUNT and whose row table
 * (alias "1") carries BACCOUNT, ACCOUNT, CORR and DATE, and shows the account state that the
 * service computes from them. EvaluateState runs EvaluateDoWork and then EvaluateComplete through
 * Utils.StartToWork. The work step loads the grid schema once, packs the rows into account
 * triples, asks the service for the state and keeps the returned DataSet. BindGrid shows that
 * DataSet only after both m_gridSchema and m_evalData are set, and it remembers the grid so
 * GetActiveBk can read its active row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Interfaces;
using System.Windows.Forms;
using KSCommon.Services;
using KSCommon;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    public class LsDocument : Document
    {
        public const string CHECKED_KEY = "checked";

        /// <summary>
        /// Grid column layout from the service, loaded by InitGridSChema; it stays null until a
        /// load succeeds, so a failed load is tried again on the next evaluation.
        /// </summary>
        private DataSet m_gridSchema = null;
        /// <summary>
        /// Last state DataSet returned by the service; each successful evaluation replaces it, and
        /// a failed one leaves it unchanged.
        /// </summary>
        private DataSet m_evalData = null;
        /// <summary>
        /// Grid last bound by BindGrid; while it is null, GetActiveBk returns all "NULL" values.
        /// </summary>
        private UltraGridBase m_grid = null;

        public event EventHandler BeforeButtonAction = null;
        public event EventHandler ButtonAction = null;
        public event EventHandler AfterEvaluateState = null;

        public LsDocument(IDocumentSchema schema, string link)
            : base(schema, new LsDocumentController(), new LsDocumentView(), link, null)
        {
            // The cast keeps a typed LsDocumentView for GetAnchorPoint; it throws if the base view
            // is of another type.
            m_view = (LsDocumentView)m_docViewBase;
        }

        public override void Init()
        {
            // Loaded values, when present, take precedence over the document's own values.
            DataSet documentValues = m_loadedValues ?? m_documentValues;
            // An empty header table gets one blank row so that reads and writes at row 0 have a
            // target; AcceptChanges marks that row unchanged, so it does not count as an edit.
            if (documentValues.Tables[0].Rows.Count == 0)
            {
                documentValues.Tables[0].Rows.Add(documentValues.Tables[0].NewRow());
                documentValues.Tables[0].AcceptChanges();
            }
            base.Init();
        }

        public void FillDocument(String account)
        {
            // The current CACCOUNT is read before base.FillDocument, so it stays available as a
            // fallback if filling replaces or clears it.
            DataCoordinates ac = new DataCoordinates(Schema.ResolveAlias("0"), "CACCOUNT");
            string tempAc = GetText(ac);
            base.FillDocument();
            // A non-empty argument is written and validated. Otherwise the earlier value is
            // validated without being written back, and with both empty nothing is validated.
            // Example: argument "" and earlier "A1" validate "A1".
            if (!Misc.IsStringEmpty(account))
                SetValue(ac, account);
            else if (Misc.IsStringEmpty(tempAc))
                return;
            else
                account = tempAc;
            OnValidate(ac, account);
        }

        private readonly LsDocumentView m_view;
        public System.Drawing.Point GetAnchorPoint()
        {
            return m_view.GetAnchorPoint();
        }

        public void OnButtonAction()
        {
            // Subscribers to BeforeButtonAction always run before those of ButtonAction.
            if (BeforeButtonAction != null)
                BeforeButtonAction(this, EventArgs.Empty);
            if (ButtonAction != null)
                ButtonAction(this, EventArgs.Empty);
        }

        public void EvaluateState()
        {
            Utils.StartToWork(EvaluateDoWork, EvaluateComplete, "");
        }

        public string[][] GetAccountsData()
        {
            string aliasBd = Schema.ResolveAlias("1");
            int rowCount = GetRowCount(aliasBd);
            List<string[]> accounts = new List<string[]>();
            MultiRowCoord mrc = new MultiRowCoord(aliasBd, "");
            // Each row yields {ACCOUNT, BACCOUNT, CORR} in that order, and empty values are sent
            // as the literal "NULL". For example, ACCOUNT "A", empty BACCOUNT and CORR "C" give
            // {"A", "NULL", "C"}. No rows give an empty array.
            for (int i = 0; i < rowCount; i++)
            {
                mrc.RowNum = i;
                mrc.Field = "BACCOUNT";
                string baccount = GetText(mrc);
                baccount = Misc.IsStringEmpty(baccount) ? "NULL" : baccount;
                mrc.Field = "ACCOUNT";
                string account = GetText(mrc);
                account = Misc.IsStringEmpty(account) ? "NULL" : account;
                mrc.Field = "CORR";
                string corr = GetText(mrc);
                corr = Misc.IsStringEmpty(corr) ? "NULL" : corr;

                accounts.Add(new string[] { account, baccount, corr });
            }
            return accounts.ToArray();
        }

        private void EvaluateDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.InitGridSChema();

                string[][] accountsData = this.GetAccountsData();

                ServerGetResult service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // The connection result is stored first so that a failed connection reaches
                // EvaluateComplete as the error to show.
                e.Result = service;
                if (!service.S)
                    return;
                string dateStr = "";

                // The date comes from row 0 of the row table only; with no rows an empty string is
                // sent.
                if (accountsData.Length > 0)
                {
                    var dc = new MultiRowCoord(Schema.ResolveAlias("1"), "DATE", 0);
                    object dateVal = this.GetValue(dc);
                    if (dateVal is DateTime)
                        dateStr = DateTimeConverter.ConvertDBDate((DateTime)dateVal);
                    else
                        dateStr = dateVal.ToString();
                }

                // The last argument tells the service whether this is a state schema.
                ServerQueryResult res = service.Service.EvaluateLsState(
                    SmartClientSettings.ConnectionString, this.Link, accountsData, dateStr,
                    (this.Schema is StateSchema));
                // Replaces the connection result, so EvaluateComplete reports the query outcome.
                e.Result = res;
                if (!res.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при вычислении состояния счета : {0}", res.L));
                    return;
                }
                m_evalData = Misc.UnPackData<DataSet>(res.D as byte[]);

            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка вычисления состояния счета. ", ex);
                // Exceptions become a failed result instead of leaving the worker, so
                // EvaluateComplete reports them like service errors.
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void EvaluateComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            ServerResult serviceRes = e.Result as ServerResult;

            // The event is raised before the error check, so handlers also run after a failure,
            // when m_evalData is null or still holds the previous result.
            if (AfterEvaluateState != null)
                AfterEvaluateState(this, EventArgs.Empty);
            if (CommonUtils.ShowErrMsg(serviceRes, "Ошибка вычисления состояния счета. "))
                ClientLogger.Error("Не удалось вычислить состояние счета.");
        }

        public object ExportExcel(UltraGrid ultraGrid)
        {
            return CommonUtils.ExportExcel(ultraGrid, Schema.ObjectCode, LsDocument.CHECKED_KEY, GetExcelPrintParams());
        }

        /// <summary>
        /// Excel export parameters: the object name as the title and the document date.
        /// </summary>
        public ExcelPrintParams GetExcelPrintParams()
        {
            ExcelPrintParams exportEx = new ExcelPrintParams() { title = this.Schema.ObjectName };
            // DATE is read from the row table. A DateTime is shown as the current culture's short
            // date, and any other value goes through Convert.ToString, which gives an empty string
            // for null.
            object objDate = this.GetValue(new DataCoordinates(Schema.ResolveAlias("1"), "DATE"));
            if (objDate is DateTime)
                exportEx.dateStr = ((DateTime)objDate).ToShortDateString();
            else
                exportEx.dateStr = Convert.ToString(objDate);
            return exportEx;
        }

        private void InitGridSChema()
        {
            // Once loaded, the schema is never refreshed for the life of this document.
            if (m_gridSchema != null)
                return;
            try
            {
                ServerGetResult service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!service.S)
                    return;
                // Failures here are only logged and leave m_gridSchema null; BindGrid then logs
                // and skips binding.
                ServerQueryResult res = service.Service.GetStateBoSchema(SmartClientSettings.ConnectionString, (Schema is StateSchema), m_link);
                if (!res.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе, при получении схемы состояние ЛС(БО): {0}", res.L));
                    return;
                }
                m_gridSchema = Misc.UnPackData<DataSet>(res.D as byte[]);
                // For a BO schema a non-empty L replaces Link, and EvaluateDoWork passes this.Link
                // right after this call, so it sends the replaced value.
                if (Schema is BoSchema && !Misc.IsStringEmpty(res.L))
                   Link = res.L;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка получения схемы состояния ЛС(БО). ", e);
            }
        }

        public void BindGrid(UltraGridBase ultraGrid)
        {
            if (m_gridSchema == null)
            {
                ClientLogger.Error("Не инициализирована схема грида.");
                return;
            }

            // With no evaluated data the grid is left as it was.
            if (m_evalData == null)
                return;
            m_grid = ultraGrid;
            ultraGrid.DataSource = null;
            DataTable table = m_evalData.Tables[0];
            // The bool column is added once per evaluated table; a new table from a later
            // evaluation gets it again.
            if (table.Columns.IndexOf(CHECKED_KEY) < 0)
                table.Columns.Add(CHECKED_KEY, typeof(bool));

            ultraGrid.DataSource = table;
            // All columns start hidden. Only fields listed in the grid schema, taken in
            // order_number order, are shown with their title and tooltip, and schema fields absent
            // from the data are skipped.
            foreach (UltraGridColumn col in ultraGrid.DisplayLayout.Bands[0].Columns)
                col.Hidden = true;

            DataRow[] rows = m_gridSchema.Tables[0].Select("", "order_number ASC");
            foreach (DataRow row in rows)
            {
                string field = row["field_data"].ToString().Trim();
                if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(field) >= 0)
                {
                    UltraGridColumn col = ultraGrid.DisplayLayout.Bands[0].Columns[field];
                    col.Hidden = false;
                    col.Header.Caption = row["title"].ToString();
                    col.Header.ToolTipText = row["tooltip"].ToString();

                    // Only the checkbox column is editable; every other shown column can be
                    // selected but not edited.
                    if (field.Equals(CHECKED_KEY, StringComparison.InvariantCultureIgnoreCase))
                    {
                        col.Style = ColumnStyle.CheckBox;
                        col.CellClickAction = CellClickAction.Edit;
                        col.CellActivation = Activation.AllowEdit;
                    }
                    else
                    {
                        col.CellClickAction = CellClickAction.CellSelect;
                        col.CellActivation = Activation.ActivateOnly;
                    }
                }
            }
        }

        public string[] GetActiveBk()
        {
            // Returns seven values in the fixed order of families. Each is "NULL" when there is no
            // grid or active row, when the row lacks that cell, or when its text is empty. For
            // example, dep "D1" and no lcl cell give {"D1", ..., "NULL"}.
            string[] families = new string[] { "dep", "div", "tgt", "exp", "item", "add_bk", "lcl" };
            string[] values = new string[] { "NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL" };
            if (m_grid != null && m_grid.ActiveRow != null)
                for (int i = 0; i < families.Length; i++)
                    if (m_grid.ActiveRow.Cells.IndexOf(families[i]) >= 0)
                    {
                        values[i] = m_grid.ActiveRow.Cells[families[i]].Text;
                        if (Misc.IsStringEmpty(values[i]))
                            values[i] = "NULL";
                    }
            return values;
        }

        public string GetDateStr()
        {
            string dateStr = "";
            // Only a state schema yields a date; any other schema gets an empty string.
            if (this.Schema is StateSchema)
            {
                var dc = new DataCoordinates(Schema.ResolveAlias("1"), "DATE");
                object dateVal = this.GetValue(dc);
                if (dateVal is DateTime)
                    dateStr = DateTimeConverter.ConvertDBDate((DateTime)dateVal);
                else
                {
                    // Values that are not DateTime are parsed as dates and converted; text that
                    // does not parse is returned unchanged.
                    dateStr = dateVal.ToString();
                    DateTime date;
                    if (CommonUtils.TryParseDate(dateStr, out date))
                        dateStr = DateTimeConverter.ConvertDBDate(date);
                }
            }
            return dateStr;
        }
    }
}
