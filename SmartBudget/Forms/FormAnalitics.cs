/*
 * Edits analytic signs for a set of marked documents given by an object code and link strings.
 * OnLoad fetches the signs once through AnaliticSigns.LoadSigns and fills a checked list. Each
 * sign's NOTE is kept in m_notes at the same index as its list item. Saving sends only signs in a
 * definite state, as flag and NOTE pairs, so signs left grey are not sent. The form closes as
 * Cancel on a load failure or Close, and as Yes only after a save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Аналитические признаки отмеченных документов: отмеченный признак есть у всех документов, серый - у части.
    /// Сохранение ставит или снимает признаки, отметка которых не серая; DialogResult.Yes - признаки сохранены
    /// </summary>
    public class FormAnalitics : Form
    {
        private readonly string m_code;
        private readonly string[] m_links;
        /// <summary>Линки признаков (NOTE) в порядке строк списка</summary>
        private readonly List<string> m_notes = new List<string>();
        /// <summary>
        /// CheckOnClick toggles an item on a single click. A grey item the user clicks takes a
        /// definite state and is then included in the save.
        /// </summary>
        private readonly CheckedListBox m_signs = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };

        public FormAnalitics(string code, string[] links)
        {
            m_code = code;
            m_links = links;
            Name = "FormAnalitics";
            Text = "Аналитические признаки";
            ClientSize = new Size(400, 300);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;

            var saveButton = new Button { Text = "Сохранить" };
            saveButton.Click += saveButton_Click;
            var closeButton = new Button { Text = "Закрыть", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { closeButton, saveButton });
            Controls.Add(m_signs);
            // The count shown is the number of links passed in, not the number of signs loaded.
            Controls.Add(new Label { Dock = DockStyle.Top, Text = String.Format("Отмечено документов: {0}", links.Length) });
            Controls.Add(buttons);
            CancelButton = closeButton;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ServerResult result = AnaliticSigns.LoadSigns(m_code, m_links);
            // Без признаков форма закрывается сразу после сообщения об ошибке
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения аналитических признаков. "))
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            // The result payload is cast to a DataSet. Its first table holds one row per sign with
            // the NOTE, NAME and checked columns.
            foreach (DataRow row in ((DataSet)((ServerQueryResult)result).D).Tables[0].Rows)
            {
                m_notes.Add(row["NOTE"].ToString());
                // checked is compared as text: "1" means all documents have the sign and "2" means
                // only some. Any other value, including empty, shows as unchecked.
                string state = row["checked"].ToString();
                // серая отметка под Mono не отличается от обычной - признак части документов назван и в тексте
                int index = m_signs.Items.Add(row["NAME"] + (state == "2" ? " (у части документов)" : ""));
                m_signs.SetItemCheckState(index, state == "1" ? CheckState.Checked : state == "2" ? CheckState.Indeterminate : CheckState.Unchecked);
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // Each entry is a pair of flag ("1" or "0") and sign NOTE, built from the list state
            // at the moment of saving.
            var checks = new List<string[]>();
            for (int i = 0; i < m_notes.Count; i++)
            {
                CheckState state = m_signs.GetItemCheckState(i);
                // Grey items are skipped. For example, with states Checked, Indeterminate and
                // Unchecked for notes A, B and C, the request carries {"1", A} and {"0", C}, and B
                // is not sent.
                if (state != CheckState.Indeterminate)
                {
                    checks.Add(new[] { state == CheckState.Checked ? "1" : "0", m_notes[i] });
                }
            }
            // При ошибке форма остается открытой
            if (CommonUtils.ShowErrMsg(AnaliticSigns.SaveSigns(m_code, m_links, checks.ToArray()), "Ошибка сохранения аналитических признаков. "))
            {
                return;
            }
            // Setting DialogResult closes the modal form with the value that tells the caller
            // signs were saved.
            DialogResult = DialogResult.Yes;
        }
    }
}
