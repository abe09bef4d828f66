namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// делегат события обработки столбца
    /// </summary>
    /// <param name="coord"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public delegate bool ColumnHandler(IDataCoordinates coord, object value);

    /// <summary>
    /// интерфейс базовых событий элемента
    /// </summary>
    public interface IBaseEvents
    {
        /// <summary>
        /// событие вызывается если необходимо выполнить вызов c помощью контрола
        /// в этом же событии мы можем выполнить обработку вызова
        /// при этом элемент находится в режиме редактирования
        /// </summary>
        event ColumnHandler CallDictionary;

        /// <summary>
        /// событие вызывается для проверки корректности значений после изменения сказяний контрола
        /// </summary>
        event ColumnHandler Validate;

        /// <summary>
        /// событие вызывается для обработки значений после изменения сказяний контрола
        /// с помощью макросов
        /// </summary>
        event ColumnHandler Changed;
    }
}
