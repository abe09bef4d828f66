using System;
using System.Collections.Specialized;
using System.Data;
using System.Xml;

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
            ClassName = Get(row, "CLASS_NAME");
            Attributes = ParseAttributes(Get(row, "ATTRIBUTES"));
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

        /// <summary>Класс элемента управления формы (TEXT_CLASS, NUMBER_CLASS, DATE_CLASS, CHECK_CLASS, DICT_CLASS, GRID_CLASS)</summary>
        public string ClassName { get; private set; }

        /// <summary>Атрибуты элемента (&lt;Attr&gt;&lt;Ctrl&gt;&lt;prop name="..."&gt;значение&lt;/prop&gt;...): required, dictionary, height...</summary>
        public StringDictionary Attributes { get; private set; }

        private static StringDictionary ParseAttributes(string xml)
        {
            var attributes = new StringDictionary();
            if (xml.Trim().Length == 0)
            {
                return attributes;
            }
            var doc = new XmlDocument { XmlResolver = null };
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return attributes;
            }
            foreach (XmlElement prop in doc.GetElementsByTagName("prop"))
            {
                attributes[prop.GetAttribute("name").Trim()] = prop.InnerText.Trim();
            }
            return attributes;
        }

        /// <summary>Значение колонки строки как текст; нет колонки - пустое</summary>
        internal static string Get(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? Convert.ToString(row[column]) : "";
        }
    }
}
