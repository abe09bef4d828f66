/*
 * Shows the basis records of one document table in a grid built from a basis schema. OK then
 * either writes the edited records back or copies the code and description from a chosen record
 * into another table. OnLoad loads the schema through LoadSchema, fills a BasisesDocument from a
 * copy of the table and draws it into the container panel. Save, the OK callback, chooses its mode
 * by m_fields: when empty it replaces the whole table, otherwise it sets fields of the active grid
 * row into the target row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Основания: записи таблицы tableIndex документа в гриде схемы оснований (BASISES или schemaCode, грид
    /// GRID_BASISES, колонки - ее поля). Без полей кода и описания (просмотр оснований) ОК пишет записи в таблицу
    /// документа; с ними (реквизиты) - значения этих полей выбранной записи в одноименные поля таблицы targetIndex
    /// документа: в строку координат coord, если они в этой таблице, иначе в первую
    /// </summary>
    public class FormBasis : Form
    {
        private readonly Document m_document;
        private readonly int m_tableIndex;
        private readonly string m_schemaCode;
        private readonly string m_alias;
        private readonly string m_targetAlias;
        private readonly int m_targetRow;
        /// <summary>Поля кода и описания (пустые - нет)</summary>
        private readonly string[] m_fields;
        private readonly Panel m_container = new Panel { Dock = DockStyle.Fill };
        private BasisesDocument m_basises;

        public FormBasis(IDocument document, int tableIndex)
            : this((Document)document, tableIndex, null, 0, "", "", null)
        {
        }

        public FormBasis(Document document, int tableIndex, string schemaCode, int targetIndex, string descrAlias, string codeAlias, IDataCoordinates coord)
        {
            m_document = document;
            m_tableIndex = tableIndex;
            m_schemaCode = schemaCode;
            m_alias = document.Schema.ResolveAlias(tableIndex.ToString());
            m_targetAlias = document.Schema.ResolveAlias(targetIndex.ToString());
            // The row of coord is used only when its alias matches the target table, ignoring
            // case. Otherwise the first row (0) is used, for example when coord points into the
            // basis table itself.
            m_targetRow = coord != null && m_targetAlias.Equals(coord.Alias, StringComparison.InvariantCultureIgnoreCase) ? coord.GetRowNum() : 0;
            // Code comes before description, and empty names are dropped. When both are empty,
            // Save uses the viewing mode.
            m_fields = new[] { codeAlias, descrAlias }.Where(f => !Misc.IsStringEmpty(f)).ToArray();
            Controls.Add(m_container);
            FormBC.InitDialog(this, "Основания", new Size(540, 300), Save);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DataTable table = m_document.GetTable(m_alias, false);
            if (table == null)
            {
                ClientLogger.Error(String.Format("Нет таблицы {0} в документе {1}.", m_tableIndex, m_document.Schema.ObjectCode));
                MessageBox.Show(String.Format("В документе нет таблицы {0}.", m_tableIndex), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
                return;
            }
            // A null code, as passed by the short constructor, selects the default basis schema.
            // Any other code, even an empty one, goes to the coded constructor.
            var schema = m_schemaCode == null ? new BasisesSchema(m_alias, table) : new BasisesSchema(m_schemaCode, m_alias, table);
            if (!LoadSchema(schema, "Ошибка получения схемы оснований. "))
            {
                DialogResult = DialogResult.Cancel;
                return;
            }
            m_basises = new BasisesDocument(schema);
            // Values are loaded from a copy, so the document's table stays unchanged until Save.
            m_basises.LoadBasisValues(table.Copy());
            m_basises.FillDocument();
            m_basises.Draw(m_container);
        }

        /// <summary>Записи или поля выбранной записи - в документ; false - запись не выбрана</summary>
        private bool Save()
        {
            // Commits a grid edit still in progress so that GetTable and GetValue see it.
            m_basises.View.EndEdit();
            if (m_fields.Length == 0)
            {
                m_document.SmartReplace(m_alias, m_basises.GetTable(m_alias, false));
                return true;
            }
            IDataCoordinates chosen = m_basises.View.GetActiveGridCoord();
            // A missing active cell, or a row index at or beyond the row count, counts as no
            // selection. Returning false keeps the dialog open through InitDialog.
            if (chosen == null || chosen.GetRowNum() >= m_basises.GetRowCount(m_alias))
            {
                MessageBox.Show("Выберите запись.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            foreach (string field in m_fields)
            {
                // Each field of the chosen record is copied into the field of the same name in the
                // target row.
                m_document.SetValue(new MultiRowCoord(m_targetAlias, field, m_targetRow), m_basises.GetValue(new MultiRowCoord(m_alias, field, chosen.GetRowNum())));
            }
            return true;
        }

        /// <summary>Загружает схему; false - не загружена (ошибка показана)</summary>
        internal static bool LoadSchema(DocumentSchema schema, string prefix)
        {
            ObjectManager manager = ObjectManager.PrepareManager(schema);
            // Success needs both a prepared manager and a non-null result from Load. On failure,
            // the schema itself is passed to ShowErrMsg as the error source, with the given
            // prefix.
            if (manager != null && manager.Load() != null)
            {
                return true;
            }
            CommonUtils.ShowErrMsg(schema, prefix);
            return false;
        }
    }
}
