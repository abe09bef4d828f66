using System;
using System.Data;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Описание поля формы документа или колонки списка (строка GET_OBJECT_FIELDS)
    /// </summary>
    public class ColumnDescription
    {
        public ColumnDescription(DataRow row)
        {
            ObjCode = Get(row, "OBJ_CODE");
            FieldData = Get(row, "FIELD_DATA");
            FieldKey = Get(row, "FIELD_KEY");
            ControlSourceEdit = Get(row, "CONTROL_SOURCE_EDIT");
            Alias = Get(row, "CALIAS").ToLower().Trim();
            Title = Get(row, "TITLE");
        }

        /// <summary>Алиас таблицы документа; пустой - таблица "1"</summary>
        public string Alias { get; set; }

        /// <summary>Код поля</summary>
        public string ObjCode { get; private set; }

        /// <summary>Поле ключа (id выбранного значения)</summary>
        public string FieldKey { get; private set; }

        /// <summary>Поле данных</summary>
        public string FieldData { get; private set; }

        /// <summary>Поле документа, из которого берется значение, если поля данных в нем нет</summary>
        public string ControlSourceEdit { get; private set; }

        /// <summary>Заголовок</summary>
        public string Title { get; private set; }

        private static string Get(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? Convert.ToString(row[column]) : "";
        }
    }
}
