/*
 * Contract for drawing into a WinForms container, optionally with an Infragistics tooltip manager.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolTip;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IDrawable
    {
        void Draw(Control container);
        void Draw(Control container, UltraToolTipManager uttm);
    }
}
