using System.Drawing;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Форма документа: поля формы из схемы и их значения
    /// </summary>
    public class FormDocument : Form
    {
        public FormDocument(Document document, bool modal)
        {
            Text = string.Format("{0} [{1}]", document.Schema.ObjectName, document.Link);
            ClientSize = new Size(500, 400);
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            grid.Columns.Add("field", "Поле");
            grid.Columns.Add("value", "Значение");
            foreach (ColumnDescription cd in document.Schema.ControlsList)
            {
                string alias = string.IsNullOrEmpty(cd.Alias) ? document.Schema.ResolveAlias("1") : cd.Alias;
                grid.Rows.Add(cd.Title, document.GetText(new DataCoordinates(alias, cd.FieldData)));
            }
            Controls.Add(grid);
            if (!modal && Application.OpenForms.Count > 0 && Application.OpenForms[0].IsMdiContainer)
            {
                MdiParent = Application.OpenForms[0];
            }
        }
    }
}
