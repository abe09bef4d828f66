namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Тип панели инструментов
    /// </summary>
    public enum UToolbarType
    {
        /// <summary>
        /// Explicit values, so numbers already stored stay tied to the same member.
        /// </summary>
        MainMenu = 0,
        ToolBar = 1
    }
}
