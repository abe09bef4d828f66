namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Свойства кнопки панели инструментов, хранящиеся в ее Tag
    /// </summary>
    public class ToolProps
    {
        private readonly string m_callString;

        public ToolProps(string callString, string toolCode, int accessMask)
        {
            m_callString = callString;
            ToolCode = toolCode;
            AccessMask = accessMask;
        }

        /// <summary>Код команды, передаваемый плагину как нажатая кнопка</summary>
        public string ToolCode { get; private set; }

        /// <summary>Права на объект, нужные кнопке (0 - не нужны)</summary>
        public int AccessMask { get; private set; }

        /// <summary>Строка вызова плагина</summary>
        public override string ToString()
        {
            return m_callString ?? "";
        }
    }
}
