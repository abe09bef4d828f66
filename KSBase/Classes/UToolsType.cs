namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Тип элемента панели инструментов
    /// </summary>
    public enum UToolsType
    {
        /// <summary>
        /// Numbers are fixed explicitly, so members must not be renumbered.
        /// </summary>
        Button = 0,
        ToolbarPopup = 1,
        MenuPopup = 2,
        MDIWindowList = 3,
        StateButton = 4
    }
}
