/*
 * Makes every form that is not a dialog a child of the first MDI container found among
 * Application.OpenForms when the form is constructed. Dialog forms skip the search and stay
 * top-level windows.
 */
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Дочернее окно главной формы (MDI); диалоговая форма остается отдельным окном
    /// </summary>
    public class BaseMDIChildForm : BoundsStorableForm
    {
        public BaseMDIChildForm() : this(false)
        {
        }

        public BaseMDIChildForm(bool isDialogForm)
        {
            if (isDialogForm)
            {
                return;
            }
            foreach (Form form in Application.OpenForms)
            {
                if (form.IsMdiContainer)
                {
                    MdiParent = form;
                    break;
                }
            }
        }
    }
}
