namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Параметры
    /// </summary>
    public class ParamRecord
    {
        /// <summary>
        /// Тип параметра
        /// </summary>
        public string Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Значение параметра
        /// </summary>
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Отношение следования
        /// </summary>
        public string Rel
        {
            get { return m_rel; }
            set { m_rel = value; }
        }
        /// <summary>
        /// Type is fixed at construction; Value and Rel stay editable and default to empty strings.
        /// </summary>
        private readonly string m_type = "";
        private string m_value = "";
        private string m_rel = "";

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ParamRecord() { }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="paramType">Тип параметра</param>
        public ParamRecord(string paramType) : this()
        {
            m_type = paramType;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="paramType">Тип параметра</param>
        /// <param name="val">Значение параметра</param>
        public ParamRecord(string paramType, string val) : this(paramType)
        {
            m_value = val;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="paramType">Тип параметра</param>
        /// <param name="val">Значение параметра</param>
        /// <param name="rel">Отношение следования</param>
        public ParamRecord(string paramType, string val, string rel) : this(paramType, val)
        {
            m_rel = rel;
        }
    }
}
