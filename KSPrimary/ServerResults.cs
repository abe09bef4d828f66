using System.Xml.Serialization;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Результат вызова веб-метода: S - успех, U - сообщение пользователю, L - сообщение в лог
    /// </summary>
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
    [XmlInclude(typeof(string[])), XmlInclude(typeof(int[])), XmlInclude(typeof(object[]))]
    public class ServerQueryResult : ServerResult
    {
        public object D;

        public ServerQueryResult()
        {
        }

        public ServerQueryResult(object D) : this(D, true)
        {
        }

        public ServerQueryResult(object D, bool S) : this(D, S, "", "")
        {
        }

        public ServerQueryResult(object D, bool S, string U, string L)
        {
            this.D = D;
            this.S = S;
            this.U = U;
            this.L = L;
        }
    }

    /// <summary>
    /// Результат контроля документа: протокол HT, статус ST, ошибка ER
    /// </summary>
    public class ControlDocumentResult
    {
        public byte[] HT;
        public int? ST;
        public string ER;
    }

    /// <summary>
    /// Результат сохранения документа: ссылка LN, протокол HT, строка списка D, результат контроля CDR
    /// </summary>
    public class SaveDocumentResult
    {
        public bool S;
        public string ER;
        public string LN;
        public byte[] HT;
        public object D;
        public ControlDocumentResult CDR;
    }

    /// <summary>
    /// Результат подписи документов: протокол H, ошибка E, подписанные строки D
    /// </summary>
    public class SignDocumentResult
    {
        public bool S;
        public string E;
        public byte[] H;
        public object D;
    }
}
