/*
 * Lets the user tick values of a REFER property in a reference list and save them. On Load,
 * ObjectManager loads the property's data, and the property renders it into m_grid and m_table; a
 * load or render error closes the form. Checkbox edits are committed at once, so CellValueChanged
 * sees each tick. In single-select mode that handler also clears the previously ticked row. The
 * m_changed flag tracks unsaved ticks: Save sends them through the property to the web service,
 * and closing with unsaved ticks asks whether to save. The sort, totals and search buttons hand
 * their work to the property.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Выбор значений настройки типа REFER (SINGLE_REFER - одного) из справочного списка: отметки в гриде,
    /// сортировка, итоги, поиск, сохранение через веб-сервис
    /// </summary>
    public class FormDocumentSettingsRefer : BoundsStorableForm
    {
        /// <summary>
        /// The property being edited does the loading, rendering, unchecking, sorting, totals,
        /// search and saving that this form triggers.
        /// </summary>
        readonly DocPropertyRefer m_property;
        readonly UltraGrid m_grid = new UltraGrid();
        readonly DataTable m_table = new DataTable("refer");
        readonly FlowLayoutPanel m_buttons = ButtonPanel.Create();
        /// <summary>
        /// Set by any checkbox edit and cleared only by a successful save; FormClosing asks to save
        /// only while it is true.
        /// </summary>
        bool m_changed;
        /// <summary>
        /// Raised while UncheckPrev changes other rows, so the value changes that it causes are not
        /// handled as user edits.
        /// </summary>
        bool m_checking;

        public FormDocumentSettingsRefer(DocPropertyRefer property)
        {
            m_property = property;
            Text = property.PropertyDescription[0];
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(560, 380);
            m_grid.Dock = DockStyle.Fill;
            m_grid.AllowUserToAddRows = m_grid.AllowUserToDeleteRows = false;
            Controls.Add(m_grid);
            Controls.Add(m_buttons);
            CancelButton = m_buttons.AddButton("Выход", (s, e) => Close());
            m_buttons.AddButton("Сохранить", (s, e) => { if (Save()) Close(); });
            m_buttons.AddButton("Поиск", (s, e) => Search());
            m_buttons.AddButton("Итоги", (s, e) => m_property.ShowTotalForm());
            // The grid is re-sorted only when the sort form is confirmed; a cancelled form leaves
            // the order as it was.
            m_buttons.AddButton("Сортировка", (s, e) => { if (m_property.ShowSortForm()) m_property.SortGrid(); });
            // A checkbox click only marks the cell dirty. Committing at once raises
            // CellValueChanged immediately, rather than when the cell loses focus, so m_changed
            // and single selection follow every click.
            m_grid.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (m_grid.IsCurrentCellDirty)
                {
                    m_grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            m_grid.CellValueChanged += Grid_CellValueChanged;
            Load += FormDocumentSettingsRefer_Load;
            FormClosing += FormDocumentSettingsRefer_FormClosing;
            LoadBounds();
        }

        void FormDocumentSettingsRefer_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Открытие формы выбора данных типа REFER.");
            // The load result is not returned here; it is read afterwards from LoadResult.
            ObjectManager.PrepareManager(m_property).LoadWithProgress();
            // When ShowErrMsg returns true, the form closes instead of showing an empty grid; the
            // same applies when rendering fails below.
            if (CommonUtils.ShowErrMsg(m_property.LoadResult, "Ошибка получения данных. "))
            {
                Close();
                return;
            }
            if (!m_property.RenderData(m_grid, m_table))
            {
                MessageBox.Show("Ошибка вывода данных.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }
            // Rows[0] exists only when the list is not empty, so the first row is activated only
            // then.
            if (m_grid.Rows.Count > 0)
            {
                m_grid.ActiveRow = m_grid.Rows[0];
            }
        }

        /// <summary>Отметка строки; для SINGLE_REFER снимается отметка с прежней строки</summary>
        void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Skips header cells (RowIndex -1), every column of band 0 whose style is not
            // CheckBox, and the changes that UncheckPrev raises.
            if (m_checking || e.RowIndex < 0 || m_grid.DisplayLayout.Bands[0].Columns[e.ColumnIndex].Style != ColumnStyle.CheckBox)
            {
                return;
            }
            m_changed = true;
            // Only a cell that has just become checked (its text equals "true" in any case) clears
            // the previous row. Unticking a row in single-select mode therefore leaves the other
            // rows as they are.
            if (!m_property.AllowMutliSelect && "true".Equals(m_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Text, StringComparison.InvariantCultureIgnoreCase))
            {
                m_checking = true;
                m_property.UncheckPrev(e.RowIndex);
                m_checking = false;
            }
        }

        void Search()
        {
            // The "not found" message appears only when the search form was confirmed and
            // SearchData found nothing; cancelling the form shows no message.
            if (m_property.ShowSearchForm() && !m_property.SearchData())
            {
                MessageBox.Show("Данные не найдены.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        bool Save()
        {
            ClientLogger.Debug("Сохранение данных типа REFER.");
            // Ending the edit first makes the last checkbox change part of what is saved.
            m_grid.EndEdit();
            if (CommonUtils.ShowErrMsg(m_property.SaveToWebService(), "Ошибка сохранения. "))
            {
                return false;
            }
            // The flag is cleared only after a successful save, so a failed save still triggers
            // the prompt on close.
            m_changed = false;
            return true;
        }

        void FormDocumentSettingsRefer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Bounds are saved on every close attempt, including one that is cancelled below.
            SaveBounds();
            if (!m_changed)
            {
                return;
            }
            DialogResult dr = MessageBox.Show("Сохранить измененные данные?", "Внимание", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // Cancel keeps the form open. Yes keeps it open only if the save fails. No, or Yes
            // with a successful save, lets it close.
            e.Cancel = dr == DialogResult.Cancel || (dr == DialogResult.Yes && !Save());
            // The flag stays true only when the close is cancelled. Answering No clears it, so the
            // prompt is not repeated.
            m_changed = m_changed && e.Cancel;
        }
    }
}
