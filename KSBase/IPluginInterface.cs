namespace VALSANO.Web.SmartBudget.KSBase
{
    // !!!!!!!!!!!!!!!!!!!!!!!!!! ВНИМАНИЕ !!!!!!!!!!!!!!!!!!!!!!!!!!!
    // ПРи добавлении/ удалении/ редактировании данного класса 
    // Следует перекомпилировать клиентскую часть системы
    // (сборку SmartBudget) !!!!
    //
    // Основной интерфейс плагинов

    /// <summary>
    /// Основной интерфейс для связи с плагинами.
    /// </summary>
    public interface IPluginInterface
    {
        /// <summary>
        /// Основной метод для выполнения объекта.
        /// </summary>
        /// <param name="callParameters">Параметры вызова.</param>
        /// <returns></returns>
        object Execute(object[] callParameters);
    }
}
