namespace KSCommon
{
    /// <summary>
    /// Параметры вывода строк грида в Excel (CommonUtils.ExportExcel): заголовок листа и дата, на которую данные
    /// </summary>
    public class ExcelPrintParams
    {
        public string title;
        public string dateStr;
    }
}
