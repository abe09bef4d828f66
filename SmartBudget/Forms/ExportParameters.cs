namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Параметры выгрузки 28н, которые форма передает в фоновую задачу
    /// </summary>
    public class ExportParameters
    {
        /// <summary>Начало и конец периода (yyyyMMdd)</summary>
        public string beginDate;
        public string endDate;

        /// <summary>"1" - не создавать пустые файлы и отчеты</summary>
        public string notCreateEmptyFiles;

        /// <summary>Типы выгружаемых документов ("1", "5")</summary>
        public string[] documentTypes;

        /// <summary>Отборы по порядку: имена, фильтры строк отборов сервера, отмеченные линки (через запятую)</summary>
        public string[] selectionNames;
        public string[] rowFilters;
        public string[] links;
    }
}
