/*
 * Window that lists a document's settings for a chosen user and lets the user edit or reset them.
 * On load it fetches the user list. Choosing a user fetches that user's settings and rebuilds both
 * the property list and the grid; the first choice happens when index 0 is selected. Grid row i
 * always shows m_properties[i], and Current relies on that. Every successful edit or reset reloads
 * the settings from the server.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Настройки документа: свойства (REFER, SINGLE_REFER - DocPropertyRefer, OPERATION - DocPropertyOper) со значениями
    /// выбранного пользователя; правка каждого в своей форме, сброс значения пользователя или всех
    /// </summary>
    public class FormDocumentSettings : BoundsStorableForm
    {
        readonly string m_code;
        /// <summary>
        /// Shared with every property object, so each of them sees the user chosen at the moment.
        /// </summary>
        readonly DocumentSettingsUsers m_users = new DocumentSettingsUsers();
        /// <summary>
        /// Kept in step with the grid rows: each property is added just before its row, and unknown
        /// types get neither.
        /// </summary>
        readonly List<DocPropertyBase> m_properties = new List<DocPropertyBase>();
        readonly ComboBox m_userBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 8), Width = 300 };
        readonly DataGridView m_grid = new DataGridView();
        readonly FlowLayoutPanel m_buttons = ButtonPanel.Create();
        readonly Button m_resetButton;
        readonly Button m_resetAllButton;

        public FormDocumentSettings(string code)
        {
            m_code = code;
            Text = "Настройки документа";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(600, 320);
            var top = new Panel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.Add(new Label { Text = "Пользователь", Location = new Point(8, 11), AutoSize = true });
            top.Controls.Add(m_userBox);
            m_grid.Dock = DockStyle.Fill;
            m_grid.ReadOnly = true;
            m_grid.AllowUserToAddRows = m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_grid.MultiSelect = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_grid.Columns.Add("name", "Настройка");
            m_grid.Columns.Add("value", "Значение");
            // The fill-docked grid is added first, so it is at the front of the z-order and docks
            // last, taking the space the top panel and the button panel leave.
            Controls.Add(m_grid);
            Controls.Add(top);
            Controls.Add(m_buttons);
            CancelButton = m_buttons.AddButton("Закрыть", (s, e) => Close());
            m_resetAllButton = m_buttons.AddButton("Сбросить для всех", (s, e) => Reset(true));
            m_resetButton = m_buttons.AddButton("Сбросить", (s, e) => Reset(false));
            m_buttons.AddButton("Изменить", (s, e) => EditProperty());
            m_grid.CellDoubleClick += (s, e) => EditProperty();
            m_grid.SelectionChanged += (s, e) => EnableButtons();
            m_userBox.SelectedIndexChanged += (s, e) =>
            {
                // Combo items were added in the same order as Users, so the selected index points
                // to that user's row.
                m_users.CurrentUid = m_users.Users[m_userBox.SelectedIndex][0];
                LoadProperties();
            };
            Load += FormDocumentSettings_Load;
            FormClosing += (s, e) => SaveBounds();
            LoadBounds();
        }

        void FormDocumentSettings_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug(String.Format("Открытие настроек документа {0}.", m_code));
            // If the user list cannot be loaded, the error is shown and the window is closed.
            if (CommonUtils.ShowErrMsg(m_users.Load(), "Ошибка получения списка пользователей. "))
            {
                Close();
                return;
            }
            m_userBox.Items.AddRange(m_users.Users.Select(u => (object)u[1]).ToArray());
            // Selecting the first user raises SelectedIndexChanged, which does the first
            // LoadProperties; with no users the grid stays empty.
            if (m_userBox.Items.Count > 0)
            {
                m_userBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Свойства настроек со значениями выбранного пользователя (GetSettingsParams)
        /// </summary>
        void LoadProperties()
        {
            ServerResult res;
            try
            {
                // res first holds the proxy check and is replaced by the settings query only when
                // that check succeeded, so one error display covers both steps.
                res = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (res.S)
                {
                    res = ((ServerGetResult)res).Service.GetSettingsParams(SmartClientSettings.ConnectionString, m_code, m_users.CurrentUid, null);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения настроек документа через Web-сервис. ", ex);
                res = ServiceWrapper.GetResultObject(null, ex);
            }
            if (CommonUtils.ShowErrMsg(res, "Ошибка получения настроек документа. "))
            {
                return;
            }
            // The row position is kept across the reload: with row 3 selected and five rows
            // returned, row 3 is selected again; with two rows returned, the position is not
            // restored.
            int current = m_grid.CurrentRow == null ? 0 : m_grid.CurrentRow.Index;
            m_properties.Clear();
            m_grid.Rows.Clear();
            // In each description, index 0 is the grid caption, index 2 the type, and index 1
            // appears only in the warning; the whole row goes to the property constructor.
            foreach (string[] descr in Misc.UnPackData<string[][]>(((ServerQueryResult)res).D as byte[]))
            {
                DocPropertyBase property = CreateProperty(descr);
                if (property == null)
                {
                    ClientLogger.Warn(String.Format("Неизвестный тип настройки {0}: {1}", descr[1], descr[2]));
                    continue;
                }
                m_properties.Add(property);
                m_grid.Rows.Add(descr[0], property.DisplayValue);
            }
            if (current < m_grid.Rows.Count)
            {
                m_grid.CurrentCell = m_grid.Rows[current].Cells[0];
            }
            EnableButtons();
        }

        DocPropertyBase CreateProperty(string[] descr)
        {
            // The type is upper-cased invariantly, so "refer" and "REFER" both give
            // DocPropertyRefer; any other type returns null and its row is skipped.
            switch (descr[2].ToUpperInvariant())
            {
                case "REFER":
                case "SINGLE_REFER":
                    return new DocPropertyRefer(m_code, m_users, descr);
                case "OPERATION":
                    return new DocPropertyOper(m_code, m_users, descr);
                default:
                    return null;
            }
        }

        DocPropertyBase Current
        {
            // While the list and the grid are cleared and refilled, grid rows can exist without
            // matching properties; the index check then gives null instead of an out-of-range
            // exception.
            get { return m_grid.CurrentRow == null || m_grid.CurrentRow.Index >= m_properties.Count ? null : m_properties[m_grid.CurrentRow.Index]; }
        }

        void EnableButtons()
        {
            DocPropertyBase property = Current;
            // Resetting one user's value is enabled only for a user-level property while a
            // specific user is chosen, since "0" stands for all users.
            m_resetButton.Enabled = property != null && property.IsUserProperty && m_users.CurrentUid != "0";
            m_resetAllButton.Enabled = property != null && property.AllowResetAll;
        }

        void EditProperty()
        {
            DocPropertyBase property = Current;
            if (property == null)
            {
                MessageBox.Show("Не выбрана настройка.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            property.ShowEditForm();
            // Settings are reloaded only when the edit form reports changed data.
            if (property.DataChanged)
            {
                LoadProperties();
            }
        }

        void Reset(bool all)
        {
            DocPropertyBase property = Current;
            if (property == null)
            {
                return;
            }
            string question = all ? "Сбросить значение настройки для всех пользователей?" : "Сбросить значение настройки пользователя?";
            if (MessageBox.Show(question, "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                // ResetAll or ResetUserProperty returns a server result, and the grid reloads only
                // when no error was shown.
                if (!CommonUtils.ShowErrMsg(all ? property.ResetAll() : property.ResetUserProperty(), "Ошибка сброса настройки. "))
                {
                    LoadProperties();
                }
            }
            catch (NotSupportedException ex)
            {
                MessageBox.Show(ex.Message, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
