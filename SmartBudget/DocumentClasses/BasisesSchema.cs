/*
 * Builds a document schema around a single data table named by an alias, for a picker grid. Before
 * the base model is initialised, InitModel fills in what the schema lacks: an empty copy of the
 * given table as document values, and a default grid class row sized from GridWidth and
 * GridHeight. Afterwards every column control is bound to the alias, and the relations are reduced
 * to one relation on it.
 */
using System;
using System.Data;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема документа для окна выбора кода/показателя
    /// </summary>
    public class BasisesSchema : DocumentSchema
    {
        /// <summary>
        /// Высота
        /// </summary>
        public readonly int GridHeight = 200;

        /// <summary>
        /// Ширина
        /// </summary>
        public readonly int GridWidth = 500;

        /// <summary>
        /// Стандартный код схемы
        /// </summary>
        private const string OBJ_CODE = "BASISES";

        /// <summary>
        /// Псевдоним элемента таблицы
        /// </summary>
        private readonly string m_aliasName;

        /// <summary>
        /// Таблица
        /// </summary>
        private readonly DataTable m_docValuesTable;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="aliasName"></param>
        /// <param name="docValuesTable"></param>
        public BasisesSchema(string aliasName, DataTable docValuesTable)
            : this(OBJ_CODE, aliasName, docValuesTable)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="code"></param>
        /// <param name="aliasName"></param>
        /// <param name="docValuesTable"></param>
        public BasisesSchema(string code, string aliasName, DataTable docValuesTable)
            : base(code)
        {
            m_aliasName = aliasName;

            m_docValuesTable = docValuesTable;
        }

        protected override object InitModel(ObjectSchema schemaObject)
        {
            // Looks in the second table of object fields for a row whose CLASS_NAME is GRID_CLASS;
            // the filter expands to CLASS_NAME = 'GRID_CLASS'.
            var gridClass = schemaObject.ObjectFields.Tables[1].Select(String.Format("{0} = 'GRID_CLASS'",
                                                                                      "CLASS_NAME"));

            // нельзя если задали DocumentValues в свойствах схемы документа
            if (schemaObject.DocumentValues == null)
            {
                // Document values already set on the schema are kept as they are; otherwise a
                // DataSet holding one table is built.
                schemaObject.DocumentValues = new DataSet();

                var docValTable = m_docValuesTable.Copy();

                docValTable.TableName = m_aliasName;
                // Only the column structure of the supplied table is wanted. Rows are cleared, and
                // AcceptChanges leaves the empty table with no pending row states.
                docValTable.Rows.Clear();
                docValTable.AcceptChanges();

                schemaObject.DocumentValues.Tables.Add(docValTable);
            }

            if (gridClass.Length == 0)
            {
                // Without a grid class row a default one is added. Its width and height come from
                // GridWidth 500 and GridHeight 200, the grid stretches right and down, and its
                // menu is turned off.
                var newGridClassRow = schemaObject.ObjectFields.Tables[1].NewRow();

                newGridClassRow["OBJ_CODE"] = "GRID_BASISES";
                newGridClassRow["CLASS_NAME"] = "GRID_CLASS";

                newGridClassRow["ATTRIBUTES"] =
                    String.Format(
                        "<?xml version=\"1.0\" encoding=\"windows-1251\" ?><Attr><Ctrl><prop name=\"width\">{0}</prop><prop name=\"height\">{1}</prop>" +
                        "<prop name=\"extendtoright\">true</prop>" +
                        "    <prop name=\"extendtobottom\">true</prop>" +
                        "<prop name=\"GridHasMenu\">false</prop></Ctrl></Attr>"
                        , GridWidth, GridHeight);

                schemaObject.ObjectFields.Tables[1].Rows.Add(newGridClassRow);

                // AcceptChanges marks the added row as unchanged rather than added.
                schemaObject.ObjectFields.Tables[1].AcceptChanges();
            }

            var model = base.InitModel(schemaObject);

            if (model != null)
            {
                // устанавливаем код
                foreach (ColumnDescription item in ControlsList)
                    item.Alias = m_aliasName;

                if (!Relations.Contains(m_aliasName))
                {
                    // When no relation matches the alias, all existing relations are discarded,
                    // leaving exactly one.
                    Relations.Clear();

                    Relations.Add(new Relation(m_aliasName, 0, "", "1"));
                }
            }

            return model;
        }
    }
}
