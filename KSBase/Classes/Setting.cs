/*
 * Holds one setting as a code, a name and a value. The constructor fixes all three, and read-only
 * properties expose them. Nothing checks them for null or emptiness.
 */
namespace VALSANO.Web.SmartBudget.Classes
{
    public class Setting
    {
        private readonly string m_code;
        private readonly string m_name;
        private readonly string m_value;
        public string Code
        {
            get { return m_code; }
        }
        public string Name
        {
            get { return m_name; }
        }
        public string Value
        {
            get { return m_value; }
        }

        public Setting(string code, string name, string value)
        {
            m_code = code;
            m_name = name;
            m_value = value;
        }
    }
}
