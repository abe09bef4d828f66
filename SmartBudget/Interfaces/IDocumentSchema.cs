using System.Collections;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Схема документа
    /// </summary>
    public interface IDocumentSchema
    {
        /// <summary>Код объекта</summary>
        string ObjectCode { get; }

        /// <summary>Наименование объекта</summary>
        string ObjectName { get; }

        /// <summary>Линк объекта</summary>
        string ObjectLink { get; }

        /// <summary>Колонка линка документа в списке</summary>
        string CloseCode { get; }

        /// <summary>SQL удаления документов</summary>
        string RemoveObjectMethodSQL { get; }

        /// <summary>Модули, вызываемые при открытии документа из списка (xml)</summary>
        string ObjectInitEditMethod { get; }

        /// <summary>Элементы управления формы документа (ColumnDescription)</summary>
        IEnumerable ControlsList { get; }

        /// <summary>Колонки списка документов (ColumnDescription)</summary>
        IEnumerable DocListColumns { get; }

        /// <summary>Алиас таблицы по ее номеру; если не найден - сам номер</summary>
        string ResolveAlias(string num);

        // электронный обмен
        /// <summary>Схемы таблиц документа (для временных таблиц электронного приема)</summary>
        TableSchemaCollection TableSchemas { get; }
    }
}
