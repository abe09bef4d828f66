/*
 * Edits the budget classification fields of a host document through a separate view document.
 * OnLoad loads the schema named by the first argument, builds a BudgetModeDocument from it, fills
 * it from the account and correspondent arguments or from the host's key fields, and draws it into
 * the container panel. Save copies every schema control's data and key fields back into same-named
 * host columns. m_schema must be loaded before KeyValue or Save runs, because both read it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Режим бюджета: поля бюджетной классификации документа-представления (BudgetModeDocument) схемы args[0]
    /// (BUDGET_MODE) - счет БК и корреспондент, заполненные по записи счета БК args[1] и корреспондента args[2] (без них -
    /// по ключевым полям счета и корреспондента документа) и выбираемые из их справочников. ОК - значения и ключи
    /// полей в одноименные поля основной таблицы документа
    /// </summary>
    public class FormBudgetMode : Form
    {
        /// <summary>
        /// Schema code used when args[0] is missing or empty.
        /// </summary>
        private const string SCHEMA = "BUDGET_MODE";

        private readonly IDocument m_document;
        private readonly string[] m_args;
        /// <summary>
        /// Fills the whole form; the mode view is drawn into it in OnLoad.
        /// </summary>
        private readonly Panel m_container = new Panel { Dock = DockStyle.Fill };
        private DocumentSchema m_schema;
        private BudgetModeDocument m_mode;

        public FormBudgetMode(IDocument document, string[] args)
        {
            m_document = document;
            m_args = args;
            Controls.Add(m_container);
            FormBC.InitDialog(this, "Режим бюджета", new Size(460, 160), Save);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_schema = new DocumentSchema(Arg(0, SCHEMA));
            // On failure the dialog result becomes Cancel, m_mode stays null and nothing is drawn.
            if (!FormBasis.LoadSchema(m_schema, "Ошибка получения схемы режима бюджета. "))
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            m_mode = new BudgetModeDocument(m_schema, "0", null);
            // Values are loaded, then filled from the account and correspondent records, then
            // drawn, so the view shows the filled values.
            m_mode.LoadValues();
            // For args {"", "", "42"}: the schema is BUDGET_MODE, the account comes from the
            // host's key field for COLUMN_BUDG_ACCOUNT and the correspondent is "42". Both
            // KeyValue calls run even when the arguments are present, because defaults are
            // evaluated before Arg is called.
            m_mode.FillDocument(Arg(1, KeyValue(BudgetModeDocument.COLUMN_BUDG_ACCOUNT)), Arg(2, KeyValue(BudgetModeDocument.COLUMN_BUDG_CORR)));
            m_mode.Draw(m_container);
        }

        private string Arg(int index, string defaultValue)
        {
            // An element is used only if the array reaches the index and the element is non-empty;
            // otherwise the default is returned.
            return m_args.Length > index && !Misc.IsStringEmpty(m_args[index]) ? m_args[index] : defaultValue;
        }

        /// <summary>Значение в документе ключевого поля элемента objCode схемы режима ("" - нет)</summary>
        private string KeyValue(string objCode)
        {
            // Matching ignores case; if several elements share a code, the first one wins.
            ColumnDescription cd = m_schema.ControlsList.Cast<ColumnDescription>().FirstOrDefault(c => c.ObjCode.Equals(objCode, StringComparison.InvariantCultureIgnoreCase));
            // Returns "" if there is no such element or it has no key field; otherwise returns the
            // host's text in the table at alias "1".
            return cd == null || Misc.IsStringEmpty(cd.FieldKey) ? "" : m_document.GetText(new DataCoordinates(m_document.Schema.ResolveAlias("1"), cd.FieldKey));
        }

        private bool Save()
        {
            // Commits an edit still in progress in the view, so the values copied below include
            // it.
            m_mode.View.EndEdit();
            string alias = m_document.Schema.ResolveAlias("1");
            foreach (ColumnDescription cd in m_schema.ControlsList)
            {
                // Each control gives up to two fields and skips empty names; if FieldData equals
                // FieldKey, the same column is written twice.
                foreach (string field in new[] { cd.FieldData, cd.FieldKey }.Where(f => !Misc.IsStringEmpty(f)))
                {
                    var target = new DataCoordinates(alias, field);
                    // Columns the host table lacks are skipped without notice.
                    if (m_document.HasColumn(target))
                    {
                        // The source is the mode document's own alias for this control; the field
                        // name is the same on both sides.
                        m_document.SetValue(target, m_mode.GetValue(new DataCoordinates(m_mode.GetAlias(cd), field)));
                    }
                }
            }
            // Always reports success.
            return true;
        }
    }
}
