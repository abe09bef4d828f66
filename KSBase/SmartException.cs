using System.Runtime.Serialization;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Ошибка со смартовским текстом. 
    /// </summary>
    [System.Serializable]
    public class SmartException : System.Exception
    {
        /// <summary>
        /// Сообщение, которое необходимо отобразить пользователю
        /// </summary>
        public string UserMessage
        {
            get { return m_userMessage; }
        }

        /// <summary>
        /// Set only by the single-string constructor; the other constructors leave it empty, and it
        /// is not written into serialization data, so a deserialized instance has an empty user
        /// message.
        /// </summary>
        private readonly string m_userMessage = "";

        protected SmartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public SmartException()
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public SmartException(string message, System.Exception ex)
            : base(message, ex)
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="userMessage"></param>
        public SmartException(string userMessage)
        {
            m_userMessage = userMessage;
        }
    }
}
