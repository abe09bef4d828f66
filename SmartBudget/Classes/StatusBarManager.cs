/*
 * Drives a progress indicator in an UltraStatusBar. StartProgress sets the operation text and the
 * mode. ShowProgress shows or hides the panel and starts or stops a 100 ms timer, and on each tick
 * the timer either advances the bar or hides it once the busy callback reports idle. When an
 * operation takes over the status panel, its old text is saved in m_statusText and restored when
 * progress is hidden. Both panels are looked up by key on every use, so a missing panel or a
 * disposed bar turns every call into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Прогресс длительной операции в строке состояния: панель "progress" и текст операции (в панели "status" -
    /// до конца операции)
    /// </summary>
    public class StatusBarManager
    {
        private const string PROGRESS_PANEL = "progress";
        private const string STATUS_PANEL = "status";

        private readonly UltraStatusBar m_statusBar;
        /// <summary>Занята ли еще операция; когда нет - прогресс скрывается (может быть null)</summary>
        private readonly Func<bool> m_isBusy;
        /// <summary>
        /// This is a Windows Forms timer, so Tick runs on the UI thread that owns the status bar,
        /// at 100 ms between steps.
        /// </summary>
        private readonly Timer m_timer = new Timer { Interval = 100 };
        private bool m_animate;
        /// <summary>Текст панели состояния до начала операции; вернется, когда прогресс скроют</summary>
        private string m_statusText;

        public StatusBarManager(UltraStatusBar statusBar, Func<bool> isBusy)
        {
            m_statusBar = statusBar;
            m_isBusy = isBusy;
            m_timer.Tick += Timer_Tick;
            ShowProgress = false;
        }

        /// <summary>
        /// Показывает или скрывает прогресс
        /// </summary>
        public bool ShowProgress
        {
            set
            {
                UltraStatusPanel panel = Panel(PROGRESS_PANEL);
                if (panel == null)
                {
                    return;
                }
                panel.Visible = value;
                panel.ProgressBarInfo.Value = 0;
                m_timer.Enabled = value;
                // The old text is restored only on hide, and only once. Clearing m_statusText lets
                // the next StartProgress capture a fresh value.
                if (!value && m_statusText != null && Panel(STATUS_PANEL) != null)
                {
                    Panel(STATUS_PANEL).Text = m_statusText;
                    m_statusText = null;
                }
            }
        }

        /// <summary>
        /// Начинает прогресс операции text; animate - бегущий прогресс, showInStatus - текст операции и в панели состояния
        /// </summary>
        public void StartProgress(string text, bool animate, bool showInStatus = false)
        {
            UltraStatusPanel panel = Panel(PROGRESS_PANEL);
            if (panel == null)
            {
                return;
            }
            m_animate = animate;
            panel.ToolTipText = text;
            panel.ProgressBarInfo.Value = 0;
            if (showInStatus && Panel(STATUS_PANEL) != null)
            {
                // The ?? chain keeps the first saved text when operations overlap, so a second
                // StartProgress does not store the first operation's text as the original.
                m_statusText = m_statusText ?? Panel(STATUS_PANEL).Text ?? "";
                Panel(STATUS_PANEL).Text = text;
            }
        }

        private UltraStatusPanel Panel(string key)
        {
            if (m_statusBar == null || m_statusBar.IsDisposed)
            {
                return null;
            }
            try
            {
                // A lookup that fails with KeyNotFoundException yields null, which every caller
                // treats as nothing to update.
                return m_statusBar.Panels[key];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            UltraStatusPanel panel = Panel(PROGRESS_PANEL);
            // When m_isBusy is null the timer never stops by itself, and only ShowProgress = false
            // hides the panel.
            if (panel == null || (m_isBusy != null && !m_isBusy()))
            {
                m_timer.Enabled = false;
                if (panel != null)
                {
                    panel.Visible = false;
                }
                return;
            }
            if (m_animate)
            {
                // Steps by a twentieth of Maximum and wraps modulo Maximum + 1. With Maximum 100
                // the values run 0, 5, ..., 100, then 105 % 101 = 4. Without animation the value
                // stays where it was set.
                panel.ProgressBarInfo.Value = (panel.ProgressBarInfo.Value + panel.ProgressBarInfo.Maximum / 20) % (panel.ProgressBarInfo.Maximum + 1);
            }
        }
    }
}
