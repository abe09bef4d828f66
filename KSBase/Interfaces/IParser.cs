namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Класс, отвечающий за парсинг sql скриптов для передачи как в таблицу, так и обратно.
    /// </summary>
    public interface IParser
    {
        #region Properties

        /// <summary>
        /// Scripts for creating the table and filling it with data.
        /// </summary>
        string SqlScriptCreate { get; }
        string SqlScriptInsert { get; }

        #endregion

        /// <summary>
        /// The two methods work as a pair: one replaces characters that cannot go into the script,
        /// the other restores line ends when data comes back.
        /// </summary>
        void ReplaceForbiddenSymbols();
        void RestoreLineEnds();
    }
}
