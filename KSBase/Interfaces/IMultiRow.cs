namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Предоставляет возможность работы с многострочными контролами в которых
    /// есть возможность незамедлительно добавлять и удалять строки в уже заданной позиции
    /// </summary>
    public interface IMultiRowControl : IMultiRow
    {
        /// <summary>
        /// Добавляет новую строку к сущности
        /// </summary>
        /// <returns></returns>
        bool AddRow();

        /// <summary>
        /// Возвращает координаты активной ячейки
        /// </summary>
        IDataCoordinates GetActiveCellCoord();

        /// <summary>
        /// Разрешает/запрещает редактирование указанной строки
        /// </summary>
        /// <param name="rowNum">Номер строки в потоке.</param>
        /// <param name="state">Текущее состояние.</param>
        void SetRowEditable(int rowNum, bool state);
    }

    /// <summary>
    /// Предоставляет возможность выполнения добавления и удаления записи в многострочном списке
    /// </summary>
    public interface IMultiRow
    {
        /// <summary>
        /// Adds or removes the record at the given coordinates. For multi-row controls these are
        /// MultiRowCoord, which carry the row number.
        /// </summary>
        bool AddRow(IDataCoordinates coords);
        bool DeleteRow(IDataCoordinates coords);
    }
}
