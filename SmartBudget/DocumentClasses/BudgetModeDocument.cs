/*
 * Fills an indicator document from budget-classification dictionary records, given their ids.
 * FillDocument finds the schema control for the account, filters its dictionary by the account id,
 * and writes both the found code and the id itself. If a correspondent id is also given, it
 * filters the correspondent control's dictionary by LINK and writes every returned column into the
 * field it maps to. A missing input, control, dictionary or empty result ends the method quietly,
 * keeping any values already written.
 */
using System;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Документ-представление для индикатора в режиме использования справочника бюджетной классификации
    /// </summary>
    internal class BudgetModeDocument : Document
    {
        /// <summary>
        /// Код элемента, содержащего идентификатор записи счета БК
        /// </summary>
        public const string COLUMN_BUDG_ACCOUNT = "column_doc_budg_account";

        /// <summary>
        /// Код элемента, содержащего идентификатор записи корреспондиующего счета БК
        /// </summary>
        public const string COLUMN_BUDG_CORR = "column_doc_budg_ccorr";

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="link"></param>
        /// <param name="documentsList"></param>
        public BudgetModeDocument(IDocumentSchema schema, string link, IDocumentList documentsList)
            : base(schema, link, documentsList)
        {
        }

        /// <summary>
        /// Заполнить документ
        /// </summary>
        /// <param name="baccount">Id записи счета БК</param>
        /// <param name="bcorr">Id записи корреспондиующего счета БК</param>
        public void FillDocument(string baccount, string bcorr)
        {
            if (Misc.IsStringEmpty(baccount))
                return;

            ColumnDescription accountControl = null;
            // The first control whose ObjCode equals COLUMN_BUDG_ACCOUNT, ignoring case, is used;
            // it must have a FieldKey to receive the record id.
            foreach (ColumnDescription item in Schema.ControlsList)
            {
                if (item.ObjCode.Equals(COLUMN_BUDG_ACCOUNT, StringComparison.InvariantCultureIgnoreCase))
                {
                    accountControl = item;
                    break;
                }
            }

            if (accountControl == null || Misc.IsStringEmpty(accountControl.FieldKey))
                return;

            var coordinates = new DataCoordinates(accountControl.Alias, accountControl.FieldData);

            var dict = m_macroProcessor.GetDictionary(coordinates);
            if (dict == null)
                return;

            dict.Filtered = true;
            // The id is inserted unquoted, so a baccount of 42 gives the filter BACCOUNT=42.
            dict.CustomFilter = String.Format("BACCOUNT={0}", baccount);

            // Only when Prepare succeeds is the first dictionary value written into the control's
            // FieldData, followed by baccount into its FieldKey on the same alias.
            if (!dict.Prepare())
                return;

            // устанавливаем значение кода индикатора
            SetValue(coordinates, dict.Values[0]);

            // и Id записи
            coordinates.Field = accountControl.FieldKey;

            SetValue(coordinates, baccount);

            // для корреспондирующего счета
            if (Misc.IsStringEmpty(bcorr))
                return;

            ColumnDescription corrControl = null;
            foreach (ColumnDescription item in Schema.ControlsList)
            {
                if (item.ObjCode.Equals(COLUMN_BUDG_CORR, StringComparison.InvariantCultureIgnoreCase))
                {
                    corrControl = item;
                    break;
                }
            }

            if (corrControl == null || Misc.IsStringEmpty(corrControl.FieldKey))
                return;

            // Coordinates are rebuilt for the correspondent control, which may use a different
            // alias and field than the account control.
            coordinates = new DataCoordinates(corrControl.Alias, corrControl.FieldData);

            dict = m_macroProcessor.GetDictionary(coordinates);
            if (dict == null)
                return;

            dict.Filtered = true;
            dict.CustomFilter = String.Format("LINK={0}", bcorr);

            if (!dict.Prepare())
                return;

            // GetCallAliases turns the dictionary's column fields into alias and field pairs. The
            // value at index i is written to pair i, so both lists must keep the same order and
            // length.
            var fields = GetCallAliases(dict.GetColumnsFields());

            for (var i = 0; i < fields.Length; i++)
            {
                var field = fields[i];

                SetValue(new DataCoordinates(field[0], field[1]), dict.Values[i]);
            }
        }
    }
}
