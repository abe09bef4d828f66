namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Результат проверки соединения с веб-сервисом и SQL-сервером (LoginManager.TestConnection)
    /// </summary>
    public class LoginResult
    {
        public bool WebServiceAccessible { get; set; }

        public string WebServiceAccessErrorMessage { get; set; }

        public SqlConnectResult SqlConnectResult { get; set; }

        public string SqlConnectErrorMessage { get; set; }

        /// <summary>
        /// Можно работать без соединения (с локальными документами)
        /// </summary>
        public bool AllowOffline { get; set; }
    }
}
