using System.Collections.Generic;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Describes where layout data is saved for a family of objects.
    /// </summary>
    public interface ILayout
    {
        /// <summary>
        /// возвращает код описания раскладки, привязанный к семейству объектов (проектов)
        /// </summary>
        /// <returns></returns>
        string GetSaveCode();

        /// <summary>
        /// возвращает имя папки, в которой находятся файлы объектов
        /// </summary>
        /// <returns></returns>
        string GetObjFolder();
    }

    public interface IDictionaryContainer
    {
        /// <summary>
        /// Gives the dictionary bound to the given coordinates.
        /// </summary>
        IDictionary GetDictionary(IDataCoordinates coord);
    }

    public interface IDictionary
    {
        /// <summary>
        /// определяет показывать ли иконку в форме контрола, если запись является системной
        /// </summary>
        bool MarkerEnabled { get; set; }

        /// <summary>
        /// определяет состоялась ли фильтрация контрола, или показаны все записи
        /// </summary>
        bool Filtered { get; set; }

        /// <summary>
        /// произвольный фильтр, который накладывается на контрол
        /// </summary>
        string CustomFilter { get; set; }

        /// <summary>
        /// Count, Values and MultiValues describe the selected records. MultiValues gives one array
        /// for each record.
        /// </summary>
        int Count { get; }

        string[] Values { get; }
        string[][] MultiValues { get; }

        /// <summary>
        /// получает/устанавливает ссылку на выделенную запись
        /// </summary>
        string[] SelectedLinks { get; set; }

        /// <summary>
        /// Подготовка словаря к работе
        /// </summary>
        /// <returns></returns>
        bool Prepare();
        /// <summary>
        /// Запуск UI словаря
        /// </summary>
        /// <returns></returns>
        bool Show();

        /// <summary>
        /// Gives the fields of the dictionary's columns as one string.
        /// </summary>
        string GetColumnsFields();
        /// <summary>
        /// Gives the maximum text length allowed for the given field.
        /// </summary>
        int GetMaxLength(string field);
        /// <summary>
        /// Gives every record, each as an array of its column values.
        /// </summary>
        object[][] GetAllValues();
    }
}
