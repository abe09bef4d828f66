// Прокси веб-сервиса KSSmartService (001), написан по его WSDL; только методы, которые вызывает клиент.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace KSCommon.Services
{
    /// <summary>
    /// Every call goes out as a document/literal SOAP message under this binding. The XmlInclude
    /// list lets string, int and object arrays travel where a result or argument is typed as
    /// object.
    /// </summary>
    [WebServiceBinding(Name = "KSSmartServiceSoap", Namespace = NS)]
    [XmlInclude(typeof(string[])), XmlInclude(typeof(int[])), XmlInclude(typeof(object[]))]
    public class KSSmartService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Prefix of every SOAP action and of the request and response element namespaces; it has
        /// to match the service's own namespace for calls to be recognized.
        /// </summary>
        private const string NS = "http://www.budget-services.example/";

        /// <summary>
        /// Only the endpoint is set here; every other protocol setting keeps its
        /// SoapHttpClientProtocol default.
        /// </summary>
        public KSSmartService(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Pattern for all methods: action NS+GV, request element GV, response GVResponse with the
        /// value in GVResult. The string given to Invoke must equal this C# method's name, because
        /// the protocol finds these attributes by it.
        /// </summary>
        [SoapDocumentMethod(NS + "GV", RequestElementName = "GV", RequestNamespace = NS, ResponseElementName = "GVResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GVResult")]
        public string GetVersion()
        {
            // Invoke returns the response values as an array, and item 0 is the declared return
            // value.
            return (string)Invoke("GetVersion", new object[0])[0];
        }

        /// <summary>
        /// Arguments are written in array order as elements named after the parameters, here cS and
        /// then t; reordering the array or renaming a parameter changes the request.
        /// </summary>
        [SoapDocumentMethod(NS + "TC", RequestElementName = "TC", RequestNamespace = NS, ResponseElementName = "TCResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("TCResult")]
        public string TestConnection(string cS, bool t)
        {
            return (string)Invoke("TestConnection", new object[] { cS, t })[0];
        }

        /// <summary>
        /// Answers with its own SqCnTrOb type instead of the common ServerQueryResult.
        /// </summary>
        [SoapDocumentMethod(NS + "TSC", RequestElementName = "TSC", RequestNamespace = NS, ResponseElementName = "TSCResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("TSCResult")]
        public SqCnTrOb TestSqlConnection(string cS)
        {
            return (SqCnTrOb)Invoke("TestSqlConnection", new object[] { cS })[0];
        }

        /// <summary>
        /// Like most calls, sends cS first and answers with ServerQueryResult, which the callers in
        /// this document check with CommonUtils.ShowErrMsg before use.
        /// </summary>
        [SoapDocumentMethod(NS + "GDt", RequestElementName = "GDt", RequestNamespace = NS, ResponseElementName = "GDtResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GDtResult")]
        public ServerQueryResult GetDateTime(string cS)
        {
            return (ServerQueryResult)Invoke("GetDateTime", new object[] { cS })[0];
        }

        /// <summary>
        /// Only cS is sent; the shape of the answer is up to the server and is not typed by the
        /// proxy.
        /// </summary>
        [SoapDocumentMethod(NS + "GNT", RequestElementName = "GNT", RequestNamespace = NS, ResponseElementName = "GNTResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GNTResult")]
        public ServerQueryResult GetNavigatorTree(string cS)
        {
            return (ServerQueryResult)Invoke("GetNavigatorTree", new object[] { cS })[0];
        }

        /// <summary>
        /// Five strings are sent in the order cS, cd, vs1, vs2, nLn.
        /// </summary>
        [SoapDocumentMethod(NS + "GTB", RequestElementName = "GTB", RequestNamespace = NS, ResponseElementName = "GTBResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GTBResult")]
        public ServerQueryResult GetToolBar(string cS, string cd, string vs1, string vs2, string nLn)
        {
            return (ServerQueryResult)Invoke("GetToolBar", new object[] { cS, cd, vs1, vs2, nLn })[0];
        }

        /// <summary>
        /// cm is marked base64Binary, so the byte array travels as base64 text inside the cm
        /// element.
        /// </summary>
        [SoapDocumentMethod(NS + "EPD", RequestElementName = "EPD", RequestNamespace = NS, ResponseElementName = "EPDResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("EPDResult")]
        public ServerQueryResult ExecutePackedDS(string cS, [XmlElementAttribute(DataType="base64Binary")] byte[] cm)
        {
            return (ServerQueryResult)Invoke("ExecutePackedDS", new object[] { cS, cm })[0];
        }

        /// <summary>
        /// Two strings, cS and oC, make up the whole request.
        /// </summary>
        [SoapDocumentMethod(NS + "GSh", RequestElementName = "GSh", RequestNamespace = NS, ResponseElementName = "GShResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GShResult")]
        public ServerQueryResult GetSchema(string cS, string oC)
        {
            return (ServerQueryResult)Invoke("GetSchema", new object[] { cS, oC })[0];
        }

        /// <summary>
        /// lns is written as an array element of strings after the flag iM, which travels as
        /// boolean text.
        /// </summary>
        [SoapDocumentMethod(NS + "GDcVls", RequestElementName = "GDcVls", RequestNamespace = NS, ResponseElementName = "GDcVlsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GDcVlsResult")]
        public ServerQueryResult GetDocumentValues(string cS, string dC, string dL, bool iM, string[] lns)
        {
            return (ServerQueryResult)Invoke("GetDocumentValues", new object[] { cS, dC, dL, iM, lns })[0];
        }

        /// <summary>
        /// Answers with its own SaveDocumentResult. sd travels as base64, and the two flags sC and
        /// nS travel as boolean elements before gS.
        /// </summary>
        [SoapDocumentMethod(NS + "SD", RequestElementName = "SD", RequestNamespace = NS, ResponseElementName = "SDResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("SDResult")]
        public SaveDocumentResult SaveDocument(string cS, string ln, string oC, [XmlElementAttribute(DataType="base64Binary")] byte[] sd, bool sC, bool nS, string gS)
        {
            return (SaveDocumentResult)Invoke("SaveDocument", new object[] { cS, ln, oC, sd, sC, nS, gS })[0];
        }

        /// <summary>
        /// Six strings in the order cS, dC, sFd, sFr, sWh, rDC; an empty string and null are
        /// serialized differently.
        /// </summary>
        [SoapDocumentMethod(NS + "GDicV", RequestElementName = "GDicV", RequestNamespace = NS, ResponseElementName = "GDicVResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GDicVResult")]
        public ServerQueryResult GetDictionaryView(string cS, string dC, string sFd, string sFr, string sWh, string rDC)
        {
            return (ServerQueryResult)Invoke("GetDictionaryView", new object[] { cS, dC, sFd, sFr, sWh, rDC })[0];
        }

        /// <summary>
        /// Sends cS and one string, dcPh.
        /// </summary>
        [SoapDocumentMethod(NS + "GPD", RequestElementName = "GPD", RequestNamespace = NS, ResponseElementName = "GPDResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GPDResult")]
        public ServerQueryResult GetPrimaryDocument(string cS, string dcPh)
        {
            return (ServerQueryResult)Invoke("GetPrimaryDocument", new object[] { cS, dcPh })[0];
        }

        /// <summary>
        /// Two string arrays, cVls and chs, sit between oId and pLn; their order in the object
        /// array must follow the parameters.
        /// </summary>
        [SoapDocumentMethod(NS + "UpCn", RequestElementName = "UpCn", RequestNamespace = NS, ResponseElementName = "UpCnResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("UpCnResult")]
        public ServerQueryResult UpdateCondition(string cS, string oId, string[] cVls, string[] chs, string pLn)
        {
            return (ServerQueryResult)Invoke("UpdateCondition", new object[] { cS, oId, cVls, chs, pLn })[0];
        }

        /// <summary>
        /// Answers with its own SignDocumentResult; lns and sgs are two separate string arrays.
        /// </summary>
        [SoapDocumentMethod(NS + "StSgs", RequestElementName = "StSgs", RequestNamespace = NS, ResponseElementName = "StSgsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("StSgsResult")]
        public SignDocumentResult SetSignatures(string cS, string dC, string[] lns, string[] sgs)
        {
            return (SignDocumentResult)Invoke("SetSignatures", new object[] { cS, dC, lns, sgs })[0];
        }

        /// <summary>
        /// chs is a jagged array: each inner array becomes an ArrayOfString element, and its
        /// strings are nested items at level 1.
        /// </summary>
        [SoapDocumentMethod(NS + "SDAS", RequestElementName = "SDAS", RequestNamespace = NS, ResponseElementName = "SDASResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("SDASResult")]
        public ServerQueryResult SetDocsAnaliticSigns(string cS, string dC, string[] lns, [XmlArrayItemAttribute("ArrayOfString")] [XmlArrayItemAttribute(NestingLevel=1)] string[][] chs)
        {
            return (ServerQueryResult)Invoke("SetDocsAnaliticSigns", new object[] { cS, dC, lns, chs })[0];
        }

        /// <summary>
        /// l is a string array and r a single string, sent after cS.
        /// </summary>
        [SoapDocumentMethod(NS + "SBR", RequestElementName = "SBR", RequestNamespace = NS, ResponseElementName = "SBRResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("SBRResult")]
        public ServerQueryResult SetBreakReason(string cS, string[] l, string r)
        {
            return (ServerQueryResult)Invoke("SetBreakReason", new object[] { cS, l, r })[0];
        }

        /// <summary>
        /// Two string arrays, sLs and rLs, follow cS.
        /// </summary>
        [SoapDocumentMethod(NS + "S28S", RequestElementName = "S28S", RequestNamespace = NS, ResponseElementName = "S28SResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("S28SResult")]
        public ServerQueryResult Set28nSelects(string cS, string[] sLs, string[] rLs)
        {
            return (ServerQueryResult)Invoke("Set28nSelects", new object[] { cS, sLs, rLs })[0];
        }

        /// <summary>
        /// Mixes arrays and strings: ps, stVls and chLs are arrays, while dN and dpVl are single
        /// strings.
        /// </summary>
        [SoapDocumentMethod(NS + "SvRfs", RequestElementName = "SvRfs", RequestNamespace = NS, ResponseElementName = "SvRfsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("SvRfsResult")]
        public ServerQueryResult SaveRefers(string cS, string[] ps, string dN, string[] stVls, string[] chLs, string dpVl)
        {
            return (ServerQueryResult)Invoke("SaveRefers", new object[] { cS, ps, dN, stVls, chLs, dpVl })[0];
        }

        /// <summary>
        /// Sends one string array pms and one string prVl after cS.
        /// </summary>
        [SoapDocumentMethod(NS + "SvSlPmVl", RequestElementName = "SvSlPmVl", RequestNamespace = NS, ResponseElementName = "SvSlPmVlResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("SvSlPmVlResult")]
        public ServerQueryResult SaveParamValue(string cS, string[] pms, string prVl)
        {
            return (ServerQueryResult)Invoke("SaveParamValue", new object[] { cS, pms, prVl })[0];
        }

        /// <summary>
        /// Five strings in the order cS, snCt, crSt, ln, ph.
        /// </summary>
        [SoapDocumentMethod(NS + "SvAnSn", RequestElementName = "SvAnSn", RequestNamespace = NS, ResponseElementName = "SvAnSnResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("SvAnSnResult")]
        public ServerQueryResult SaveAuttonomSign(string cS, string snCt, string crSt, string ln, string ph)
        {
            return (ServerQueryResult)Invoke("SaveAuttonomSign", new object[] { cS, snCt, crSt, ln, ph })[0];
        }

        /// <summary>
        /// Only cS and the string array lns are sent.
        /// </summary>
        [SoapDocumentMethod(NS + "RDAS", RequestElementName = "RDAS", RequestNamespace = NS, ResponseElementName = "RDASResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("RDASResult")]
        public ServerQueryResult ResetDocsAnaliticSigns(string cS, string[] lns)
        {
            return (ServerQueryResult)Invoke("ResetDocsAnaliticSigns", new object[] { cS, lns })[0];
        }

        /// <summary>
        /// cPs travels as base64 text, like every byte array marked base64Binary here.
        /// </summary>
        [SoapDocumentMethod(NS + "RmPf", RequestElementName = "RmPf", RequestNamespace = NS, ResponseElementName = "RmPfResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("RmPfResult")]
        public ServerQueryResult RemovePrimaryFiles(string cS, [XmlElementAttribute(DataType="base64Binary")] byte[] cPs)
        {
            return (ServerQueryResult)Invoke("RemovePrimaryFiles", new object[] { cS, cPs })[0];
        }

        /// <summary>
        /// lns is a single string here rather than an array.
        /// </summary>
        [SoapDocumentMethod(NS + "RmPDs", RequestElementName = "RmPDs", RequestNamespace = NS, ResponseElementName = "RmPDsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("RmPDsResult")]
        public ServerQueryResult RemovePrimaryDocuments(string cS, string dcLn, string lns)
        {
            return (ServerQueryResult)Invoke("RemovePrimaryDocuments", new object[] { cS, dcLn, lns })[0];
        }

        /// <summary>
        /// oD is a string array sent after the strings aN and dC.
        /// </summary>
        [SoapDocumentMethod(NS + "DlOp", RequestElementName = "DlOp", RequestNamespace = NS, ResponseElementName = "DlOpResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("DlOpResult")]
        public ServerQueryResult OperDelete(string cS, string aN, string dC, string[] oD)
        {
            return (ServerQueryResult)Invoke("OperDelete", new object[] { cS, aN, dC, oD })[0];
        }

        /// <summary>
        /// Three flags, cU, cT and chP, travel as boolean elements after cS.
        /// </summary>
        [SoapDocumentMethod(NS + "MW", RequestElementName = "MW", RequestNamespace = NS, ResponseElementName = "MWResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("MWResult")]
        public ServerQueryResult MakeWork(string cS, bool cU, bool cT, bool chP)
        {
            return (ServerQueryResult)Invoke("MakeWork", new object[] { cS, cU, cT, chP })[0];
        }

        /// <summary>
        /// Sends only cS.
        /// </summary>
        [SoapDocumentMethod(NS + "IUSg", RequestElementName = "IUSg", RequestNamespace = NS, ResponseElementName = "IUSgResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("IUSgResult")]
        public ServerQueryResult IsUseSigning(string cS)
        {
            return (ServerQueryResult)Invoke("IsUseSigning", new object[] { cS })[0];
        }

        /// <summary>
        /// Same shape as OperDelete: two strings after cS, then the string array oP.
        /// </summary>
        [SoapDocumentMethod(NS + "InOp", RequestElementName = "InOp", RequestNamespace = NS, ResponseElementName = "InOpResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("InOpResult")]
        public ServerQueryResult InsertOperation(string cS, string aId, string dcId, string[] oP)
        {
            return (ServerQueryResult)Invoke("InsertOperation", new object[] { cS, aId, dcId, oP })[0];
        }

        /// <summary>
        /// Matches UpdateCondition without the oId argument.
        /// </summary>
        [SoapDocumentMethod(NS + "InCn", RequestElementName = "InCn", RequestNamespace = NS, ResponseElementName = "InCnResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("InCnResult")]
        public ServerQueryResult InsertCondition(string cS, string[] cVls, string[] chs, string pLn)
        {
            return (ServerQueryResult)Invoke("InsertCondition", new object[] { cS, cVls, chs, pLn })[0];
        }

        /// <summary>
        /// The flag rp comes last, after the three strings aN, dC and imDt.
        /// </summary>
        [SoapDocumentMethod(NS + "ImAu", RequestElementName = "ImAu", RequestNamespace = NS, ResponseElementName = "ImAuResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("ImAuResult")]
        public ServerQueryResult ImportAutomat(string cS, string aN, string dC, string imDt, bool rp)
        {
            return (ServerQueryResult)Invoke("ImportAutomat", new object[] { cS, aN, dC, imDt, rp })[0];
        }

        /// <summary>
        /// The flag iS sits between cS and l.
        /// </summary>
        [SoapDocumentMethod(NS + "GSBS", RequestElementName = "GSBS", RequestNamespace = NS, ResponseElementName = "GSBSResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GSBSResult")]
        public ServerQueryResult GetStateBoSchema(string cS, bool iS, string l)
        {
            return (ServerQueryResult)Invoke("GetStateBoSchema", new object[] { cS, iS, l })[0];
        }

        /// <summary>
        /// dLns is the only array and comes last.
        /// </summary>
        [SoapDocumentMethod(NS + "GSgs", RequestElementName = "GSgs", RequestNamespace = NS, ResponseElementName = "GSgsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GSgsResult")]
        public ServerQueryResult GetSignatures(string cS, string dC, string[] dLns)
        {
            return (ServerQueryResult)Invoke("GetSignatures", new object[] { cS, dC, dLns })[0];
        }

        /// <summary>
        /// Sends cS and oid.
        /// </summary>
        [SoapDocumentMethod(NS + "GSnLv", RequestElementName = "GSnLv", RequestNamespace = NS, ResponseElementName = "GSnLvResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GSnLvResult")]
        public ServerQueryResult GetSignLevel(string cS, string oid)
        {
            return (ServerQueryResult)Invoke("GetSignLevel", new object[] { cS, oid })[0];
        }

        /// <summary>
        /// ps is the only argument after cS.
        /// </summary>
        [SoapDocumentMethod(NS + "GRfDt", RequestElementName = "GRfDt", RequestNamespace = NS, ResponseElementName = "GRfDtResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GRfDtResult")]
        public ServerQueryResult GetReferData(string cS, string[] ps)
        {
            return (ServerQueryResult)Invoke("GetReferData", new object[] { cS, ps })[0];
        }

        /// <summary>
        /// The flag iT follows the array lns.
        /// </summary>
        [SoapDocumentMethod(NS + "GPDsL", RequestElementName = "GPDsL", RequestNamespace = NS, ResponseElementName = "GPDsLResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GPDsLResult")]
        public ServerQueryResult GetPrimaryDocumentsList(string cS, string[] lns, bool iT)
        {
            return (ServerQueryResult)Invoke("GetPrimaryDocumentsList", new object[] { cS, lns, iT })[0];
        }

        /// <summary>
        /// Three strings in the order cS, dC, pC.
        /// </summary>
        [SoapDocumentMethod(NS + "GOpDt", RequestElementName = "GOpDt", RequestNamespace = NS, ResponseElementName = "GOpDtResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GOpDtResult")]
        public ServerQueryResult GetOperData(string cS, string dC, string pC)
        {
            return (ServerQueryResult)Invoke("GetOperData", new object[] { cS, dC, pC })[0];
        }

        /// <summary>
        /// Sends cS and oC.
        /// </summary>
        [SoapDocumentMethod(NS + "GDsLs", RequestElementName = "GDsLs", RequestNamespace = NS, ResponseElementName = "GDsLsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GDsLsResult")]
        public ServerQueryResult GetDocumentsList(string cS, string oC)
        {
            return (ServerQueryResult)Invoke("GetDocumentsList", new object[] { cS, oC })[0];
        }

        /// <summary>
        /// Same argument shape as GetSignatures: cS, dC and then a string array.
        /// </summary>
        [SoapDocumentMethod(NS + "GDAS", RequestElementName = "GDAS", RequestNamespace = NS, ResponseElementName = "GDASResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GDASResult")]
        public ServerQueryResult GetDocsAnaliticSigns(string cS, string dC, string[] lns)
        {
            return (ServerQueryResult)Invoke("GetDocsAnaliticSigns", new object[] { cS, dC, lns })[0];
        }

        /// <summary>
        /// Only cS is sent.
        /// </summary>
        [SoapDocumentMethod(NS + "GCrSts", RequestElementName = "GCrSts", RequestNamespace = NS, ResponseElementName = "GCrStsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GCrStsResult")]
        public ServerQueryResult GetCryptoSettings(string cS)
        {
            return (ServerQueryResult)Invoke("GetCryptoSettings", new object[] { cS })[0];
        }

        /// <summary>
        /// Four strings in the order cS, dC, aN, ln.
        /// </summary>
        [SoapDocumentMethod(NS + "GCnChs", RequestElementName = "GCnChs", RequestNamespace = NS, ResponseElementName = "GCnChsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GCnChsResult")]
        public ServerQueryResult GetConditionCheckedCodes(string cS, string dC, string aN, string ln)
        {
            return (ServerQueryResult)Invoke("GetConditionCheckedCodes", new object[] { cS, dC, aN, ln })[0];
        }

        /// <summary>
        /// l is a string array after cS and dC.
        /// </summary>
        [SoapDocumentMethod(NS + "GBR", RequestElementName = "GBR", RequestNamespace = NS, ResponseElementName = "GBRResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GBRResult")]
        public ServerQueryResult GetBreakReason(string cS, string dC, string[] l)
        {
            return (ServerQueryResult)Invoke("GetBreakReason", new object[] { cS, dC, l })[0];
        }

        /// <summary>
        /// Only cS is sent.
        /// </summary>
        [SoapDocumentMethod(NS + "G28S", RequestElementName = "G28S", RequestNamespace = NS, ResponseElementName = "G28SResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("G28SResult")]
        public ServerQueryResult Get28nSelects(string cS)
        {
            return (ServerQueryResult)Invoke("Get28nSelects", new object[] { cS })[0];
        }

        /// <summary>
        /// p is a jagged string array written as ArrayOfString elements, like chs in
        /// SetDocsAnaliticSigns.
        /// </summary>
        [SoapDocumentMethod(NS + "G28D", RequestElementName = "G28D", RequestNamespace = NS, ResponseElementName = "G28DResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("G28DResult")]
        public ServerQueryResult Get28nData(string cS, [XmlArrayItemAttribute("ArrayOfString")] [XmlArrayItemAttribute(NestingLevel=1)] string[][] p)
        {
            return (ServerQueryResult)Invoke("Get28nData", new object[] { cS, p })[0];
        }

        /// <summary>
        /// Three strings in the order cS, aN, dC.
        /// </summary>
        [SoapDocumentMethod(NS + "GnAu", RequestElementName = "GnAu", RequestNamespace = NS, ResponseElementName = "GnAuResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GnAuResult")]
        public ServerQueryResult GenerateAutomatSql(string cS, string aN, string dC)
        {
            return (ServerQueryResult)Invoke("GenerateAutomatSql", new object[] { cS, aN, dC })[0];
        }

        /// <summary>
        /// Four strings in the order cS, pLn, oId, fT.
        /// </summary>
        [SoapDocumentMethod(NS + "UpFn", RequestElementName = "UpFn", RequestNamespace = NS, ResponseElementName = "UpFnResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("UpFnResult")]
        public ServerQueryResult FuncUpdate(string cS, string pLn, string oId, string fT)
        {
            return (ServerQueryResult)Invoke("FuncUpdate", new object[] { cS, pLn, oId, fT })[0];
        }

        /// <summary>
        /// Unlike FuncUpdate, fT comes before pLn here, and chO is a string array.
        /// </summary>
        [SoapDocumentMethod(NS + "InFn", RequestElementName = "InFn", RequestNamespace = NS, ResponseElementName = "InFnResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("InFnResult")]
        public ServerQueryResult FuncInsert(string cS, string fT, string pLn, string[] chO)
        {
            return (ServerQueryResult)Invoke("FuncInsert", new object[] { cS, fT, pLn, chO })[0];
        }

        /// <summary>
        /// The flag alEx comes last, after the array lns.
        /// </summary>
        [SoapDocumentMethod(NS + "ExAu", RequestElementName = "ExAu", RequestNamespace = NS, ResponseElementName = "ExAuResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("ExAuResult")]
        public ServerQueryResult ExportAutomat(string cS, string aN, string dC, string[] lns, bool alEx)
        {
            return (ServerQueryResult)Invoke("ExportAutomat", new object[] { cS, aN, dC, lns, alEx })[0];
        }

        /// <summary>
        /// vs is a jagged string array sent between l and dS, and the flag iS closes the request.
        /// </summary>
        [SoapDocumentMethod(NS + "ELS", RequestElementName = "ELS", RequestNamespace = NS, ResponseElementName = "ELSResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("ELSResult")]
        public ServerQueryResult EvaluateLsState(string cS, string l, [XmlArrayItemAttribute("ArrayOfString")] [XmlArrayItemAttribute(NestingLevel=1)] string[][] vs, string dS, bool iS)
        {
            return (ServerQueryResult)Invoke("EvaluateLsState", new object[] { cS, l, vs, dS, iS })[0];
        }

        /// <summary>
        /// dt travels as base64 between cS and oC.
        /// </summary>
        [SoapDocumentMethod(NS + "EDSvDcs", RequestElementName = "EDSvDcs", RequestNamespace = NS, ResponseElementName = "EDSvDcsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("EDSvDcsResult")]
        public ServerQueryResult EDESaveDocuments(string cS, [XmlElementAttribute(DataType="base64Binary")] byte[] dt, string oC)
        {
            return (ServerQueryResult)Invoke("EDESaveDocuments", new object[] { cS, dt, oC })[0];
        }

        /// <summary>
        /// Same argument shape as EDESaveDocuments: base64 dt between cS and oC.
        /// </summary>
        [SoapDocumentMethod(NS + "EDGDcLs", RequestElementName = "EDGDcLs", RequestNamespace = NS, ResponseElementName = "EDGDcLsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("EDGDcLsResult")]
        public ServerQueryResult EDEGetDocumentList(string cS, [XmlElementAttribute(DataType="base64Binary")] byte[] dt, string oC)
        {
            return (ServerQueryResult)Invoke("EDEGetDocumentList", new object[] { cS, dt, oC })[0];
        }

        /// <summary>
        /// lns comes before the string oc.
        /// </summary>
        [SoapDocumentMethod(NS + "DSgs", RequestElementName = "DSgs", RequestNamespace = NS, ResponseElementName = "DSgsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("DSgsResult")]
        public ServerQueryResult DeleteSignatures(string cS, string[] lns, string oc)
        {
            return (ServerQueryResult)Invoke("DeleteSignatures", new object[] { cS, lns, oc })[0];
        }

        /// <summary>
        /// Sends cS and ln.
        /// </summary>
        [SoapDocumentMethod(NS + "DlOpIt", RequestElementName = "DlOpIt", RequestNamespace = NS, ResponseElementName = "DlOpItResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("DlOpItResult")]
        public ServerQueryResult DeleteOperItem(string cS, string ln)
        {
            return (ServerQueryResult)Invoke("DeleteOperItem", new object[] { cS, ln })[0];
        }

        /// <summary>
        /// lns is the only array, between oLn and dlM.
        /// </summary>
        [SoapDocumentMethod(NS + "DDs", RequestElementName = "DDs", RequestNamespace = NS, ResponseElementName = "DDsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("DDsResult")]
        public ServerQueryResult DeleteDocuments(string cS, string oLn, string[] lns, string dlM)
        {
            return (ServerQueryResult)Invoke("DeleteDocuments", new object[] { cS, oLn, lns, dlM })[0];
        }

        /// <summary>
        /// Only cS is sent.
        /// </summary>
        [SoapDocumentMethod(NS + "D28S", RequestElementName = "D28S", RequestNamespace = NS, ResponseElementName = "D28SResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("D28SResult")]
        public ServerQueryResult Delete28nSelects(string cS)
        {
            return (ServerQueryResult)Invoke("Delete28nSelects", new object[] { cS })[0];
        }

        /// <summary>
        /// lv is an int and travels as xsd int text.
        /// </summary>
        [SoapDocumentMethod(NS + "ChSnLv", RequestElementName = "ChSnLv", RequestNamespace = NS, ResponseElementName = "ChSnLvResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("ChSnLvResult")]
        public ServerQueryResult CheckSignLevel(string cS, int lv)
        {
            return (ServerQueryResult)Invoke("CheckSignLevel", new object[] { cS, lv })[0];
        }

        /// <summary>
        /// The flag mU follows the array lns.
        /// </summary>
        [SoapDocumentMethod(NS + "ASDAS", RequestElementName = "ASDAS", RequestNamespace = NS, ResponseElementName = "ASDASResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("ASDASResult")]
        public ServerQueryResult AutoSetDocsAnaliticSigns(string cS, string[] lns, bool mU)
        {
            return (ServerQueryResult)Invoke("AutoSetDocsAnaliticSigns", new object[] { cS, lns, mU })[0];
        }

        // печать реестра и отчеты (FormPrint)
        [SoapDocumentMethod(NS + "GDTp", RequestElementName = "GDTp", RequestNamespace = NS, ResponseElementName = "GDTpResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GDTpResult")]
        public ServerQueryResult GetDocType(string dC, string cS)
        {
            // Unlike most calls, cS comes second here; LoadReport passes the document type code
            // first and reads the answer as a string array.
            return (ServerQueryResult)Invoke("GetDocType", new object[] { dC, cS })[0];
        }

        [SoapDocumentMethod(NS + "GUSAs", RequestElementName = "GUSAs", RequestNamespace = NS, ResponseElementName = "GUSAsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GUSAsResult")]
        public ServerQueryResult GetUserSqueryAccess(string cS, string cd, string uN)
        {
            // LoadReport passes the gate link as cd and the user name as uN, and it reads the S
            // flag of the answer.
            return (ServerQueryResult)Invoke("GetUserSqueryAccess", new object[] { cS, cd, uN })[0];
        }

        [SoapDocumentMethod(NS + "GRSs", RequestElementName = "GRSs", RequestNamespace = NS, ResponseElementName = "GRSsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GRSsResult")]
        public ServerQueryResult GetReportSettings(string cS, string gL, string rpNm, string ur)
        {
            // LoadReport passes the gate link as gL and the report name as rpNm. It unpacks the
            // returned bytes into a DataSet that holds the items, their properties and the const
            // table.
            return (ServerQueryResult)Invoke("GetReportSettings", new object[] { cS, gL, rpNm, ur })[0];
        }

        [SoapDocumentMethod(NS + "GGr", RequestElementName = "GGr", RequestNamespace = NS, ResponseElementName = "GGrResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GGrResult")]
        public ServerQueryResult GetGroup(string cS, string ln, string rpN, string pr)
        {
            // LoadReport passes the grouping item's link, the report name and an empty pr, and it
            // takes the table GroupTable from the unpacked answer.
            return (ServerQueryResult)Invoke("GetGroup", new object[] { cS, ln, rpN, pr })[0];
        }

        [SoapDocumentMethod(NS + "GNRpV", RequestElementName = "GNRpV", RequestNamespace = NS, ResponseElementName = "GNRpVResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GNRpVResult")]
        public ServerQueryResult GetNewReportVariant(string cS, string ln, string vt, string ur)
        {
            // LoadReport passes linkRep as ln and the last variant's link as vt, and it compares
            // the answer as text with each variant link.
            return (ServerQueryResult)Invoke("GetNewReportVariant", new object[] { cS, ln, vt, ur })[0];
        }

        [SoapDocumentMethod(NS + "GRpD", RequestElementName = "GRpD", RequestNamespace = NS, ResponseElementName = "GRpDResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GRpDResult")]
        public ServerResult GetReportData(string uN, string cS, string rpC, string lns, string pT, string pD, string nr, string ors, string rpN, string tr, string crT, string crG, string gL, string vt, [XmlElementAttribute(DataType="base64Binary")] byte[] rcC)
        {
            // Declared as ServerResult; Build casts it to ServerQueryResult after ShowErrMsg
            // passes. Build fills rpC with the report or type code, lns with the links in document
            // mode, pT and pD with the reports folder, nr and ors with the settings and filter
            // texts, crG with the grouping bytes as text, gL with the gate link, vt with the
            // variant or "null", and rcC with the compressed settings; tr and crT always get empty
            // strings.
            return (ServerResult)Invoke("GetReportData", new object[] { uN, cS, rpC, lns, pT, pD, nr, ors, rpN, tr, crT, crG, gL, vt, rcC })[0];
        }

        [SoapDocumentMethod(NS + "SRSs", RequestElementName = "SRSs", RequestNamespace = NS, ResponseElementName = "SRSsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("SRSsResult")]
        public bool SaveReportSettings([XmlElementAttribute(DataType="base64Binary")] byte[] rC, string cS)
        {
            // The packed bytes come first and cS second. The answer is a plain bool, not a result
            // object, and Build stops on false.
            return (bool)Invoke("SaveReportSettings", new object[] { rC, cS })[0];
        }

        [SoapDocumentMethod(NS + "PrMs", RequestElementName = "PrMs", RequestNamespace = NS, ResponseElementName = "PrMsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("PrMsResult")]
        public ServerQueryResult PrepareModules()
        {
            // Takes no arguments; Build skips the MODULES.zip download when this reports an error.
            return (ServerQueryResult)Invoke("PrepareModules", new object[0])[0];
        }

        [SoapDocumentMethod(NS + "PrTt", RequestElementName = "PrTt", RequestNamespace = NS, ResponseElementName = "PrTtResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("PrTtResult")]
        public ServerQueryResult PrepareTemplate(string t)
        {
            // t gets the template name; an error here ends Build before the template archive is
            // fetched.
            return (ServerQueryResult)Invoke("PrepareTemplate", new object[] { t })[0];
        }

        [SoapDocumentMethod(NS + "GH", RequestElementName = "GH", RequestNamespace = NS, ResponseElementName = "GHResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GHResult", DataType="base64Binary")]
        public byte[] GetHash(string f)
        {
            // The result element is base64Binary and arrives as raw bytes; Download compares them
            // with the local archive's hash and treats null as a mismatch.
            return (byte[])Invoke("GetHash", new object[] { f })[0];
        }

        // форма документа (GANN - ее настройки) и автономная подпись (CRvLs)
        [SoapDocumentMethod(NS + "GANN", RequestElementName = "GANN", RequestNamespace = NS, ResponseElementName = "GANNResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GANNResult")]
        public ServerQueryResult GetAutoNumNastr(string cS, string cO, string cP)
        {
            // Three strings in the order cS, cO, cP.
            return (ServerQueryResult)Invoke("GetAutoNumNastr", new object[] { cS, cO, cP })[0];
        }

        [SoapDocumentMethod(NS + "CRvLs", RequestElementName = "CRvLs", RequestNamespace = NS, ResponseElementName = "CRvLsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("CRvLsResult")]
        public ServerQueryResult CheckRevocationList(string cS)
        {
            // Only cS is sent.
            return (ServerQueryResult)Invoke("CheckRevocationList", new object[] { cS })[0];
        }

        // электронный обмен (файл ЭоД)
        [SoapDocumentMethod(NS + "GEdFlTx", RequestElementName = "GEdFlTx", RequestNamespace = NS, ResponseElementName = "GEdFlTxResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GEdFlTxResult")]
        public ServerQueryResult GetEdeFileText(string cS, string dC, string sLns)
        {
            // sLns is a single string, not an array.
            return (ServerQueryResult)Invoke("GetEdeFileText", new object[] { cS, dC, sLns })[0];
        }

        // the document settings window
        [SoapDocumentMethod(NS + "GUrLs", RequestElementName = "GUrLs", RequestNamespace = NS, ResponseElementName = "GUrLsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GUrLsResult")]
        public ServerQueryResult GetUserList(string cS, bool gS)
        {
            // The flag gS follows cS.
            return (ServerQueryResult)Invoke("GetUserList", new object[] { cS, gS })[0];
        }

        [SoapDocumentMethod(NS + "GStsPms", RequestElementName = "GStsPms", RequestNamespace = NS, ResponseElementName = "GStsPmsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GStsPmsResult")]
        public ServerQueryResult GetSettingsParams(string cS, string dC, string id, string[] ids)
        {
            // id is a single string and ids a string array, both after dC.
            return (ServerQueryResult)Invoke("GetSettingsParams", new object[] { cS, dC, id, ids })[0];
        }

        [SoapDocumentMethod(NS + "RsPrVl", RequestElementName = "RsPrVl", RequestNamespace = NS, ResponseElementName = "RsPrVlResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("RsPrVlResult")]
        public ServerQueryResult ResetPropertyValue(string cS, string[] ps)
        {
            // ps is the only argument after cS.
            return (ServerQueryResult)Invoke("ResetPropertyValue", new object[] { cS, ps })[0];
        }

        [SoapDocumentMethod(NS + "RsPrVsAl", RequestElementName = "RsPrVsAl", RequestNamespace = NS, ResponseElementName = "RsPrVsAlResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("RsPrVsAlResult")]
        public ServerQueryResult ResetPropValueAll(string cS, string[] ps)
        {
            // Same argument shape as ResetPropertyValue: ps after cS.
            return (ServerQueryResult)Invoke("ResetPropValueAll", new object[] { cS, ps })[0];
        }

        // сервисные режимы
        [SoapDocumentMethod(NS + "ESM", RequestElementName = "ESM", RequestNamespace = NS, ResponseElementName = "ESMResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("ESMResult")]
        public ServerQueryResult ExecuteServiceMode(string cS, string d, string m, string[] l)
        {
            // l is a string array after the strings d and m.
            return (ServerQueryResult)Invoke("ExecuteServiceMode", new object[] { cS, d, m, l })[0];
        }

        // бюджетная классификация документа (FormBC)
        [SoapDocumentMethod(NS + "GBKFs", RequestElementName = "GBKFs", RequestNamespace = NS, ResponseElementName = "GBKFsResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GBKFsResult")]
        public ServerQueryResult GetBKFields(string cS)
        {
            // Only cS is sent.
            return (ServerQueryResult)Invoke("GetBKFields", new object[] { cS })[0];
        }

        [SoapDocumentMethod(NS + "GRA", RequestElementName = "GRA", RequestNamespace = NS, ResponseElementName = "GRAResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GRAResult")]
        public ServerQueryResult GetRBSAccount(string cS, string nC, string nA, string oC)
        {
            // Four strings in the order cS, nC, nA, oC.
            return (ServerQueryResult)Invoke("GetRBSAccount", new object[] { cS, nC, nA, oC })[0];
        }

        // передача файлов первичных документов
        [SoapDocumentMethod(NS + "CAPBP", RequestElementName = "CAPBP", RequestNamespace = NS, ResponseElementName = "CAPBPResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("CAPBPResult")]
        public ServerQueryResult CanAddPrimaryByPart()
        {
            // Takes no arguments, like PrepareModules.
            return (ServerQueryResult)Invoke("CanAddPrimaryByPart", new object[0])[0];
        }

        [SoapDocumentMethod(NS + "AdPD", RequestElementName = "AdPD", RequestNamespace = NS, ResponseElementName = "AdPDResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("AdPDResult")]
        public ServerQueryResult AddPrimaryDocument(string cS, [XmlElementAttribute(DataType="base64Binary")] byte[] bts, string fN, [XmlElementAttribute(DataType="base64Binary")] byte[] hash)
        {
            // bts and hash both travel as base64, with the file name fN between them.
            return (ServerQueryResult)Invoke("AddPrimaryDocument", new object[] { cS, bts, fN, hash })[0];
        }

        [SoapDocumentMethod(NS + "APDBP", RequestElementName = "APDBP", RequestNamespace = NS, ResponseElementName = "APDBPResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("APDBPResult")]
        public ServerQueryResult AddPrimaryDocumentByPart(string cS, [XmlElementAttribute(DataType="base64Binary")] byte[] bts, string fN, bool f, bool l, [XmlElementAttribute(DataType="base64Binary")] byte[] hash)
        {
            // Like AddPrimaryDocument, with two flags, f and l, sent between fN and hash.
            return (ServerQueryResult)Invoke("AddPrimaryDocumentByPart", new object[] { cS, bts, fN, f, l, hash })[0];
        }

        // плагины формы документа (реквизиты печатной формы, заполнение документа режимом сервера)
        [SoapDocumentMethod(NS + "StAdAt", RequestElementName = "StAdAt", RequestNamespace = NS, ResponseElementName = "StAdAtResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("StAdAtResult")]
        public ServerQueryResult SetAddAttr(string cS, string crLn)
        {
            // Sends cS and crLn.
            return (ServerQueryResult)Invoke("SetAddAttr", new object[] { cS, crLn })[0];
        }

        [SoapDocumentMethod(NS + "BDSV", RequestElementName = "BDSV", RequestNamespace = NS, ResponseElementName = "BDSVResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("BDSVResult")]
        public ServerQueryResult BindDSSV(string cS, string l, string oC, string cM, [XmlArrayItemAttribute("ArrayOfAnyType")] [XmlArrayItemAttribute(NestingLevel=1)] object[][] cP)
        {
            // cP is a jagged object array: each inner array becomes an ArrayOfAnyType element
            // whose items carry their own xsi types, which the class-level XmlInclude list makes
            // possible for array values.
            return (ServerQueryResult)Invoke("BindDSSV", new object[] { cS, l, oC, cM, cP })[0];
        }

        // состояние лицевого счета (движение по счету)
        [SoapDocumentMethod(NS + "GSM", RequestElementName = "GSM", RequestNamespace = NS, ResponseElementName = "GSMResponse", ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("GSMResult")]
        public ServerQueryResult GetSumMoving(string cS, string l, string[] bk, [XmlArrayItemAttribute("ArrayOfString")] [XmlArrayItemAttribute(NestingLevel=1)] string[][] d, string dS)
        {
            // bk is a string array and d a jagged one written as ArrayOfString elements; dS comes
            // last.
            return (ServerQueryResult)Invoke("GetSumMoving", new object[] { cS, l, bk, d, dS })[0];
        }
    }
}
