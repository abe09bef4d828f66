namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Отбор по справочнику (флажок отбора формы выгрузки 28н): код справочника и отмеченные в нем элементы
    /// </summary>
    public class OtborArg
    {
        /// <summary>Код справочника</summary>
        public string dictCode;

        /// <summary>
        /// Отбор по справочнику dictCode с отмеченными элементами otborArr (линки через запятую, "" - все элементы);
        /// name, field и orders - описание отбора, форме выгрузки они не нужны
        /// </summary>
        public OtborArg(string dictCode, string otborArr, string name, string field, int orders)
        {
            this.dictCode = dictCode;
            OtborArr = otborArr;
        }

        /// <summary>Отмеченные линки через запятую; "" - все элементы</summary>
        public string OtborArr { get; set; }
    }
}
