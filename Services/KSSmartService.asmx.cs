/*
 * Publishes the server's operations as an ASP.NET (ASMX) SOAP web service. Every web method is a
 * thin pass-through: it hands its arguments to a helper in another class (SqlCommon,
 * DocumentService, PrimaryService, ReportService, CryptoService, DocSettingsService, EDEService,
 * StateService, AdminService, Utils and others) and returns that helper's result unchanged, most
 * often a ServerQueryResult. Nearly all methods take cS as their first argument and forward it as
 * is. The only work done in this class is resolving folder paths with Server.MapPath, picking
 * fixed elements out of arrays, and reordering arguments. ASMX creates a new instance for each
 * request, so no state is kept between calls.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Security.Principal;
using System.Data.SqlClient;
using System.Xml.XPath;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// The WS-I Basic Profile 1.1 binding does not allow two operations with the same name, and
    /// every method below sets a short MessageName. That MessageName, not the C# method name, is
    /// the operation name clients call over SOAP. A C# method can be renamed freely, but changing
    /// or duplicating a MessageName breaks the contract with existing clients.
    /// </summary>
    [WebService(Namespace="http://www.budget-services.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class KSSmartService : System.Web.Services.WebService
    {
        /// <summary>
        /// CacheDuration makes ASP.NET cache the response for 300 seconds, keyed by the parameters.
        /// GetVersion has no parameters, so every caller receives the same cached string. After the
        /// constant changes, callers can still see the old value for up to five minutes.
        /// </summary>
        [ WebMethod(MessageName = "GV", CacheDuration = 300)]
        public string GetVersion()
        {
            // This literal is returned exactly as written. A new value reaches callers only after
            // the cached response from the attribute above expires.
            return "3.0.1.6";
        }

        /// <summary>
        /// No checks happen here; cS and the cm byte array go straight to
        /// SqlCommon.ExecutePackedDS, and any failure comes back through its result or as a SOAP
        /// fault.
        /// </summary>
        [WebMethod(MessageName = "EPD")]
        public ServerQueryResult ExecutePackedDS(string cS, Byte[] cm)
        {
            return SqlCommon.ExecutePackedDS(cS, cm);
        }

        /// <summary>
        /// The hash is computed by ReportService over file f, looked up in the TEMP\OUT folder
        /// resolved for this request.
        /// </summary>
        [WebMethod(MessageName = "GH")]
        public Byte[] GetHash(string f)
        {
            // Server.MapPath resolves a path without a leading slash relative to the requested
            // .asmx, so this folder sits under the service's own directory. PrepareModules and
            // PrepareTemplate spell the same folder with a forward slash; keep the spellings in
            // step if the folder moves.
            return ReportService.GetHash(f, Server.MapPath("TEMP\\OUT"));
        }

        /// <summary>
        /// All seven arguments are forwarded in their declared order, so the SOAP parameter order
        /// and DocumentService.SaveDocument's parameter order must stay aligned.
        /// </summary>
        [WebMethod(MessageName = "SD")]
        public SaveDocumentResult SaveDocument(string cS, string ln, string oC, Byte[] sd, bool sC, bool nS, string gS)
        {
            return DocumentService.SaveDocument(cS, ln, oC, sd, sC, nS, gS);
        }

        /// <summary>
        /// oLn is a single string and lns an array; both, together with dlM, are passed through
        /// untouched.
        /// </summary>
        [WebMethod(MessageName = "DDs")]
        public ServerQueryResult DeleteDocuments(string cS, string oLn, string[] lns, string dlM)
        {
            return DocumentService.DeleteDocuments(cS, oLn, lns, dlM);
        }

        /// <summary>
        /// The lns array and the iT flag are forwarded unchanged to PrimaryService.
        /// </summary>
        [WebMethod(MessageName = "GPDsL")]
        public ServerQueryResult GetPrimaryDocumentsList(string cS, string[] lns, bool iT)
        {
            return PrimaryService.GetPrimaryDocumentsList(cS, lns, iT);
        }

        /// <summary>
        /// BufferResponse = false makes ASP.NET stream the SOAP response while it is serialized
        /// instead of holding the whole body in memory first, which matters for large primary
        /// documents. Once output has started, a later error cannot be turned into a complete fault
        /// response.
        /// </summary>
        [WebMethod(MessageName = "GPD", BufferResponse = false)]
        public ServerQueryResult GetPrimaryDocument(string cS, string dcPh)
        {
            return PrimaryService.GetPrimaryDocument(cS, dcPh);
        }

        /// <summary>
        /// This method is parameterless and cached for 60 seconds, so all callers share one answer.
        /// A change to the underlying setting can take up to a minute to become visible.
        /// </summary>
        [WebMethod(MessageName = "CAPBP", CacheDuration = 60)]
        public ServerQueryResult CanAddPrimaryByPart()
        {
            return PrimaryService.CanAddPrimaryByPart();
        }

        /// <summary>
        /// The whole file arrives in one call as bts, together with fN and hash, and all of them go
        /// to PrimaryService.AddPrimaryDocument.
        /// </summary>
        [WebMethod(MessageName = "AdPD")]
        public ServerQueryResult AddPrimaryDocument(string cS, Byte[] bts, string fN, Byte[] hash)
        {
            return PrimaryService.AddPrimaryDocument(cS, bts, fN, hash);
        }

        /// <summary>
        /// Same arguments as AdPD plus the f and l flags, forwarded in declaration order. How the
        /// parts are put back together is handled entirely by
        /// PrimaryService.AddPrimaryDocumentByPart.
        /// </summary>
        [WebMethod(MessageName = "APDBP")]
        public ServerQueryResult AddPrimaryDocumentByPart(string cS, Byte[] bts, string fN, bool f, bool l, Byte[] hash)
        {
            return PrimaryService.AddPrimaryDocumentByPart(cS, bts, fN, f, l, hash);
        }

        /// <summary>
        /// Unlike most methods here, lns is a single string rather than an array; its format is
        /// interpreted by PrimaryService.RemovePrimaryDocuments.
        /// </summary>
        [WebMethod(MessageName = "RmPDs")]
        public ServerQueryResult RemovePrimaryDocuments(string cS, string dcLn, string lns)
        {
            return PrimaryService.RemovePrimaryDocuments(cS, dcLn, lns);
        }

        [WebMethod(MessageName = "GUSAs")]
        public ServerQueryResult GetUserSqueryAccess(string cS, string cd, string uN)
        {
            return ReportService.GetUserSqueryAccess(cS, cd, uN);
        }

        /// <summary>
        /// The Obsolete marker only raises a compiler warning for direct C# calls. Its message says
        /// not to call this service method directly and to use LoginManager.TestConnection on the
        /// client instead. SOAP callers can still invoke TC.
        /// </summary>
        [WebMethod(MessageName = "TC"), Obsolete("Метод сервиса напрямую не использовать, с клиента LoginManager.TestConnection")]
        public string TestConnection(string cS, bool t)
        {
            return AuthorizationService.TestConnection(cS, t);
        }

        /// <summary>
        /// Unlike most methods, this returns a SqCnTrOb, so the client proxy must know that type.
        /// </summary>
        [WebMethod(MessageName = "TSC")]
        public SqCnTrOb TestSqlConnection(string cS)
        {
            return AuthorizationService.TestSqlConnection(cS);
        }

        /// <summary>
        /// Both folders resolve relative to the service's directory. NEW_REP is passed first and
        /// TEMP/OUT second, matching ReportService.PrepareModules.
        /// </summary>
        [WebMethod(MessageName = "PrMs")]
        public ServerQueryResult PrepareModules()
        {
            return ReportService.PrepareModules(Server.MapPath("NEW_REP"), Server.MapPath("TEMP/OUT"));
        }

        /// <summary>
        /// Works like PrMs but for the single template t; the same two resolved folders are passed
        /// in the same order.
        /// </summary>
        [WebMethod(MessageName = "PrTt")]
        public ServerQueryResult PrepareTemplate(string t)
        {
            return ReportService.PrepareTemplate(t, Server.MapPath("NEW_REP"), Server.MapPath("TEMP/OUT"));
        }

        [WebMethod(MessageName = "GNT")]
        public ServerQueryResult GetNavigatorTree(string cS)
        {
            return NavigatorService.GetNavigatorTree(cS);
        }

        /// <summary>
        /// All five strings are forwarded in their declared order to ToolbarService.GetToolBar.
        /// </summary>
        [WebMethod(MessageName = "GTB")]
        public ServerQueryResult GetToolBar(string cS, string cd, string vs1, string vs2, string nLn)
        {
            return ToolbarService.GetToolBar(cS, cd, vs1, vs2, nLn);
        }

        /// <summary>
        /// This calls ReportService, whereas GNRpSs below calls NewReportService; the two
        /// report-settings operations are served by different classes.
        /// </summary>
        [WebMethod(MessageName = "GRSs")]
        public ServerQueryResult GetReportSettings(string cS, string gL, string rpNm, string ur)
        {
            return ReportService.GetReportSettings(cS, gL, rpNm, ur);
        }

        [WebMethod(MessageName = "GNRpSs")]
        public ServerQueryResult GetNewReportSettings(string cS, string gL, string vt, string ur, string rpC)
        {
            return NewReportService.GetReportSettings(cS, gL, vt, ur, rpC);
        }

        /// <summary>
        /// The argument order changes here: cS moves from first to last, because
        /// NewReportService.GetGroup takes (ln, rpN, pr, cS). Keep that mapping if either signature
        /// changes.
        /// </summary>
        [WebMethod(MessageName = "GGr")]
        public ServerQueryResult GetGroup(string cS, string ln, string rpN, string pr)
        {
            return NewReportService.GetGroup(ln, rpN, pr, cS);
        }

        [WebMethod(MessageName = "GNRpV")]
        public ServerQueryResult GetNewReportVariant(string cS, string ln, string vt, string ur)
        {
            return NewReportService.GetReportVariant(cS, ln, vt, ur);
        }

        /// <summary>
        /// This is the only operation that returns a ServerResult rather than a ServerQueryResult.
        /// Its fifteen arguments, ending in the rcC byte array, go in the same order to the
        /// reportData member.
        /// </summary>
        [WebMethod(MessageName = "GRpD")]
        public ServerResult GetReportData(string uN, string cS, string rpC, string lns, string pT, string pD, string nr, string ors, string rpN,
                                          string tr, string crT, string crG, string gL, string vt, Byte[] rcC)
        {
            return reportData.GetReportData(uN, cS, rpC, lns, pT, pD, nr, ors, rpN,
                                          tr, crT, crG, gL, vt, rcC);
        }

        /// <summary>
        /// cS comes second here, after the rC byte array. The bool result from
        /// reportData.SaveReportSettings is returned directly, so the client gets no message
        /// detail.
        /// </summary>
        [WebMethod(MessageName = "SRSs")]
        public bool SaveReportSettings(Byte[] rC, string cS)
        {
            return reportData.SaveReportSettings(rC, cS);
        }

        /// <summary>
        /// Reads the date and time through DateTimeService; StDT further down writes it through the
        /// same class.
        /// </summary>
        [WebMethod(MessageName = "GDt")]
        public ServerQueryResult GetDateTime(string cS)
        {
            return DateTimeService.GetDateTime(cS);
        }

        [WebMethod(MessageName = "GSh")]
        public ServerQueryResult GetSchema(string cS, string oC)
        {
            return DocumentService.GetSchema(cS, oC);
        }

        [WebMethod(MessageName = "GBKFs")]
        public ServerQueryResult GetBKFields(string cS)
        {
            return DocumentService.GetBKFields(cS);
        }

        /// <summary>
        /// dC comes before cS, both here and in ReportService.GetDocType.
        /// </summary>
        [WebMethod(MessageName = "GDTp")]
        public ServerQueryResult GetDocType(string dC, string cS)
        {
            return ReportService.GetDocType(dC, cS);
        }

        [WebMethod(MessageName = "GDsLs")]
        public ServerQueryResult GetDocumentsList(string cS, string oC)
        {
            return DocumentService.GetDocumentsList(cS, oC);
        }

        /// <summary>
        /// The lns array and the iM flag are forwarded untouched along with dC and dL.
        /// </summary>
        [WebMethod(MessageName = "GDcVls")]
        public ServerQueryResult GetDocumentValues(string cS, string dC, string dL, bool iM, string[] lns)
        {
            return DocumentService.GetDocumentValues(cS, dC, dL, iM, lns);
        }

        [WebMethod(MessageName = "StDT")]
        public ServerQueryResult SetDateTime(string cS, string dT)
        {
            return DateTimeService.SetDateTime(cS, dT);
        }

        /// <summary>
        /// All six strings are handed to DictionaryService.GetDictionaryView exactly as received.
        /// </summary>
        [WebMethod(MessageName = "GDicV")]
        public ServerQueryResult GetDictionaryView(string cS, string dC, string sFd, string sFr, string sWh, string rDC)
        {
            return DictionaryService.GetDictionaryView(cS, dC, sFd, sFr, sWh, rDC);
        }

        [WebMethod(MessageName = "GCrSts")]
        public ServerQueryResult GetCryptoSettings(string cS)
        {
            return CryptoService.GetCryptoSettings(cS);
        }

        /// <summary>
        /// The SOAP name and method name refer to file text, but the call goes to
        /// EDEService.GetFilesData with sLns as a single string.
        /// </summary>
        [WebMethod(MessageName = "GEdFlTx")]
        public ServerQueryResult GetEdeFileText(string cS, string dC, string sLns)
        {
            return EDEService.GetFilesData(cS, dC, sLns);
        }

        /// <summary>
        /// The dt byte array is forwarded to EDEService, which decodes it; the same shape is used
        /// by EDSvDcs.
        /// </summary>
        [WebMethod(MessageName = "EDGDcLs")]
        public ServerQueryResult EDEGetDocumentList(string cS, byte[] dt, string oC)
        {
            return EDEService.EDEGetDocumentList(cS, dt, oC);
        }

        [WebMethod(MessageName = "EDSvDcs")]
        public ServerQueryResult EDESaveDocuments(string cS, byte[] dt, string oC)
        {
            return EDEService.EDESaveDocuments(cS, dt, oC);
        }

        [WebMethod(MessageName = "GSgs")]
        public ServerQueryResult GetSignatures(string cS, string dC, string[] dLns)
        {
            return CryptoService.GetSignatures(cS, dC, dLns);
        }

        /// <summary>
        /// Unlike the other signature operations, this returns a SignDocumentResult. The lns and
        /// sgs arrays are forwarded unchanged, and their lengths are not compared here.
        /// </summary>
        [WebMethod(MessageName = "StSgs")]
        public SignDocumentResult SetSignatures(string cS, string dC, string[] lns, string[] sgs)
        {
            return CryptoService.SetSignatures(cS, dC, lns, sgs);
        }

        [WebMethod(MessageName = "DSgs")]
        public ServerQueryResult DeleteSignatures(string cS, string[] lns, string oc)
        {
            return CryptoService.DeleteSignatures(cS, lns, oc);
        }

        [WebMethod(MessageName = "GDSs")]
        public ServerQueryResult GetDocumentSettings(string cS, string dC)
        {
            return DocSettingsService.GetDocumentSettings(cS, dC);
        }

        [WebMethod(MessageName = "GUrLs")]
        public ServerQueryResult GetUserList(string cS, bool gS)
        {
            return DocSettingsService.GetUserList(cS, gS);
        }

        /// <summary>
        /// The exposed name differs from the target: this calls DocSettingsService.GetSubPropArr
        /// with id and ids forwarded as given.
        /// </summary>
        [WebMethod(MessageName = "GStsPms")]
        public ServerQueryResult GetSettingsParams(string cS, string dC, string id, string[] ids)
        {
            return DocSettingsService.GetSubPropArr(cS, dC, id, ids);
        }

        [WebMethod(MessageName = "SvSlPmVl")]
        public ServerQueryResult SaveParamValue(string cS, string[] pms, string prVl)
        {
            return DocSettingsService.SaveParamValue(cS, pms, prVl);
        }

        [WebMethod(MessageName = "GRfDt")]
        public ServerQueryResult GetReferData(string cS, string[] ps)
        {
            return DocSettingsService.GetReferData(cS, ps);
        }

        /// <summary>
        /// Four of the six arguments are arrays or strings that pass straight through to
        /// DocSettingsService.SaveRefers.
        /// </summary>
        [WebMethod(MessageName = "SvRfs")]
        public ServerQueryResult SaveRefers(string cS, string[] ps, string dN, string[] stVls, string[] chLs, string dpVl)
        {
            return DocSettingsService.SaveRefers(cS, ps, dN, stVls, chLs, dpVl);
        }

        [WebMethod(MessageName = "GPrDpVl")]
        public ServerQueryResult GetPropertyValue(string cS, string[] ps)
        {
            return DocSettingsService.GetPropertyValue(cS, ps);
        }

        /// <summary>
        /// Forwards to DocSettingsService.ResetProperty, while RsPrVsAl below resets all values
        /// through ResetPropValueAll.
        /// </summary>
        [WebMethod(MessageName = "RsPrVl")]
        public ServerQueryResult ResetPropertyValue(string cS, string[] ps)
        {
            return DocSettingsService.ResetProperty(cS, ps);
        }

        [WebMethod(MessageName = "RsPrVsAl")]
        public ServerQueryResult ResetPropValueAll(string cS, string[] ps)
        {
            return DocSettingsService.ResetPropValueAll(cS, ps);
        }

        [WebMethod(MessageName = "GOpDt")]
        public ServerQueryResult GetOperData(string cS, string dC, string pC)
        {
            return DocSettingsService.GetOperData(cS, dC, pC);
        }

        /// <summary>
        /// oD must have at least two elements. oD[0] and oD[1] become separate arguments, any
        /// further elements are ignored, and a shorter or null array throws here and reaches the
        /// client as a SOAP fault.
        /// </summary>
        [WebMethod(MessageName = "DlOp")]
        public ServerQueryResult OperDelete(string cS, string aN, string dC, string[] oD)
        {
            return DocSettingsService.OperDelete(cS, aN, dC, oD[0], oD[1]);
        }

        /// <summary>
        /// Forwards to DocSettingsService.ItemCascadeDelete, so any cascading happens in that
        /// method and not here.
        /// </summary>
        [WebMethod(MessageName = "DlOpIt")]
        public ServerQueryResult DeleteOperItem(string cS, string ln)
        {
            return DocSettingsService.ItemCascadeDelete(cS, ln);
        }

        /// <summary>
        /// Same packing as DlOp: oP[0] and oP[1] are unpacked, so oP needs at least two elements.
        /// </summary>
        [WebMethod(MessageName = "InOp")]
        public ServerQueryResult InsertOperation(string cS, string aId, string dcId, string[] oP)
        {
            return DocSettingsService.InsertOperation(cS, aId, dcId, oP[0], oP[1]);
        }

        [WebMethod(MessageName = "GCnChs")]
        public ServerQueryResult GetConditionCheckedCodes(string cS, string dC, string aN, string ln)
        {
            return DocSettingsService.GetConditionCheckedCodes(cS, dC, aN, ln);
        }

        /// <summary>
        /// Here chO stays an array and is passed whole, unlike DlOp and InOp, which unpack theirs.
        /// </summary>
        [WebMethod(MessageName = "InFn")]
        public ServerQueryResult FuncInsert(string cS, string fT, string pLn, string[] chO)
        {
            return DocSettingsService.FuncInsert(cS, fT, pLn, chO);
        }

        /// <summary>
        /// The order is rearranged: the incoming (pLn, oId, fT) is passed as (oId, fT, pLn) to
        /// DocSettingsService.FuncUpdate. A client sending arguments by position must follow this
        /// method's signature, not FuncUpdate's.
        /// </summary>
        [WebMethod(MessageName = "UpFn")]
        public ServerQueryResult FuncUpdate(string cS, string pLn, string oId, string fT)
        {
            return DocSettingsService.FuncUpdate(cS, oId, fT, pLn);
        }

        /// <summary>
        /// Maps to DocSettingsService.CondInsert; cVls and chs are forwarded whole.
        /// </summary>
        [WebMethod(MessageName = "InCn")]
        public ServerQueryResult InsertCondition(string cS, string[] cVls, string[] chs, string pLn)
        {
            return DocSettingsService.CondInsert(cS, cVls, chs, pLn);
        }

        /// <summary>
        /// Maps to DocSettingsService.CondUpdate with the same order as received.
        /// </summary>
        [WebMethod(MessageName = "UpCn")]
        public ServerQueryResult UpdateCondition(string cS, string oId, string[] cVls, string[] chs, string pLn)
        {
            return DocSettingsService.CondUpdate(cS, oId, cVls, chs, pLn);
        }

        [WebMethod(MessageName = "GnAu")]
        public ServerQueryResult GenerateAutomatSql(string cS, string aN, string dC)
        {
            return DocSettingsService.GenerateAutomatSql(cS, aN, dC);
        }

        /// <summary>
        /// Maps to DocSettingsService.ExportOperations. The lns selection and the alEx flag are
        /// forwarded untouched.
        /// </summary>
        [WebMethod(MessageName = "ExAu")]
        public ServerQueryResult ExportAutomat(string cS, string aN, string dC, string[] lns, bool alEx)
        {
            return DocSettingsService.ExportOperations(cS, aN, dC, lns, alEx);
        }

        /// <summary>
        /// Maps to DocSettingsService.ImportOperations; imDt arrives as a single string.
        /// </summary>
        [WebMethod(MessageName = "ImAu")]
        public ServerQueryResult ImportAutomat(string cS, string aN, string dC, string imDt, bool rp)
        {
            return DocSettingsService.ImportOperations(cS, aN, dC, imDt, rp);
        }

        [WebMethod(MessageName = "GFmDt")]
        public ServerQueryResult GetFmtData(string cS, string dC, string pC, string uId)
        {
            return DocSettingsService.GetFmtData(cS, dC, pC, uId);
        }

        [WebMethod(MessageName = "SvFmPrQId")]
        public ServerQueryResult SetFmtQueryId(string cS, string dC, string qId, string uId)
        {
            return DocSettingsService.SetFmtQueryId(cS, dC, qId, uId);
        }

        /// <summary>
        /// fmD must have at least three elements. fmD[0], fmD[1] and fmD[2] are unpacked in order
        /// between pC and uId, extra elements are ignored, and a shorter array throws.
        /// </summary>
        [WebMethod(MessageName = "StFmDt")]
        public ServerQueryResult SaveFmtPrim(string cS, string dC, string pC, string[] fmD, string uId)
        {
            return DocSettingsService.SaveFmtPrim(cS, dC, pC, fmD[0], fmD[1], fmD[2], uId);
        }

        [WebMethod(MessageName = "ExFmPr")]
        public ServerQueryResult ExportFmtPrim(string cS, string[] exP)
        {
            return DocSettingsService.ExportFmtPrim(cS, exP);
        }

        [WebMethod(MessageName = "GDAS")]
        public ServerQueryResult GetDocsAnaliticSigns(string cS, string dC, string[] lns)
        {
            return DocumentService.GetDocsAnaliticSigns(cS, dC, lns);
        }

        /// <summary>
        /// chs is a jagged array and is passed whole; its shape is interpreted by
        /// DocumentService.SetDocsAnaliticSigns.
        /// </summary>
        [WebMethod(MessageName = "SDAS")]
        public ServerQueryResult SetDocsAnaliticSigns(string cS, string dC, string[] lns, string[][] chs)
        {
            return DocumentService.SetDocsAnaliticSigns(cS, dC, lns, chs);
        }

        [WebMethod(MessageName = "ASDAS")]
        public ServerQueryResult AutoSetDocsAnaliticSigns(string cS, string[] lns, bool mU)
        {
            return DocumentService.AutoSetDocsAnaliticSigns(cS, lns, mU);
        }

        [WebMethod(MessageName = "RDAS")]
        public ServerQueryResult ResetDocsAnaliticSigns(string cS, string[] lns)
        {
            return DocumentService.ResetDocsAnaliticSigns(cS, lns);
        }

        /// <summary>
        /// The stylesheet path is built by appending a backslash and ppregistry.xslt to the
        /// resolved Settings folder. For example, a Settings folder resolving to
        /// D:\site\Services\Settings gives D:\site\Services\Settings\ppregistry.xslt.
        /// </summary>
        [WebMethod(MessageName = "CrRrRp")]
        public ServerQueryResult CreateReestrReport(string cS, string[] lns)
        {
            return ReportService.CreateReestrReport(cS, lns, Server.MapPath("Settings") + "\\ppregistry.xslt");
        }

        [WebMethod(MessageName = "GDfAcc")]
        public ServerQueryResult GetDefaultAccount(string cS)
        {
            return PersonalAccountService.GetDefaultAccount(cS);
        }

        /// <summary>
        /// Both the old value oAcc and the new value nAcc are sent to
        /// PersonalAccountService.SetDefaultAccount.
        /// </summary>
        [WebMethod(MessageName = "StDfAcc")]
        public ServerQueryResult SetDefaultAccount(string cS, string oAcc, string nAcc)
        {
            return PersonalAccountService.SetDefaultAccount(cS, oAcc, nAcc);
        }

        /// <summary>
        /// Unlike GV, this is not cached and depends on cS, because the value comes from
        /// Utils.GetBksVersion.
        /// </summary>
        [WebMethod(MessageName = "GBkVr")]
        public ServerQueryResult GetBksVersion(string cS)
        {
            return Utils.GetBksVersion(cS);
        }

        [WebMethod(MessageName = "IUSg")]
        public ServerQueryResult IsUseSigning(string cS)
        {
            return DocumentService.IsUseSigning(cS);
        }

        [WebMethod(MessageName = "StAdAt")]
        public ServerQueryResult SetAddAttr(string cS, string crLn)
        {
            return DocumentService.SetAddAttr(cS, crLn);
        }

        [WebMethod(MessageName = "SvExDc")]
        public ServerQueryResult SaveExecDoc(string cS, string dC, string qr)
        {
            return DocumentService.SaveExecDoc(cS, dC, qr);
        }

        [WebMethod(MessageName = "GUrIn")]
        public ServerQueryResult GetUserInfo(string cS)
        {
            return StateService.GetUserInfo(cS);
        }

        [WebMethod(MessageName = "GRlSt")]
        public ServerQueryResult GetReplaceSetting(string cS, string nC)
        {
            return EDEService.GetReplaceSetting(cS, nC);
        }

        /// <summary>
        /// fds and the jagged vls are forwarded unchanged to StateService, along with dLn, dC, dSt
        /// and pd.
        /// </summary>
        [WebMethod(MessageName = "GBrLboTb")]
        public ServerQueryResult GetBrLboTable(string cS, string dLn, string dC, string[] fds, string[][] vls, string dSt, string pd)
        {
            return StateService.GetBrLboTable(cS, dLn, dC, fds, vls, dSt, pd);
        }

        [WebMethod(MessageName = "GObNm")]
        public ServerQueryResult GetObjectName(string cS, string cd)
        {
            return DocumentService.GetObjectName(cS, cd);
        }

        [WebMethod(MessageName = "GObFls")]
        public ServerQueryResult GetObjectFlags(string cS, string cd, string ln)
        {
            return DocumentService.GetObjectFlags(cS, cd, ln);
        }

        [WebMethod(MessageName = "GSS")]
        public ServerQueryResult GetSearchSettings(string cS, string cSO, string cOC)
        {
            return DocumentService.GetSearchSettings(cS, cSO, cOC);
        }

        [WebMethod(MessageName = "GSnLv")]
        public ServerQueryResult GetSignLevel(string cS, string oid)
        {
            return CryptoService.GetSignLevel(cS, oid);
        }

        /// <summary>
        /// lv is the only int parameter among the signing operations and goes straight to
        /// CryptoService.CheckSignLevel.
        /// </summary>
        [WebMethod(MessageName = "ChSnLv")]
        public ServerQueryResult CheckSignLevel(string cS, int lv)
        {
            return CryptoService.CheckSignLevel(cS, lv);
        }

        [WebMethod(MessageName = "CRvLs")]
        public ServerQueryResult CheckRevocationList(string cS)
        {
            return CryptoService.CheckRevocationList(cS);
        }

        /// <summary>
        /// Calls CryptoService.SaveAutonomSign; the SOAP name SvAnSn and the C# method name are the
        /// identifiers clients use.
        /// </summary>
        [WebMethod(MessageName = "SvAnSn")]
        public ServerQueryResult SaveAuttonomSign(string cS, string snCt, string crSt, string ln, string ph)
        {
            return CryptoService.SaveAutonomSign(cS, snCt, crSt, ln, ph);
        }

        /// <summary>
        /// Takes no cS and returns the string from FileService.LogTest directly.
        /// </summary>
        [WebMethod(MessageName = "LogTest")]
        public string LogTest()
        {
            return FileService.LogTest();
        }

        /// <summary>
        /// Returns a plain bool taken from AdminService.IsComplexAdmin, not a ServerQueryResult.
        /// </summary>
        [WebMethod(MessageName = "SAD")]
        public bool ShowAdditionalData(string cS)
        {
            return AdminService.IsComplexAdmin(cS);
        }

        /// <summary>
        /// The three flags cU, cT and chP are forwarded in order to AdminService.MakeWork.
        /// </summary>
        [WebMethod(MessageName = "MW")]
        public ServerQueryResult MakeWork(string cS, bool cU, bool cT, bool chP)
        {
            return AdminService.MakeWork(cS, cU, cT, chP);
        }

        /// <summary>
        /// The client's vn is passed to AdminService, which compares it against the server's value.
        /// </summary>
        [WebMethod(MessageName = "CCV")]
        public ServerQueryResult CheckCacheVersion(string cS, int vn)
        {
            return AdminService.CheckCacheVersion(cS, vn);
        }

        /// <summary>
        /// cPs arrives as a byte array and is forwarded unchanged to
        /// AdminService.RemovePrimaryFiles.
        /// </summary>
        [WebMethod(MessageName = "RmPf")]
        public ServerQueryResult RemovePrimaryFiles(string cS, Byte[] cPs)
        {
            return AdminService.RemovePrimaryFiles(cS, cPs);
        }

        /// <summary>
        /// The bk array and the jagged d array pass through unchanged to StateService.GetSumMoving.
        /// </summary>
        [WebMethod(MessageName = "GSM")]
        public ServerQueryResult GetSumMoving(string cS, string l, string[] bk, string[][] d, string dS)
        {
            return StateService.GetSumMoving(cS, l, bk, d, dS);
        }

        [WebMethod(MessageName = "GASd")]
        public ServerQueryResult GetAdditionalInfoData(string cS, string m, string p)
        {
            return StateService.GetAdditionalInfoData(cS, m, p);
        }

        [WebMethod(MessageName = "ESM")]
        public ServerQueryResult ExecuteServiceMode(string cS, string d, string m, string[] l)
        {
            return Utils.ExecuteServiceMode(cS, d, m, l);
        }

        [WebMethod(MessageName = "GBR")]
        public ServerQueryResult GetBreakReason(string cS, string dC, string[] l)
        {
            return DocumentService.GetBreakReason(cS, dC, l);
        }

        [WebMethod(MessageName = "SBR")]
        public ServerQueryResult SetBreakReason(string cS, string[] l, string r)
        {
            return DocumentService.SetBreakReason(cS, l, r);
        }

        /// <summary>
        /// Maps to StateService.EvaluateState, forwarding the jagged vs array, dS and the iS flag.
        /// </summary>
        [WebMethod(MessageName = "ELS")]
        public ServerQueryResult EvaluateLsState(string cS, string l, string[][] vs, string dS, bool iS)
        {
            return StateService.EvaluateState(cS, l, vs, dS, iS);
        }

        [WebMethod(MessageName = "GRA")]
        public ServerQueryResult GetRBSAccount(string cS, string nC, string nA, string oC)
        {
            return DocumentService.GetRBSAccount(cS, nC, nA, oC);
        }

        [WebMethod(MessageName = "GCD")]
        public ServerQueryResult GetComplexData(string cS)
        {
            return Utils.GetComplexData(cS);
        }

        [WebMethod(MessageName = "GIM")]
        public ServerQueryResult GetInitMethod(string cS, string oC)
        {
            return DocumentService.GetInitMethod(cS, oC);
        }

        /// <summary>
        /// Six strings after cS are forwarded in order to DocumentService.GetPpBoData; the
        /// parameter positions must stay matched.
        /// </summary>
        [WebMethod(MessageName = "GPBD")]
        public ServerQueryResult GetPpBoData(string cS, string cD, string lnb, string c1, string a1, string c2, string a2)
        {
            return DocumentService.GetPpBoData(cS, cD, lnb, c1, a1, c2, a2);
        }

        [WebMethod(MessageName = "GBD")]
        public ServerQueryResult GetBoData(string cS, string cD, string lB)
        {
            return DocumentService.GetBoData(cS, cD, lB);
        }

        [WebMethod(MessageName = "DVC")]
        public ServerQueryResult Date_Vd_Change(string cS)
        {
            return DocumentService.Date_Vd_Change(cS);
        }

        [WebMethod(MessageName = "GSBS")]
        public ServerQueryResult GetStateBoSchema(string cS, bool iS, string l)
        {
            return StateService.GetStateBoSchema(cS, iS, l);
        }

        [WebMethod(MessageName = "NCPB")]
        public ServerQueryResult NastrCheckPostBo(string cS)
        {
            return DocumentService.NastrCheckPostBo(cS);
        }

        /// <summary>
        /// qD is a byte array; it and the mode strings go in order to Utils.ExecuteServiceDocModes.
        /// </summary>
        [WebMethod(MessageName = "ESDM")]
        public ServerQueryResult ExecuteServiceDocModes(string cS, byte[] qD, string dC, string cM, string cP1, string cP2)
        {
            return Utils.ExecuteServiceDocModes(cS, qD, dC, cM, cP1, cP2);
        }

        [WebMethod(MessageName = "D28S")]
        public ServerQueryResult Delete28nSelects(string cS)
        {
            return EDEService.Delete28nSelects(cS);
        }

        [WebMethod(MessageName = "G28S")]
        public ServerQueryResult Get28nSelects(string cS)
        {
            return EDEService.Get28nSelects(cS);
        }

        /// <summary>
        /// sLs and rLs are forwarded as separate arrays to EDEService.Set28nSelects.
        /// </summary>
        [WebMethod(MessageName = "S28S")]
        public ServerQueryResult Set28nSelects(string cS, string[] sLs, string[] rLs)
        {
            return EDEService.Set28nSelects(cS, sLs, rLs);
        }

        /// <summary>
        /// The jagged p array is passed whole to EDEService.Get28nData.
        /// </summary>
        [WebMethod(MessageName = "G28D")]
        public ServerQueryResult Get28nData(string cS, string[][] p)
        {
            return EDEService.Get28nData(cS, p);
        }

        [WebMethod(MessageName = "GPS")]
        public ServerQueryResult GetParseSettings(string cS)
        {
            return EDEService.GetParseSettings(cS);
        }

        [WebMethod(MessageName = "GANN")]
        public ServerQueryResult GetAutoNumNastr(string cS, string cO, string cP)
        {
            return DocumentService.GetAutoNumNastr(cS, cO, cP);
        }

        /// <summary>
        /// cP is a jagged array of object, so each element's runtime type must be one the SOAP
        /// serializer can carry. It is forwarded unchanged to DocumentService.BindDSSV.
        /// </summary>
        [WebMethod(MessageName = "BDSV")]
        public ServerQueryResult BindDSSV(string cS, string l, string oC, string cM, object[][] cP)
        {
            return DocumentService.BindDSSV(cS, l, oC, cM, cP);
        }

    }
}
