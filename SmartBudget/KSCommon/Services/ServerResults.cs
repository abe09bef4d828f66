/*
 * Data shapes that web-service calls return, serialized by XmlSerializer under one XML namespace.
 * ServerResult carries a success flag and two messages, ServerQueryResult adds a data payload, and
 * ServerGetResult adds the service proxy on the client side. The other classes carry document
 * save, control and signing results as flat public fields.
 */
using System.Xml.Serialization;

namespace KSCommon.Services
{
    /// <summary>
    /// Результат вызова веб-метода: S - успех, U - сообщение пользователю, L - сообщение в лог
    /// </summary>
    [XmlType(Namespace = "http://www.budget-services.example/")]
    [XmlInclude(typeof(ServerQueryResult))]
    public class ServerResult
    {
        public bool S;
        public string L;
        public string U;
    }

    /// <summary>
    /// Результат запроса с данными D
    /// </summary>
    [XmlType(Namespace = "http://www.budget-services.example/")]
    public class ServerQueryResult : ServerResult
    {
        /// <summary>
        /// Callers in this program read D as a packed byte[] and unpack it with Misc.UnPackData;
        /// XmlSerializer writes an object-typed field with an xsi:type so the receiver can restore
        /// its type.
        /// </summary>
        public object D;
    }

    /// <summary>
    /// Результат получения прокси веб-сервиса
    /// </summary>
    public class ServerGetResult : ServerResult
    {
        public KSSmartService Service;
    }

    [XmlType(Namespace = "http://www.budget-services.example/")]
    public class ControlDocumentResult
    {
        [XmlElement(DataType = "base64Binary")]
        public byte[] HT;
        /// <summary>
        /// IsNullable makes XmlSerializer write a null ST as an element marked xsi:nil rather than
        /// leave the element out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public int? ST;
        public string ER;
    }

    [XmlType(Namespace = "http://www.budget-services.example/")]
    public class SaveDocumentResult
    {
        public bool S;
        public string ER;
        public string LN;
        [XmlElement(DataType = "base64Binary")]
        public byte[] HT;
        public object D;
        public ControlDocumentResult CDR;
    }

    [XmlType(Namespace = "http://www.budget-services.example/")]
    public class SignDocumentResult
    {
        public bool S;
        public string E;
        [XmlElement(DataType = "base64Binary")]
        public byte[] H;
        public object D;
    }

    [XmlType(Namespace = "http://www.budget-services.example/")]
    public class SqCnTrOb
    {
        public string Rt;
        public string Er;
    }
}
