using System;
using System.ComponentModel;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Класс определяющий атрибуты команды!
    /// </summary>
    [ReadOnly(true)]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CallParametersAttribute : Attribute
    {
        /// <summary>
        /// Holds the parameter string exactly as it was given to the attribute. Parsing it is left
        /// to the code that reads the attribute.
        /// </summary>
        private readonly string m_methodParams;

        public string MethodParams
        {
            get { return m_methodParams; }
        }

        /// <summary>
        /// Конструктор класса делегат параметров метода
        /// </summary>
        /// <param name="methodParameters">Параметры метода</param>
        public CallParametersAttribute(string methodParameters)
        {
            m_methodParams = methodParameters;
        }
    }
}
