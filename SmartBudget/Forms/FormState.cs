using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Окно состояния лицевого счета (StateMode.LsState, link - документ, счет которого показывается) или исполнения
    /// бюджетных обязательств (BoState): форма документа LsDocument (счет, дата, кнопка вычисления) и грид состояния
    /// (колонки - GSBS, строки - ELS, с отметками). Состояние вычисляется при открытии и кнопкой документа; двойной
    /// щелчок по строке состояния счета показывает движение по ее кодам бюджетной классификации (GSM). Плагинам панели
    /// - грид (GRID), код и схема объекта (CODE, DOC_SCHEMA), параметры вывода в Excel (EXPORT_DATA)
    /// </summary>
    public class FormState : FormDocument
    {
        private readonly LsDocument m_lsDocument;
        private readonly UltraGrid m_grid = new UltraGrid { Name = "stateGrid", Dock = DockStyle.Fill };
        private readonly Label m_waitLabel = new Label { AutoSize = true, Text = "Вычисление состояния...", Visible = false };

        public FormState(string link, StateMode mode)
            : this(CreateDocument(link, mode))
        {
        }

        private FormState(LsDocument document)
            : base(document, true)
        {
            m_lsDocument = document;
            Control container = Controls["documentContainer"];
            container.Dock = DockStyle.Top;
            container.Height = 110;
            Controls.Add(m_grid);
            m_grid.BringToFront();
            ClientSize = new Size(1150, 500);
            m_grid.DoubleClickRow += grid_DoubleClickRow;
            document.BeforeButtonAction += (sender, e) => document.View.EndEdit();
            document.ButtonAction += (sender, e) => Evaluate();
            document.AfterEvaluateState += document_AfterEvaluateState;
            Load += FormState_Load;
        }

        /// <summary>Документ состояния по загруженной схеме режима</summary>
        private static LsDocument CreateDocument(string link, StateMode mode)
        {
            DocumentSchema schema = mode == StateMode.LsState ? (DocumentSchema)new StateSchema() : new BoSchema();
            ObjectManager.PrepareManager(schema).LoadWithProgress();
            return new LsDocument(schema, link);
        }

        /// <summary>После загрузки документа (FormDocument): надпись ожидания под кнопкой, вычисление</summary>
        private void FormState_Load(object sender, EventArgs e)
        {
            if (Controls["documentContainer"].Controls.Count == 0)
            {
                return;
            }
            m_waitLabel.Location = m_lsDocument.GetAnchorPoint();
            m_lsDocument.View.Controls.Add(m_waitLabel);
            Evaluate();
        }

        private void Evaluate()
        {
            m_waitLabel.Visible = true;
            m_lsDocument.EvaluateState();
        }

        private void document_AfterEvaluateState(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            m_waitLabel.Visible = false;
            m_lsDocument.BindGrid(m_grid);
            UpdateText();
        }

        /// <summary>Движение по счету (GSM) по кодам бюджетной классификации активной строки - в окне с гридом</summary>
        private void grid_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            if (!(m_lsDocument.Schema is StateSchema))
            {
                return;
            }
            ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            ServerResult result = sgr.S ? sgr.Service.GetSumMoving(SmartClientSettings.ConnectionString, m_lsDocument.Link, m_lsDocument.GetActiveBk(),
                m_lsDocument.GetAccountsData(), m_lsDocument.GetDateStr()) : (ServerResult)sgr;
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения движения по счету. "))
            {
                return;
            }
            var moves = new UltraGrid { Dock = DockStyle.Fill, ReadOnly = true };
            using (var form = new Form { Text = "Движение по счету", ClientSize = new Size(700, 300), ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
            {
                form.Controls.Add(moves);
                moves.DataSource = Misc.UnPackData<DataSet>((byte[])((ServerQueryResult)result).D);
                form.ShowDialog(this);
            }
        }

        protected override object ArgResolver(string arg, string pressedToolCode, string[] args)
        {
            switch (arg)
            {
                case "GRID":
                    return m_grid;
                case "CODE":
                    return m_lsDocument.Schema.ObjectCode;
                case "DOC_SCHEMA":
                    return m_lsDocument.Schema;
                case "EXPORT_DATA":
                    return m_lsDocument.GetExcelPrintParams();
                default:
                    return base.ArgResolver(arg, pressedToolCode, args);
            }
        }
    }
}
