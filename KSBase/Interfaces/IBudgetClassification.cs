using System.Data;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Интерфейс, получающий значения полей сущности через внейшюю классификацию
    /// </summary>
    public interface IBudgetClassification
    {
        /// <summary>
        /// Получает значения столбца извне классификации
        /// </summary>
        /// <param name="fieldName">Клиентский код поля</param>
        /// <param name="calledRow">Строка, на основании которой нужно получить значение</param>
        /// <returns></returns>
        string GetRelationFieldValue(string fieldName, DataRow calledRow);
    }
}
