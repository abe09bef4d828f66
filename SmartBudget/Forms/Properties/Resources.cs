namespace VALSANO.Web.SmartBudget.Forms.Properties
{
    /// <summary>
    /// Строковые ресурсы форм: тексты хода длительных операций в строке состояния
    /// </summary>
    public static class Resources
    {
        /// <summary>Электронный прием: разбор файла и получение списка документов</summary>
        public const string ProgressEDEAnalyze = "Анализ файла электронного приема...";

        /// <summary>Электронный прием: сохранение отобранных документов</summary>
        public const string ProgressEDEApply = "Прием отобранных документов...";

        /// <summary>Выгрузка информации по 28н</summary>
        public const string ProgressExport28n = "Выгрузка информации по 28н...";
    }
}
