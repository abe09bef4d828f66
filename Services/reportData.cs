/*
 * Builds the data behind printing a report or a document and returns it as a compressed,
 * serialized DataSet. GetReportData is the entry point. It creates a settings table through
 * GetNastr, applies control values from a compressed ReportControls blob, and persists the
 * variant, tree and grouping. It then calls GetData, which either loads document rows for a list
 * of links or runs a report procedure built by CreateQueryString. Last, it adds the template name
 * from GetTemplName and copies the settings tables into the result. The thread-static link field
 * is set inside GetData and read by GetTemplName, so GetData must run first.
 */
namespace VALSANO.Web.SmartBudget.Services
{
	using System;
	using VALSANO.Web.SmartBudget.KSPrimary;
	using System.Data;
	using System.Xml.Xsl;
	using System.Xml.Serialization;
	using System.Collections;
	using System.Collections.Generic;
	using System.Security;
	using System.Data.SqlClient;
	using  Microsoft.ApplicationBlocks.Data;
	using System.Security.Principal;
	using System.Runtime.InteropServices;
	using System.Diagnostics;
	using System.Resources;
	using System.Net.Sockets;
	using System.Web.Services;
	using KSService.Lib;

	/// <summary>
	/// A static-only class with a private constructor, so it is never instantiated. Every helper
	/// takes the caller's SqlConnection, which lets one GetReportData call run all of its queries
	/// on a single connection.
	/// </summary>
	public  sealed class reportData
	{
        /// <summary>
        /// Holds the grouping table last written by SaveGroup. It is either the table read back
        /// from object_var_tree or the deserialized client table itself. It is a plain static, so
        /// all threads share it.
        /// </summary>
        private static DataTable group;
        /// <summary>
        /// ThreadStatic gives each request thread its own copy. GetData writes it after SaveOtbors
        /// has turned the gate link into an object_var link, and GetTemplName reads it later on the
        /// same thread to find the report's template property.
        /// </summary>
        [ThreadStatic]
        private static string link;
        /// <summary>
        /// Private so that callers can only use the static members.
        /// </summary>
        private reportData()
		{
		}

        /// <summary>
        /// Persists saved control values and selections without building a report. It decompresses
        /// and deserializes the ReportControls blob, writes each common control's Value under its
        /// SelectedLink through SaveControl, then hands each selection to SaveUserOtbor. A null
        /// blob returns false at once. Any other failure surfaces as an exception rather than as
        /// false.
        /// </summary>
        public static bool SaveReportSettings(byte[] rcCompr, string connectionString)
        {
            if (rcCompr == null)
            {
                return false;
            }

            // The new instance only supplies the Type the deserializer needs. The "as" cast leaves
            // rc null if the blob holds some other type, and the loop below then throws.
            Allabex.Reports.ReportControls rc = new Allabex.Reports.ReportControls();
            rc = ObjectSerializer.Deserialize(KSZipHandler.Decompress(rcCompr), rc.GetType()) as Allabex.Reports.ReportControls;
            // The using statement has no braces, so its scope is only the first foreach.
            // SaveUserOtbor opens its own connection from the connection string.
            using (SqlConnection sc = new SqlConnection(connectionString))
            foreach (Allabex.Reports.ReportCommonControl rcc in rc.CommonControls())
            {
                // SaveControl opens sc if it is still closed, so the first call here opens the
                // connection and later calls reuse it.
                SaveControl(rcc.SelectedLink, rcc.Value, sc);
            }
            foreach (Allabex.Reports.ReportOtbor ro in rc.Otbors())
            {
              
                    // The selected user query's ToString serves as the selection link, and
                    // rc.m_user is stored as the users value of any rows that SaveUserOtbor
                    // inserts.
                    SaveUserOtbor(ro.SelectedLinks, ro.SelectedUserSquery.ToString(), connectionString, rc.m_user);
                
            }

            // Reached whenever the blob was non-null and nothing threw.
            return true;
        }

        /// <summary>
        /// Applies one incoming setting to every control whose Code matches controlName, ignoring
        /// case. For each match it adds a row of (code, typed value) to ds1.Tables[0], which in
        /// GetReportData is the c_nastr table built by GetNastr. It then turns the raw value into
        /// display text, persists that text through SaveControl when the control's Save flag is
        /// set, and always stores it in rcc.Value. Example: an OPTIONGROUP with Source "A,B,C" and
        /// value "2" adds the row (code, 2) and leaves "B" as the display value.
        /// </summary>
        public static void SaveValue2Control(Allabex.Reports.ReportControls rc, string controlName, string controlValue,  SqlConnection sc, ref DataSet ds1)
        {
            Object[] rowsList;
            foreach (Allabex.Reports.ReportCommonControl rcc in rc.CommonControls())
            {
                if (rcc.Code.ToLower() == controlName.ToLower())
                {
                    rowsList = new object[2];
                    rowsList[0] = rcc.Code;
                    string controlVal = controlValue;
                    // The type is trimmed and upper-cased, so " checkbox" still takes the CHECKBOX
                    // branch. Unknown types fall through to default and keep the raw string.
                    switch (rcc.ControlType.ToUpper().Trim())
                    {
                        case "CHECKBOX":
                            // Only the exact text "1", after trimming, counts as checked. Every
                            // other value, including "true" or an empty string, is stored as 0.
                            if (controlVal.ToLower().Trim() == "1")
                            {
                                rowsList[1] = 1;
                                ds1.Tables[0].Rows.Add(rowsList);
                                // The display label replaces the raw value only after the numeric
                                // row has been added. So the settings table holds 1 or 0, while
                                // SaveControl and rcc.Value receive the label.
                                controlVal = "Вкл.";

                                break;
                            }
                            else
                            {
                                controlVal = "Выкл.";
                                rowsList[1] = 0;
                                ds1.Tables[0].Rows.Add(rowsList);
                                break;
                            }
                        case "OPTIONGROUP":
                            // Convert.ToInt32 throws FormatException on non-numeric text. The row
                            // is added before the Source lookup, so an index of 0 or beyond the
                            // list length throws only after the row is already in the table. The
                            // exception ends up in GetReportData's catch.
                            rowsList[1] = Convert.ToInt32(controlVal);
                            ds1.Tables[0].Rows.Add(rowsList);
                            // Source is a comma list read with 1-based positions: value 1 selects
                            // the first entry, value 3 the third.
                            string[] source = rcc.Source.Split(',');
                            controlVal = source[Convert.ToInt32(controlVal) - 1];
                            break;
                        case "COMBOBOX":
                            rowsList[1] = Convert.ToInt32(controlVal);
                            ds1.Tables[0].Rows.Add(rowsList); 
                            string[] sourcec = rcc.Source.Split(',');
                            // Same 1-based lookup as OPTIONGROUP. For example, Source "X,Y" with
                            // value "1" gives display text "X".
                            controlVal = sourcec[Convert.ToInt32(controlVal)-1];
                            break;
                        case "DATEBOX":
                            // The row gets a DateTime parsed with the current culture, but
                            // controlVal stays the original text. The saved and displayed value is
                            // therefore the unparsed string.
                            rowsList[1] = Convert.ToDateTime(controlVal);
                            ds1.Tables[0].Rows.Add(rowsList);
                            break;
                        default:
                            rowsList[1] = controlVal;
                            ds1.Tables[0].Rows.Add(rowsList);
                            break;
                    }
                    // Save only decides persistence. rcc.Value below is updated for every matching
                    // control.
                    if (rcc.Save)
                    {
                        SaveControl(rcc.SelectedLink, controlVal, sc);
                    }

                    // Since rc is the object deserialized by the caller, this change lives only in
                    // that in-memory instance.
                    rcc.Value = controlVal;
                }
            }
        }

        /// <summary>
        /// Inserts or updates one object_var_values row keyed by link_up = link, the current
        /// database user and the SQUERY_NASTR_VALUE property. It counts the matches first: "0"
        /// leads to an insert, any other count to an update of every matching row. The command
        /// timeout comes from the connection string.
        /// </summary>
        public static void SaveControl(int link,string val, SqlConnection sc)
        {
            int timeOut = Utils.ExtSqlCmdTimeout(sc.ConnectionString);

            // Only a Closed connection is opened here, and it is left open for the caller's
            // following commands on the same connection.
            if (sc.State == ConnectionState.Closed)

                sc.Open();

            // A null value is stored as an empty string. Single quotes are doubled so the value
            // fits in the quoted SQL literal, so O'Neil becomes O''Neil.
            string safeVal = (val ?? "").Replace("'", "''");

            // The user comes from user_id(suser_sname()), the login the connection runs under, not
            // from any parameter, so each login keeps its own saved values.
            string cnt = SqlCommon.GetScalar(sc,string.Format("select count(*) from object_var_values where link_up={0} and users=(select user_id(suser_sname())) and property=(select link from s_objects where code='SQUERY_NASTR_VALUE')",link));

            // GetScalar returns text, so the count is compared with the string "0".
            if (cnt == "0")

                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values(link_up,users,value, property) select {0}, user_id(suser_sname()),'{1}',(select link from s_objects where code='SQUERY_NASTR_VALUE')", link,safeVal),timeOut);

            else
 
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("update object_var_values set value='{1}' where link_up={0} and users=(select user_id(suser_sname())) and property=(select link from s_objects where code='SQUERY_NASTR_VALUE')", link, safeVal), timeOut);
          

        }

        public static void saveVariant(string variant, string user, string repNum, SqlConnection sc)
        {
            int timeOut = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            string safeVariant = (variant ?? "").Replace("'", "''");
            // "top 1" keeps the subquery scalar even when several s_objects rows share the code.
            DataSet ds1=SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select value from object_var_values where link_up =@repNum and property=(select top 1 link from s_objects where code='SQUERY_USER_VARIANT') and users={0}",user),timeOut,new SqlParameter("@repNum", repNum));
            if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count>0)
            {

                SqlCommon.ExecNonQuery(sc, string.Format("update object_var_values set value='{1}' where link_up =@repNum and property=(select top 1 link from s_objects where code='SQUERY_USER_VARIANT') and users={0}", user, safeVariant), new SqlParameter("@repNum", repNum));
            }
            else if (ds1 != null && ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count ==0)
            {
                // The insert selects from s_objects, so when no row carries the code, nothing is
                // inserted and no error is raised.
                SqlCommon.ExecNonQuery(sc, string.Format("insert into object_var_values(link_up,property,users,value) select top 1 @repNum, link,{0},'{1}' from s_objects where code='SQUERY_USER_VARIANT'", user, safeVariant), new SqlParameter("@repNum", repNum));
            }

            
        }
        /// <summary>
        /// Главная функция.
        /// </summary>
        /// <param name="connString">Строка сединения к бд</param>
        /// <param name="repCode">код отчета</param>
        /// <param name="links">линки документов определенные пользователем</param>
        /// <param name="pathTempl">путь к шаблону</param>
        /// <param name="userName">логин пользователя</param>
        /// <param name="otbors">отборы сформированные пользователем</param>
        /// <param name="repName">имя отчеа с кодом UO</param>
        /// <param name="tree">таблица с иерархическим деревом</param>
        /// <returns></returns>
        public static ServerResult GetReportData(string userName,string connString, string repCode, string links, string pathTempl, string pathDbf, string nastr, string otbors, string repName, string tree, string currTree, string currGroup, string gateLink, string variant, byte[] rcCompr)
		{
			// One connection serves the whole request and is disposed when the using block ends.
			// The helpers open it when they first need it. Every exception inside the try becomes
			// a failed ServerQueryResult that carries the exception message instead of
			// propagating.
			using(SqlConnection sc=new SqlConnection(connString))
			{
                try
                {
                    Logger.Debug("Начало получения данных отчета.  " + Utils.GetConnParams(connString));
                    // GetNastr returns a DataSet whose first table is c_nastr. Everything below
                    // that adds rows to ds.Tables[0] adds to that settings table.
                    DataSet ds = GetNastr(sc, repCode, nastr, currTree);
                    Allabex.Reports.ReportControls rc = new Allabex.Reports.ReportControls();
                    // Without a blob, rc stays a freshly constructed ReportControls. Its defaults
                    // for UseVariant and Groups then decide the variant and group branches.
                    if (rcCompr != null)
                    {
                        // nastr is a ';' list of name=value pairs whose values may be quoted.
                        // "KIND='2';FLAG=1;" gives the pairs KIND/2 and FLAG/1 after the trailing
                        // ';' is dropped. An empty nastr or a pair without '=' makes the [1] index
                        // throw. A value that contains '=' is cut at its first '='.
                        var nsArray = nastr.TrimEnd(';').Split(';');
                        rc = ObjectSerializer.Deserialize(KSZipHandler.Decompress(rcCompr), rc.GetType()) as Allabex.Reports.ReportControls;
                        foreach (var item in nsArray)
                        {
                            string rControlName = item.Split('=')[0];
                            string rControlValue = item.Split('=')[1].Trim('\'');
                            SaveValue2Control(rc, rControlName, rControlValue, sc, ref ds);
                        }
                    }

                    // When the controls use variants, the active variant is stored under the
                    // report's own Link for the connection's current database user.
                    if (rc.UseVariant)
                    {
                        string user = SqlCommon.GetScalar(sc, "select user_id(suser_sname())");
                        saveVariant(rc.getActiveVariant, user, rc.Link.ToString(), sc);
                    }

                    // GetRekv adds a "rekv" table, and only on success. If it failed,
                    // ds.Tables["rekv"] is null, the Rows access below throws, and the outer catch
                    // returns a failed result.
                    GetRekv(sc, ref ds);
                    Object[] nastinfavalue = new object[2];
                    // The first rekv row's name, inn, code_orfk and code become four settings
                    // keyed User_Name, User_INN, User_COFK and User_CBP. The same array can be
                    // reused because Rows.Add copies the values into a new row. The rekv table is
                    // removed only in this branch; when it has no rows, it stays and is shipped
                    // with the result.
                    if (ds.Tables["rekv"].Rows.Count > 0)
                    {
                        nastinfavalue[0] = "User_Name";
                        nastinfavalue[1] = ds.Tables["rekv"].Rows[0]["name"];
                        ds.Tables["c_nastr"].Rows.Add(nastinfavalue);
                        nastinfavalue[0] = "User_INN";
                        nastinfavalue[1] = ds.Tables["rekv"].Rows[0]["inn"];
                        ds.Tables["c_nastr"].Rows.Add(nastinfavalue);
                        nastinfavalue[0] = "User_COFK";
                        nastinfavalue[1] = ds.Tables["rekv"].Rows[0]["code_orfk"];
                        ds.Tables["c_nastr"].Rows.Add(nastinfavalue);
                        nastinfavalue[0] = "User_CBP";
                        nastinfavalue[1] = ds.Tables["rekv"].Rows[0]["code"];
                        ds.Tables["c_nastr"].Rows.Add(nastinfavalue);
                        ds.Tables.Remove("rekv");
                    }

                    // SaveTree decodes the tree string and replaces the stored nodes under
                    // currTree. A null or empty string leaves them untouched.
                    if (tree != null && tree != "")
                    {
                        SaveTree(tree, sc, currTree);
                       
                    }

                    // Only null skips this step. An empty string reaches SaveGroup, where
                    // Convert.ToByte("") throws.
                    if (currGroup != null)
                    {

                        SaveGroup(sc, currGroup);
                    }
                    // Some document codes are swapped for another code before the data and
                    // template lookups, so both use the mapped code. GetNastr already ran with the
                    // original code, so Budget_Level and Footer come from the code the caller
                    // sent.
                    switch (repCode)
                    {
                        case "DOCUMENTS_7700022":
                            repCode = "DOCUMENTS_0520713";
                            break;
                        case "DOCUMENTS_T7700022":
                            repCode = "DOCUMENTS_T0520713";
                            break;
                        case "DOCUMENTS_7700261":
                            repCode = "DOCUMENTS_7700262";
                            break;
                        case "DOCUMENTS_T7700261":
                            repCode = "DOCUMENTS_T7700262";
                            break;
                        case "DOCUMENTS_BR_DEF":
                            repCode = "DOCUMENTS_BR_DEF_I";
                            break;
                        case "DOCUMENTS_TBR_DEF":
                            repCode = "DOCUMENTS_TBR_DEF_I";
                            break;
                        case "DOCUMENTS_7700248":
                            repCode = "DOCUMENTS_0520714";
                            break;
                        case "DOCUMENTS_T7700248":
                            repCode = "DOCUMENTS_T0520714";
                            break;
                    }

                    ServerQueryResult data;

                    // Only the first group counts. Its SelectedLink becomes groupLink, which
                    // CreateQueryString passes as @nGroup. With no groups, null keeps that
                    // argument out of the command.
                    if (rc.Groups().Length > 0)
                    {
                        var g = rc.Groups().GetValue(0) as Allabex.Reports.ReportsGroup;
                        data = GetData(sc, repCode, links, nastr, otbors, userName, currTree, gateLink, variant, currGroup, g.SelectedLink.ToString());
                    }
                    else {
                        data = GetData(sc, repCode, links, nastr, otbors, userName, currTree, gateLink, variant, currGroup, null);
                    }

                    // A null payload means GetData reported a failure. Its result, with the flag
                    // and message set by GetData, goes back to the caller unchanged.
                    if (data.D == null)
                    {
                        Logger.Debug("Окончание получения данных отчета, данные не получены.  " + Utils.GetConnParams(sc.ConnectionString));
                        return data;
                    }

                    // The template name can be null or empty when none is configured or the
                    // formula yields too short a name. It is still added, so the client always
                    // finds a templName row.
                    string templName = GetTemplName(sc, repCode, links, repName, ds);
                    Object[] objectStr = new object[2];
                    objectStr[0] = "templName";
                    objectStr[1] = templName;
                    ds.Tables[0].Rows.Add(objectStr);

                    // Each table is copied because a DataTable can belong to only one DataSet, and
                    // adding t itself would throw. A result table with the same name as a settings
                    // table would also make Add throw.
                    foreach (System.Data.DataTable t in ds.Tables)
                    {
                        (data.D as System.Data.DataSet).Tables.Add(t.Copy());
                    }

                    // The reply carries the compressed bytes instead of the DataSet, and the flag
                    // is true.
                    byte[] cmp = Misc.SerializeAndCompress(data.D as System.Data.DataSet);

                    Logger.Debug("Окончание получения данных отчета, результат получен.  " + Utils.GetConnParams(sc.ConnectionString));
                    return new ServerQueryResult(cmp, true);

                }
                catch (System.Exception e1)
                {
                    // Every exception raised anywhere in the try ends here. The message becomes
                    // the failed result's last argument, and the payload is null.
                    Logger.Error("Ошибка сжатия данных.  " + Utils.GetConnParams(sc.ConnectionString), e1);
                   return(new ServerQueryResult(null,false,"",e1.Message));
                }
			}
		}


        /// <summary>
        /// Resolves the print template name in order: the user-level NASTR_XL_USER_SHABLON
        /// property, then NASTR_XL_SHABLON. A value found there has its square brackets stripped.
        /// Otherwise, in report mode (links empty), it reads a formula stored under the
        /// SQUERY_REPORT or QUERY_REPORT property of the thread-static link, fills it from the
        /// settings table and evaluates it. It returns null when the formula is missing or yields
        /// fewer than 3 characters, and "" when a document has no template.
        /// </summary>
        private static string GetTemplName(SqlConnection sc, string repCode, string links,string repName, DataSet ds1)
        {
            Logger.Debug("Начало получения шаблона отчета.  " + Utils.GetConnParams(sc.ConnectionString));

            string template = SqlCommon.GetUserObjectPropertyValue(sc, repCode, "NASTR_XL_USER_SHABLON");

            if (template == "") template = SqlCommon.GetUserObjectPropertyValue(sc, repCode, "NASTR_XL_SHABLON");

            string nameTemplate = "";

            if(template=="")
            {
                Logger.Debug("Настройка NASTR_XL_SHABLON пуста.  " + Utils.GetConnParams(sc.ConnectionString));

                if (string.IsNullOrEmpty(links))
                {
                    Logger.Debug("Получаем имя шаблона из настроек отчета.  " + Utils.GetConnParams(sc.ConnectionString));

                    // obj_id turns each code into the numeric link used in the property filter.
                    string objId=GetObjId(sc, "SQUERY_REPORT");
                    string reportId = GetObjId(sc, "QUERY_REPORT");

                    // The placeholders are not in argument order: {0} is the SQUERY_REPORT id, {1}
                    // the thread-static link and {2} the QUERY_REPORT id. The link comes from the
                    // field, so GetData must already have run on this thread.
                    string cmdText = string.Format("select value from object_var_values where (property={0}or property={2})and link_up={1}", objId, link,reportId);
                    template = SqlCommon.GetScalar(sc, cmdText);

                    if (template.Trim() == "")
                    {
                        Logger.Error(string.Format("Не указано имя шаблона печати объекта:{0}({1}).Печать невозможна.  {2}", repCode, repName,Utils.GetConnParams(sc.ConnectionString)));
                        return null;
                    }
                    
                    // replParam fills the formula's parameters from ds1.Tables[0], the c_nastr
                    // settings, before the '@' signs are removed.
                    string s1 = KSService.Lib.Comm.replParam(template, ds1.Tables[0]).Replace("@", "");
                    
                    // ';' separators become ',', and the .T. and .F. literals become the boolean
                    // words CalculateString understands, before the formula is evaluated with no
                    // context object.
                    nameTemplate = Allabex.Repmaker.Compiler.CalcFormula.CalculateString(null, s1.Replace(';', ',').Replace(".T.", "ИСТИНА").Replace(".F.", "ЛОЖЬ"));
                    
                    // A result shorter than 3 characters counts as no usable name. For example,
                    // "ab" is rejected with an error log and a null return.
                    if (nameTemplate.Length < 3)
                    {
                        Logger.Error(string.Format("Некорректное имя шаблона печати объекта:{0}({1}). Получено следующее имя:{2}   {3}", repCode, repName, nameTemplate, Utils.GetConnParams(sc.ConnectionString)));
                        return null;
                    }
                }
                else
                {
                    Logger.Error(string.Format("Не указан шаблон печати документа:{0}({1})   {2}", repCode, repName, Utils.GetConnParams(sc.ConnectionString)));
                }
            }
            else
            {
                // TrimEnd and TrimStart drop every trailing ']' and every leading '[', so
                // "[[rep.xls]" becomes "rep.xls".
                nameTemplate = template.TrimEnd(']').TrimStart('[');
            }

            Logger.Debug("Окончание получения шаблона отчета.  " + Utils.GetConnParams(sc.ConnectionString));

            return nameTemplate;
        }


        /// <summary>
        /// currGroup arrives as decimal byte values joined by commas, such as "12,250,7". Each
        /// value must be in 0–255, or Convert.ToByte throws OverflowException. The bytes are
        /// decompressed and deserialized into a DataTable. If that table has a link_up column, its
        /// rows update object_var_tree and the static group table is reloaded from the database.
        /// Otherwise the deserialized table itself becomes group.
        /// </summary>
        private static void SaveGroup(SqlConnection sc ,string currGroup)
        {
            Logger.Debug("Сохранение таблицы с группировкой на сервер.  " + Utils.GetConnParams(sc.ConnectionString));

            string[] stStr = currGroup.Split(',');
            byte[] by = new byte[stStr.Length];

            for (int i = 0; i < stStr.Length; i++)
            {
                by[i] = Convert.ToByte(stStr[i]);
            }

            by = KSZipHandler.Decompress(by);

            System.Data.DataTable dt = ObjectSerializer.Deserialize(by, typeof(DataTable)) as System.Data.DataTable;

            // The "as" cast yields null when the blob holds something other than a DataTable. In
            // that case only an error is logged and group keeps its previous value.
            if (dt == null)
            {
                Logger.Error("Ошибка при десериализации таблицы с группировкой.  " + Utils.GetConnParams(sc.ConnectionString));
                return;
            }

            if (dt.Columns["link_up"] != null)
            {
                // Each row updates checked and orders on the tree row with the same name and
                // link_up. Rows with no match change nothing.
                foreach (DataRow dr in dt.Rows)
                {
                    string cmdText = "update object_var_tree set checked=@checked,orders=@orders where name=@name and link_up=@link_up";
                    SqlCommon.ExecNonQuery(sc, cmdText, new SqlParameter("@checked", dr["checked"]), new SqlParameter("@orders", dr["orders"]), new SqlParameter("@name", dr["name"].ToString()), new SqlParameter("@link_up", dr["link_up"]));

                }
                string query;
                // The reload returns each tree row's FIELD code (the largest SQUERY_FIELD_CODE
                // value of its object_var record), its orders, its name cut to 254 characters and
                // its checked flag, sorted by orders.
                query = "select (select convert(varchar(20),max(value)) from object_var_values where link_up=ov.link and property=dbo.PROP_ID('SQUERY_FIELD_CODE')) as FIELD, " +
                "\tovt.orders, convert(varchar(254),ovt.name) as name, ovt.checked " +
                "from object_var_tree ovt, object_var ov " +
                "where ovt.record=ov.link and ovt.link_up=@link_up " +
                "order by ovt.orders";
                int timeOut = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
                // The first row's link_up selects the set to reload, so a table with a link_up
                // column but no rows throws here. Copy detaches the table from the DataSet that
                // ExecuteDataset returned.
                group = SqlHelper.ExecuteDataset(sc, CommandType.Text, query, timeOut, new SqlParameter("@link_up", dt.Rows[0]["link_up"])).Tables[0].Copy();
            }
            else
            {
                group = dt;
            }

            Logger.Debug("Завершение сохранения таблицы с группировкой на сервер.  " + Utils.GetConnParams(sc.ConnectionString));
        }

        /// <summary>
        /// Rewrites the stored hierarchy under currTree. The tree string is decoded the same way as
        /// in SaveGroup. Each root row (link_self null) is inserted, its new server link is read
        /// back, and then its direct children are inserted pointing at that link. Only roots and
        /// their immediate children are written; rows further down are not.
        /// </summary>
        private static void SaveTree(string tree, SqlConnection sc, string currTree)
		{
            Logger.Debug("Сохранение таблицы с иерархическим деревом на сервер.  " + Utils.GetConnParams(sc.ConnectionString));

			string[] stStr=tree.Split(',');      
			byte[] by=new byte[stStr.Length];

			for (int i=0;i<stStr.Length;i++)
            {
				by[i]=Convert.ToByte(stStr[i]);
			}
            by = KSZipHandler.Decompress(by);

            System.Data.DataTable dt = ObjectSerializer.Deserialize(by, typeof(DataTable)) as System.Data.DataTable;
			
            // The delete runs before the null and empty checks. A bad or empty tree therefore
            // still clears every stored node under currTree.
            string cmdText = "delete from object_var_tree where link_up=@link_up";
            SqlCommon.ExecNonQuery(sc, cmdText, new SqlParameter("@link_up", currTree));

            if (dt == null)
            {
                Logger.Error("Ошибка при десериализации таблицы с иерархическим деревом.  " + Utils.GetConnParams(sc.ConnectionString));
                return;
            }

            if (dt.Rows.Count < 1)
            {
                Logger.Debug("Tаблица с иерархическим деревом пуста.  " + Utils.GetConnParams(sc.ConnectionString));
                return;
            }

            // DataTable.Select with "is null" picks the roots in the client's table.
            DataRow[] drs = dt.Select("link_self is null");

            foreach (DataRow dr in drs)
            {
                // Each value becomes the literal text "null" when it is DBNull. The lookup below
                // uses that marker to choose between "=@param" and " is null". Name quotes are
                // doubled because the name is written into the SQL text.
                string Checked = dr["checked"] != DBNull.Value ? dr["checked"].ToString() : "null";
                string name = dr["name"] != DBNull.Value ? dr["name"].ToString().Replace("'", "''") : "null";
                string record = dr["record"] != DBNull.Value ? dr["record"].ToString() : "null";
                string link_self = dr["link_self"] != DBNull.Value ? dr["link_self"].ToString() : "null";
                string link_up = currTree ?? "null";
                string orders = dr["orders"] != DBNull.Value ? dr["orders"].ToString() : "null";
                Logger.Debug("Сохраняем узел дерева на сервер.  " + Utils.GetConnParams(sc.ConnectionString));
                // Only {1} (name) and {3} (link_self) go into the text. checked, record, link_up
                // and orders travel as parameters. For a root, link_self is the text null, so the
                // column is stored as NULL.
                cmdText = string.Format("insert into object_var_tree(checked,name,record,link_self,link_up,orders)values(@checked,'{1}',@record,{3},@link_up,@orders)", Checked, name, record, link_self, link_up, orders);
                SqlCommon.ExecNonQuery(sc, cmdText, new SqlParameter("@link_up", (object)currTree ?? DBNull.Value), new SqlParameter("@checked", dr["checked"]), new SqlParameter("@record", dr["record"]), new SqlParameter("@orders", dr["orders"]));
                Logger.Debug("Получаем линк сохраненного узла.  " + Utils.GetConnParams(sc.ConnectionString));
                // Reads back the new row's link by matching every column. With checked 1, name
                // "A", record DBNull, link_up 15, no parent and orders 2, the clause is
                // "checked=@checked and name='A' and record is null and link_up=@link_up and
                // link_self is null and orders=@orders". If identical rows already exist, more
                // than one can match.
                cmdText = string.Format("select link from object_var_tree where checked{0} and name{1} and record{2} and link_up{3} and link_self{4} and orders{5}",
                    Checked != "null" ? "=@checked" : " is null", name != "null" ? "='" + name + "'" : " is null", record != "null" ? "=@record" : " is null", link_up != "null" ? "=@link_up" : " is null", link_self != "null" ? "=" + link_self : " is null", orders != "null" ? "=@orders" : " is null");

                string link_up1 = SqlCommon.GetScalar(sc, cmdText, new SqlParameter("@link_up", currTree), new SqlParameter("@checked", dr["checked"]), new SqlParameter("@record", dr["record"]), new SqlParameter("@orders", dr["orders"]));

                // Children are found by comparing their link_self with the root's client-side link
                // column. The server link read above, not the client value, becomes their stored
                // parent.
                DataRow[] rows = dt.Select("link_self=" + dr["link"]);
                foreach (DataRow row in rows)
                {
                    string Checked1 = row["checked"] != DBNull.Value ? row["checked"].ToString() : "null";
                    string name1 = row["name"] != DBNull.Value ? row["name"].ToString().Replace("'", "''") : "null";
                    string record1 = row["record"] != DBNull.Value ? row["record"].ToString() : "null";
                    // If the read-back found nothing, the child's parent is written as NULL, which
                    // makes it a root in the stored tree.
                    string link_self1 = link_up1 != null ? link_up1 : "null";
                    string link_up2 = currTree != null ? currTree : "null";
                    string orders1 = row["orders"] != DBNull.Value ? row["orders"].ToString() : "null";
                    Logger.Debug("Сохраняем подузлы сохраненного узла.  " + Utils.GetConnParams(sc.ConnectionString));
                    cmdText = string.Format("insert into object_var_tree(checked,name,record,link_self,link_up,orders)values(@checked,'{1}',@record,{3},@link_up,@orders)", Checked1, name1, record1, link_self1, link_up2, orders1);
                    SqlCommon.ExecNonQuery(sc, cmdText, new SqlParameter("@link_up", (object)currTree ?? DBNull.Value), new SqlParameter("@checked", row["checked"]), new SqlParameter("@record", row["record"]), new SqlParameter("@orders", row["orders"]));
                }
            }

            Logger.Debug("Завершение сохранения таблицы с иерархическим деревом на сервер.  " + Utils.GetConnParams(sc.ConnectionString));
		}

        /// <summary>
        /// Builds the DataSet "nastr" with one table, c_nastr, holding key/value rows: Nastr is a
        /// string and Value is an object. It fills a fixed set of user-level properties
        /// (CHAR_VALUE, or DATE_VALUE for Rash_Date), two formats of the current date, and two
        /// report-level properties read under nameRep. It then adds every pair from currTree and
        /// every row returned by m_get_print_nastr. Keys are not checked for uniqueness, so a later
        /// source can add a second row with the same key.
        /// </summary>
        private static DataSet GetNastr(SqlConnection sc, string nameRep, string nastr,string currTree)
		{
            Logger.Debug("Создание таблицы с настройками отчета.  " + Utils.GetConnParams(sc.ConnectionString));

			DataSet ds=new DataSet("nastr");
            ds.Tables.Add("c_nastr");

            DataColumn dc=new DataColumn();
			// Type.GetType with a full name resolves to typeof(string); the Value column below
			// resolves to typeof(object).
			dc.DataType=System.Type.GetType("System.String");
			dc.ColumnName="Nastr";
			ds.Tables["c_nastr"].Columns.Add(dc);

			DataColumn dc2=new DataColumn();
			dc2.DataType=System.Type.GetType("System.Object");
			dc2.ColumnName="Value";
			ds.Tables["c_nastr"].Columns.Add(dc2);
			// One array is reused for all rows because Rows.Add copies its values into a new
			// DataRow.
			Object[] nastinfavalue = new object[2];

            nastinfavalue[0] = "User_FIO";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_USER_MAKER", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Zam_Boss_FIO";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_ZAM_BOSS_NAME", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Zam_Chef_FIO";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_ZAM_CHEF_DEP_NAME", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Zam_Buh_FIO";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_ZAM_BUH_NAME", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "User_Dol";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_USER_DOL", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "User_Phone";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_USER_PHONE", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Rash_Date";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_RASH_DATE", "DATE_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Chef_FIO";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_CHEF_DEP_NAME", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Boss_FIO";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_BOSS_NAME", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Buh_FIO";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_BUH_NAME", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Chef_Dol";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_CHEF_DEP_DOL", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Buh_Dol";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_BUH_DOL", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Boss_Dol";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_BOSS_DOL", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Struct_Podraz";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, "NASTR_REPORT_STRUCT_PODRAZ", "CHAR_VALUE");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Today2";
			// Today2 passes true for both flags and Today passes false for both. These are the
			// same two flags that AddDataToAdditionalFields sets from NASTR_LONG_YEAR and
			// NASTR_MONTH_WORD.
			nastinfavalue[1]=KSService.Lib.Comm.dateprop1(DateTime.Now,true,true);
			ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

			nastinfavalue[0] = "Today";
			nastinfavalue[1]=KSService.Lib.Comm.dateprop1(DateTime.Now,false,false);
			ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Budget_Level";
            // These two lookups use the report code the caller passed, not the code GetReportData
            // substitutes later.
            nastinfavalue[1] =SqlCommon.GetUserObjectPropertyValue(sc, nameRep,"NASTR_PRINT_LEVEL_BUDGET");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);

            nastinfavalue[0] = "Footer";
            nastinfavalue[1] = SqlCommon.GetUserObjectPropertyValue(sc, nameRep, "NASTR_XL_FOOTER");
            ds.Tables["c_nastr"].Rows.Add(nastinfavalue);


            // currTree "K1=5;K2=7;" adds the rows K1/"5" and K2/"7". Values stay strings, and a
            // pair without '=' throws IndexOutOfRangeException.
            if(!string.IsNullOrEmpty(currTree))
			{
                string[] stStr = currTree.TrimEnd(';').Split(';');
                foreach (string str in stStr)
                {
                    string[] str2 = str.Split('=');
                    nastinfavalue[0] = str2[0];
                    nastinfavalue[1] = str2[1];
                    ds.Tables["c_nastr"].Rows.Add(nastinfavalue);
                    
                }
            }

            // A failed call is only logged. Processing continues and unpacks D anyway.
            ServerQueryResult sqr = SqlCommon.ExecutePackedDataSet(sc, "exec m_get_print_nastr");
            if (!sqr.S)
            {
                Logger.Error("Ошибка на сервисе при выполнении m_get_print_nastr." + sqr.L);
            }

            DataSet printNastr = Misc.UnPackData<System.Data.DataSet>(sqr.D as byte[]);
            // Only the first two columns of each returned row are used, as key and value.
            foreach (DataRow dr in printNastr.Tables[0].Rows)
            {
                nastinfavalue[0] = dr[0];
                nastinfavalue[1] = dr[1];
                ds.Tables["c_nastr"].Rows.Add(nastinfavalue);
            }
            Logger.Debug("Завершение создания таблицы с настройками отчета.  " + Utils.GetConnParams(sc.ConnectionString));
			return ds;
        }
		/// <summary>
		/// Two modes, chosen by print. A non-empty print is a comma list of document links, and the
		/// doc code picks the loader. An empty print means report mode: parameters are normalized,
		/// selections are saved, the thread-static link is set, and an exec string with
		/// SqlParameters is built and run through GetDS. In both modes the result wraps the DataSet
		/// with success true. Only a report-mode exception or a null DataSet returns false.
		/// </summary>
		private static ServerQueryResult GetData(SqlConnection sc, string docCode,
			string print,string nastr,string otbors,string user,string curTree, string gateLink,string variant, string currGroup, string groupLink)
		{
            DataSet ds;



            if (!string.IsNullOrEmpty(print))
            {
                Logger.Debug("Получение данных документа.  " + Utils.GetConnParams(sc.ConnectionString));
                switch (docCode)
                {
                    case "DOCUMENTS_7700248":
                        ds = BrGetData(print, docCode, sc);
                        break;
                    case "DOCUMENTS_T7700248":
                        ds = TBrGetData(print, docCode, sc);
                        break;
                    default:
                        ds = StandartGetData(print, docCode, sc);
                        break;
                }
            }
            else
            {
                Logger.Debug("Получение данных отчета.  " + Utils.GetConnParams(sc.ConnectionString));

                // Removes one trailing ';' from otbors and nastr so the later splits do not yield
                // an empty last entry.
                NormalizeParams(ref otbors, ref nastr);

                string ot="";
                string userOtbors = "";
                // SaveOtbors turns gateLink, passed by ref, from a gate link into that gate's
                // object_var link. It also fills ot with the chosen user selection link and
                // userOtbors with the per-position user selection links.
                SaveOtbors(sc, ref ot, otbors, ref gateLink, user, docCode, ref userOtbors, variant);
                link = gateLink;

                // For squery codes, ot is rebuilt by position. Each ';' entry of otbors takes the
                // userOtbors link at the same index when its value is non-empty, and 0 otherwise.
                // With otbors "A=1,2;B=" and userOtbors "301,302", ot becomes "301,0". A non-empty
                // value at an index past userOtbors' length throws.
                if (docCode.ToLower().StartsWith("squery"))
                {
                    ot = "";
                    string[] otb = otbors.Split(';');
                    string[] usotb = userOtbors.Split(',');
                    for (int i = 0; i < otb.Length; i++)
                    {
                        string s = otb[i];
                        string[] s1 =s.Split('=');
                        if (s1.Length > 1 && s1[1] != "")
                        {
                            ot += usotb[i] + ",";
                        }
                        else
                        {
                            ot += 0 + ",";
                        }
                    }
                    ot = ot.TrimEnd(',');                
                }
                List<SqlParameter> parameters = new List<SqlParameter>();
                string cmd = CreateQueryString(docCode, nastr, ot, curTree,link, groupLink, parameters);           

                try
                {
                    // GetDS catches its own errors and returns null. This catch handles exceptions
                    // raised around it, and the null check below handles query failures.
                    ds = GetDS(sc, cmd, parameters.ToArray());
                }
                catch (System.Exception e)
                {
                    Logger.Error(e);
                    return new ServerQueryResult(null, false, "", e.Message);
                }
                if (ds == null)
                {
                    Logger.Debug("Данные отчета не получены.  " + Utils.GetConnParams(sc.ConnectionString));
                    return new ServerQueryResult(null, false, "", "Данные не получены");
                }

                // DataAdapter.Fill names its result tables Table, Table1 and so on. The renaming
                // turns them into the data, data1 names used by the template and by the code that
                // looks tables up by name.
                foreach (System.Data.DataTable t in ds.Tables)
                {
                    t.TableName = KSService.Lib.Comm.replaceCsIS(t.TableName, "table", "data");
                }
            }

            Logger.Debug("Завершение получения данных отчета или документа.  " + Utils.GetConnParams(sc.ConnectionString));
            return new ServerQueryResult(ds, true);
        }

        /// <summary>
        /// Resolves the gate link to its object_var link. ot1 becomes the explicit variant, or,
        /// when variant is the literal string "null", the user's most recent selection set under
        /// that report. ChangeUserOtbors then syncs each position's chosen links and returns the
        /// ordered user selection links. Errors after the gate lookup are logged and swallowed, so
        /// ot1 and userOtbors may keep their earlier values.
        /// </summary>
        private static void SaveOtbors(SqlConnection sc, ref string ot1, string otbors, ref string link, string user,string code,ref string userOtbors, string variant)
        {
            Logger.Debug("Сохранение отборов.  " + Utils.GetConnParams(sc.ConnectionString));

            link = SqlCommon.GetScalar(sc, "select object_var from gate where link=@link", new SqlParameter("@link", link));
            try
            {
                if (variant == "null")
                {
                    ot1 = GetLastUserOtborLink(sc, link, user);
                }
                else { ot1 = variant; }

                userOtbors = ChangeUserOtbors(ot1, otbors, sc, user);
            }
            catch (System.Exception e)
            {
                Logger.Error("Ошибка при сохранении отборов.  " + Utils.GetConnParams(sc.ConnectionString), e);
            }
            // One trailing comma is removed, so "301," becomes "301".
            if (ot1!=null && ot1.EndsWith(",") && ot1.Length > 0)
            {
                ot1 = ot1.Substring(0, (ot1.Length - 1));
            }

            Logger.Debug("Завершение сохранения отборов.  " + Utils.GetConnParams(sc.ConnectionString));
        }

        /// <summary>
        /// Each string loses at most one trailing ';' and only when it is longer than one
        /// character, so "A=1;B=2;" becomes "A=1;B=2" while a lone ";" stays as it is. Null passes
        /// through.
        /// </summary>
        private static void NormalizeParams(ref string otbors, ref string nastr)
        {
             Logger.Debug("Нормализация отборов");
            if (otbors != null && otbors.EndsWith(";") && otbors.Length > 1)
            {
                otbors = otbors.Substring(0, (otbors.Length - 1));
            }

            Logger.Debug("Нормализация настроек");
            if (nastr != null && nastr.EndsWith(";") && nastr.Length > 1)
            {
                nastr = nastr.Substring(0, (nastr.Length - 1));
            }

            Logger.Debug("Завешение нормализации отборов и настроек");
        }

        /// <summary>
        /// Loads the data for one document from the first link in print, using SELECT_DOC_7700022
        /// in mode 2. long.Parse throws when that link is not numeric. Tables are renamed data,
        /// data1, data2 and so on, and the first one gains five extra columns. Every row gets izm
        /// 0, a fixed obj_n label and summa3 copied from summa, so the result set must contain a
        /// summa column.
        /// </summary>
        private static DataSet TBrGetData(string print, string doc_code, SqlConnection sc)
        {
            Logger.Debug(string.Format("Получение данных черновика бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));

            string[] listData = print.Split(',');
            DataSet ds = null;
            string cmd = string.Format("SELECT_DOC_7700022 2,{0}, '', '', '','','','{1}'", long.Parse(listData[0]), doc_code);
            ds = GetDS(sc, cmd);

            // Index 0 becomes "data" and every later table becomes "data" followed by its index.
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                if (i > 0)
                {
                    ds.Tables[i].TableName = "data" + i;
                }
                else
                {
                    ds.Tables[i].TableName = "data";
                }
            }
            ds.Tables[0].Columns.Add("izm", System.Type.GetType("System.Int32"));
            ds.Tables[0].Columns.Add("obj_n");
            ds.Tables[0].Columns.Add("cvariant");
            ds.Tables[0].Columns.Add("st_n");
            ds.Tables[0].Columns.Add("summa3", System.Type.GetType("System.Decimal"));
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dr["izm"] = 0;
                dr["obj_n"] = "Бюдж-ая роспись(расх)";
                dr["summa3"] = dr["summa"];
            }

            // AddOtherDate changes only its listed document codes; for any other code it returns
            // ds unchanged.
            ds = AddOtherDate(sc, doc_code, ds);

            Logger.Debug(string.Format("Завершение получения данных черновика бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));
            return ds;
        }

        /// <summary>
        /// Same load as TBrGetData, but the extra columns are ss and four quarterly sums. ss is
        /// copied from summa, and s_1 to s_4 from kv_1 to kv_4, so the procedure must return all
        /// five of those columns.
        /// </summary>
        private static DataSet BrGetData(string print, string doc_code,SqlConnection sc)
        {
            Logger.Debug(string.Format("Получение данных бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));
            string[] listData = print.Split(',');
            DataSet ds = null;
            string cmd = string.Format("SELECT_DOC_7700022 2,{0}, '', '', '','','','{1}'", long.Parse(listData[0]), doc_code);
            ds = GetDS(sc, cmd);

            for (int i = 0; i < ds.Tables.Count; i++)
            {
                if(i>0)
                {
                    ds.Tables[i].TableName = "data" + i;
                }
                else
                {
                    ds.Tables[i].TableName = "data";
                }
            }
            ds.Tables[0].Columns.Add("izm", System.Type.GetType("System.Int32"));
            ds.Tables[0].Columns.Add("obj_n");
            ds.Tables[0].Columns.Add("cvariant");
            ds.Tables[0].Columns.Add("st_n");
            ds.Tables[0].Columns.Add("ss", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_1", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_2", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_3", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("s_4", System.Type.GetType("System.Decimal"));
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dr["izm"] = 0;
                dr["obj_n"] = "Бюдж-ая роспись(расх)";
                dr["ss"] = dr["summa"];
                dr["s_1"] = dr["kv_1"];
                dr["s_2"] = dr["kv_2"];
                dr["s_3"] = dr["kv_3"];
                dr["s_4"] = dr["kv_4"];
            }

            ds = AddOtherDate(sc, doc_code, ds);

            Logger.Debug(string.Format("Завершение получения данных бюджетной росписи:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));

            return ds;
        }

        /// <summary>
        /// Uses the PRINT_SELECT_RECORDS_SQL template. Each link goes into a temporary #temp_link
        /// table with its 1-based position, so print "10,20" inserts (10,1) and (20,2). The
        /// [m.TempTable] placeholder is replaced with the table name. The batch creates the table,
        /// fills it, runs the template and drops it, all as one command on the connection.
        /// </summary>
        private static DataSet OldGetData(string print, string doc_code, SqlConnection sc)
        {
            Logger.Debug(string.Format("Получение данных документа старым способом:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));
            string sqlCmd = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "PRINT_SELECT_RECORDS_SQL");
            string[] arrayPrint = print.Split(',');

            string sqlTableTemp = "#temp_link";
            string insertValues = "";
            int n1 = 0;
            foreach (string s in arrayPrint)
            {
                n1++;
                insertValues += string.Format("INSERT INTO {0} (link,REC_ORDER) VALUES({1},{2})\r\n", sqlTableTemp, long.Parse(s), n1);
            }

            sqlCmd = sqlCmd.Replace("[m.TempTable]", sqlTableTemp);

            // A template that does not start with create, declare, "select " or "exec " is treated
            // as a procedure name and gets "exec " in front. The comparison ignores case and
            // surrounding spaces.
            if (!sqlCmd.Trim().ToLower().StartsWith("create") && !sqlCmd.Trim().ToLower().StartsWith("declare") && !sqlCmd.Trim().ToLower().StartsWith("select ")
                && !sqlCmd.Trim().ToLower().StartsWith("exec "))
            {
                sqlCmd = "exec " + sqlCmd;
            }

            sqlCmd = string.Format("CREATE TABLE {0}(link int, REC_ORDER int)\r\n", sqlTableTemp) + insertValues + sqlCmd + string.Format("\r\n DROP TABLE {0}", sqlTableTemp);

            // The replacement runs over the whole batch, so every double quote in the template
            // becomes two single quotes, which writes an escaped quote inside a T-SQL string
            // literal.
            sqlCmd = sqlCmd.Replace("\"", "''");

            DataSet ds = GetDS(sc, sqlCmd);

            foreach (System.Data.DataTable t in ds.Tables)
            {
                t.TableName = KSService.Lib.Comm.replaceCsIS(t.TableName, "table", "data");
            }

            Logger.Debug(string.Format("Завершение получение данных документа старым способом:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));
            return ds;
        }

        private static DataSet NewGetData(string print, string doc_code, SqlConnection sc)
        {
            Logger.Debug(string.Format("Получение данных документа новым способом:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));
            string sqlCmd = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "SQL_PRINT");
            string[] arrayPrint = print.Split(',');
            string RID = System.Guid.NewGuid().ToString();

            string listLinks = "";
            int n1 = 0;
            foreach (string s in arrayPrint)
            {
                n1++;
                listLinks += string.Format("INSERT INTO sys_link (RID,link) VALUES('{0}',{1})\r\n", RID, long.Parse(s));
            }

            sqlCmd = string.Format("Declare @RID uniqueidentifier\r\n set @RID='{0}'\r\n", RID) + listLinks + sqlCmd;

            sqlCmd = sqlCmd.Replace("\"", "''");

            DataSet ds = GetDS(sc, sqlCmd);

            foreach (System.Data.DataTable t in ds.Tables)
            {
                t.TableName = KSService.Lib.Comm.replaceCsIS(t.TableName, "table", "data");
            }


            Logger.Debug(string.Format("Завершение получение данных документа новым способом:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));

            return ds;
        }

        /// <summary>
        /// A non-empty SQL_PRINT property selects the sys_link path; otherwise the temporary-table
        /// path built on PRINT_SELECT_RECORDS_SQL is used.
        /// </summary>
        private static DataSet StandartGetData(string print, string doc_code, SqlConnection sc)
        {
            Logger.Debug(string.Format("Получение данных документа:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));
            DataSet ds = null;
            string sqlCmd = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "SQL_PRINT");

            if (!string.IsNullOrEmpty(sqlCmd))
            {
                ds = NewGetData(print, doc_code, sc);
            }
            else
            {
                ds = OldGetData(print,doc_code,sc);
            }
                       
            Logger.Debug(string.Format("Завершение получение данных документа:{0}  {1}", doc_code, Utils.GetConnParams(sc.ConnectionString)));

            return ds;
        }

        private static string CreateQueryString(string code, string nastr, string ot1, string currTree, string link, string currGroup, List<SqlParameter> parameters)
        {
            Logger.Debug(string.Format("Создание строки запроса для получения данных отчета:{0}", code));

            string cmd;
            string list_params = "";
            string lpars;
                     
            if (nastr != null && nastr.Length > 0)
            {
                ArrayList al = new ArrayList();
                string[] paramList = nastr.Split(';');

                foreach (string s in paramList)
                {
                    al.Add(s);
                }
                al.Sort();

                foreach (object o in al)
                {
                    string[] paramValue = o.ToString().Split('=');
                    if (paramValue[0].ToLower().IndexOf("date") > -1)
                    {
                        list_params += "'" + ConvDate(paramValue[1]) + "',";
                    }
                    else
                    {
                        list_params += paramValue[1] + ",";
                    }
                }
                if (list_params != null && list_params.EndsWith(",") && list_params.Length > 0)
                {
                    list_params = list_params.Substring(0, (list_params.Length - 1));
                }

            }

            if (code.ToLower().StartsWith("squery_"))
            {
                Logger.Debug("Тип отчета - новый");
                list_params = list_params ?? "";
                ot1 = ot1 ?? "";
                currTree = currTree ?? "";
                lpars = list_params;
                // For example, list_params "7,5", ot1 "301,0" and currTree "K1=5;K2=7" give
                // "7,5,301,0,5,7" once the tree values are appended below.
                lpars += lpars!=""? "," + ot1:ot1;
                if (currTree != "")
                {
                    // Only the values of the tree pairs are kept, in input order, so "K1=5;K2=7;"
                    // becomes "5,7".
                    string[] arrStr = currTree.TrimEnd(';').Split(';');
                    currTree = "";
                    foreach (string lp in arrStr)
                    {
                        currTree += lp.Split('=')[1] + ',';
                    }
                    currTree = currTree.TrimEnd(',');
                }
                lpars += lpars != "" ? "," + currTree : currTree;
                if (lpars.EndsWith(",") && lpars.Length > 0)
                {
                    lpars = lpars.Substring(0, (lpars.Length - 1));
                }

                cmd=	"EXECUTE M_EXEC_SQUERY {0},@cParams,'','',@cOtbors,@cTree";
                
                cmd=string.Format(cmd,link);              
                parameters.Add(new SqlParameter("@cParams", lpars));
                parameters.Add(new SqlParameter("@cOtbors", ot1));
                parameters.Add(new SqlParameter("@cTree", currTree));
            }
            else
            {
                Logger.Debug("Тип отчета - старый");
                // When there are selections, they appear twice: once appended to @cParams and once
                // as @cOtbors. If list_params is empty, @cParams then starts with a comma. Without
                // selections, the literal 0 takes the place of @cOtbors.
                if (ot1 != null && ot1 != "")
                {
                    cmd = string.Format("exec m_exec_query {0},@cParams,'','',@cOtbors", link);            
                    parameters.Add(new SqlParameter("@cParams", list_params + "," + ot1));
                    parameters.Add(new SqlParameter("@cOtbors", ot1));
                }
                else
                {
                    cmd = string.Format("exec m_exec_query {0},@cParams,'','',0", link);
                    parameters.Add(new SqlParameter("@cParams", list_params));
                }
            }
            if (currGroup != null)
            {
                // The empty string fills the argument before the group argument, so @nGroup stays
                // in its position.
                cmd += ",'',@nGroup";
                parameters.Add(new SqlParameter("@nGroup", currGroup));
            }
            Logger.Debug(string.Format("Завершение создания строки запроса для получения данных отчета:{0}.Получена строка {1}", code, cmd));

            return cmd;
        }

        /// <summary>
        /// Reads the current user's selection links under ot1, comma-joined and ordered by the
        /// orders of the definitions they point to. Only when their count equals the number of ';'
        /// entries in otbors does it sync them by position. Each link's stored values are cleared,
        /// every comma value is added, and its QUERY_OTBOR_VALUE text and QUERY_OTBOR_CHECK flag
        /// are updated. Otherwise nothing is written. The joined list is returned either way.
        /// </summary>
        private static string ChangeUserOtbors(string ot1, string otbors, SqlConnection sc, string user)
		{
            Logger.Debug("Сохранение отборов.  " + Utils.GetConnParams(sc.ConnectionString));

			string userOtbors=SqlCommon.GetScalar(sc, string.Format(
                "declare @str varchar(8000) set @str=''" +
                " select @str = @str + convert(varchar(10), ov.link) +','" +
                " from object_var ov,(select * from object_var where link_self=" +
                "(select link_self from object_var where link=@link) and object=(select link from s_objects where code='SQUERY_OTBOR')) ov1 where " +
                "ov.link_self=@link and ov.users={0} and ov.object=(select link from s_objects where code='SQUERY_USER_OTBOR') and ov1.link=ov.link_state order by ov1.orders " +
                "select @str", ReportService.GetUserId(user,sc)), new SqlParameter("@link", ot1));
            // The T-SQL leaves a trailing comma after the last link, and this removes it.
            if (userOtbors.Length > 0 && userOtbors.EndsWith(","))
            {
                userOtbors = userOtbors.Substring(0, (userOtbors.Length - 1));
            }

			string[] p_otb;
			p_otb=userOtbors.Split(',');

			string[] otb=otbors.Split(';');
						
			if(p_otb.Length==otb.Length)
			{
				int i=0;
                foreach(string j in p_otb)
				{
					if (i!=p_otb.Length){
						string checkCommand=string.Empty;
						int checkValue=0;

						ReportService.ClearOVR(j,sc);

						// Entries pair with links by index. With "A=1,2;B=", the first link gets
						// two values, a count text of 2 and check "1"; the second gets no values,
						// the empty text and an empty check.
						string[] stuf_otbor=otb[i].Split('=');
						string value = stuf_otbor[1];
						if(value.Length>0)
						{
							string[] oo=value.Split(',');
							checkValue=oo.Length;
							foreach (string kk in oo)
                            {
                                ReportService.AddOVR(j, kk, sc);
                            }
                        }
                        else
                        {
                            p_otb[i] = "0";
                        }
						if(checkValue>0)
						{
							checkCommand="1";
						}
						
						string  value_val=string.Format("Отобрано элементов:{0}",checkValue);
						if(checkValue==0)
						{
							value_val="Не отобрано";
						}	
						SqlCommon.ExecNonQuery(sc, string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select link from s_objects where code='QUERY_OTBOR_VALUE')", j, value_val));
                        SqlCommon.ExecNonQuery(sc, string.Format("update object_var_values set value='{1}' where link_up={0} and property=(select link from s_objects where code='QUERY_OTBOR_CHECK')", j, checkCommand));				
                        i = i + 1;
					}
				}
			}
		
            Logger.Debug("Завершение сохранения отборов.  " + Utils.GetConnParams(sc.ConnectionString));

			return userOtbors;
		}

        /// <summary>
        /// Saves one selection set outside a report run, on its own connection. The object code of
        /// the owning report decides which property pair is used: QUERY_OTBOR_* unless the code
        /// starts with SQUERY_, then SQUERY_OTBOR_*. Stored values are cleared, each link in the
        /// comma list is added, and the count text and check flag are inserted or updated after a
        /// count query. A null otbor does nothing.
        /// </summary>
        private static void SaveUserOtbor(string links,string otbor, string connectionString,string user)
        {
            int timeOut = Utils.ExtSqlCmdTimeout(connectionString);
            using (SqlConnection sc=new SqlConnection(connectionString))
            if (otbor != null)
            {
                string query = "select code from s_objects where link=(select object from object_var where link=(select link_self from object_var where link=@link))";
                // When no owning object is found, ExecuteScalar returns null and ToString throws.
                string code = SqlHelper.ExecuteScalar(sc, CommandType.Text, query, timeOut, new SqlParameter("@link", otbor)).ToString();
                bool queryParam = (!code.StartsWith("SQUERY_"));
                string checkCommand = string.Empty;
                int checkValue = 0;
                string n = otbor;


                ReportService.ClearOVR(n, sc);

                // An empty links string leaves checkValue at 0, which gives the not-selected text
                // and an empty check flag.
                if (links != "")
                {
                    string[] oo = links.Split(',');
                    for (int k = 0; k < oo.Length; k++)
                    {
                        checkValue++;
                        ReportService.AddOVR(n, oo[k], sc);
                    }
                }
                string property = string.Empty;
                if (checkValue > 0 || property == "DICTIONARY_PERSONAL_ACCOUNT")
                {
                    checkCommand = "1";
                }

                string value_val = string.Format("Отобрано элементов:{0}", checkValue);
                if (checkValue == 0)
                {
                    value_val = "Не отобрано";
                }
                if (queryParam)
                {
                    int row = 0;
                    // Each property is checked for an existing row first. An existing row is
                    // updated; otherwise one is inserted with the given user.
                    row = Convert.ToInt32(SqlHelper.ExecuteScalar(sc, CommandType.Text, "select count(*) from object_var_values where link_up=@link and property=(select top 1 link from s_objects where code='QUERY_OTBOR_VALUE')", timeOut, new SqlParameter("@link", n)));

                    if (row != 0)
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("update object_var_values set value='{0}' where link_up=@link and property=(select link from s_objects where code='QUERY_OTBOR_VALUE')", value_val), timeOut, new SqlParameter("@link", n));
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select @link,(select top 1 link from s_objects where code='QUERY_OTBOR_VALUE'),'{0}',@user", value_val), timeOut, new SqlParameter("@link", n), new SqlParameter("@user", user));
                    }

                    row = Convert.ToInt32(SqlHelper.ExecuteScalar(sc, CommandType.Text, "select count(*) from object_var_values where link_up=@link and property=(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK')", timeOut, new SqlParameter("@link", n)));
                    if (row != 0)
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("update object_var_values set value='{0}' where link_up=@link and property=(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK')", checkCommand), timeOut, new SqlParameter("@link", n));
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select @link,(select top 1 link from s_objects where code='QUERY_OTBOR_CHECK'),'{0}',@user", checkCommand), timeOut, new SqlParameter("@link", n), new SqlParameter("@user", user));
                    }
                }
                else
                {
                    int row = 0;
                    row = Convert.ToInt32(SqlHelper.ExecuteScalar(sc, CommandType.Text, "select count(*) from object_var_values where link_up=@link and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE')", timeOut, new SqlParameter("@link", n)));

                    if (row != 0)
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("update object_var_values set value='{0}' where link_up=@link and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE')", value_val), timeOut, new SqlParameter("@link", n));
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select @link,(select top 1 link from s_objects where code='SQUERY_OTBOR_VALUE'),'{0}',@user", value_val), timeOut, new SqlParameter("@link", n), new SqlParameter("@user", user));
                    }

                    row = Convert.ToInt32(SqlHelper.ExecuteScalar(sc, CommandType.Text, "select count(*) from object_var_values where link_up=@link and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK')", timeOut, new SqlParameter("@link", n)));
                    if (row != 0)
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("update object_var_values set value='{0}' where link_up=@link and property=(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK')", checkCommand), timeOut, new SqlParameter("@link", n));
                    }
                    else
                    {
                        SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values(link_up,property,value,users) select @link,(select top 1 link from s_objects where code='SQUERY_OTBOR_CHECK'),'{0}',@user", checkCommand), timeOut, new SqlParameter("@link", n), new SqlParameter("@user", user));
                    }
                }


            }
        }




		/// <summary>
		/// Parses the text with Convert.ToDateTime in the current culture and returns the year
		/// followed by the month and day, each padded to two digits, with no separators. Month 3
		/// and day 5 give "03" and "05" after the year. Text that cannot be parsed is logged and
		/// returned unchanged.
		/// </summary>
		private static string ConvDate(string date)
		{
            Logger.Debug("Конвертация даты из формата DD.MM.YYYY в формат YYYY.MM.DD");

			try
			{
				DateTime dd=Convert.ToDateTime(date);
				string y=dd.Year.ToString();
				string m=dd.Month.ToString();
				if(m.Length==1)
				{
					m="0"+m;
				}
				string dday=dd.Day.ToString();
				if(dday.Length==1)
				{
					dday="0"+dday;
				}

                Logger.Debug("Успешное завершение конвертации даты из формата DD.MM.YYYY в формат YYYY.MM.DD");

                return y + m + dday;
			}
			catch(Exception e) 
			{
                Logger.Error(string.Format("Невозможно преобразовать строку {0} в фокс дату", date), e);
				return date;
			}
		}

        /// <summary>
        /// Returns the user's most recent selection set under report repNum: the object_var row
        /// with the highest orders whose object is QUERY_OTBORS or SQUERY_FILTER. If none exists,
        /// whatever GetScalar yields for an empty result comes back.
        /// </summary>
        private static string GetLastUserOtborLink(SqlConnection sc,string repNum,string user)
        {
            Logger.Debug("Получение линка на последний пользовательский отбор.  " + Utils.GetConnParams(sc.ConnectionString));

            string commandText = string.Format("select top 1 link from object_var where link_self={1} and (object = (select link from s_objects where code like 'QUERY_OTBORS') or object=(select link from s_objects where code like 'SQUERY_FILTER'))and users={0} order by orders desc", ReportService.GetUserId(user,sc), repNum);
            return SqlCommon.GetScalar(sc, commandText);
        }

		/// <summary>
		/// For the listed payment document codes, builds a new DataSet with one "data" table whose
		/// fixed columns come from AddResTablesField and fills it from the source rows. Every other
		/// code returns the input DataSet unchanged. If every source table is empty, the original
		/// DataSet is returned, with its empty tables renamed.
		/// </summary>
		private static DataSet AddOtherDate(SqlConnection sc, string doc_code, DataSet ds)
		{
            Logger.Debug("Получение дополнительных данных, отсутствующих в основной выборке.  " + Utils.GetConnParams(sc.ConnectionString));

			DataSet resView = new DataSet("ds");
			switch (doc_code)
			{
                case "DOCUMENTS_0401002":
				case "DOCUMENTS_T0401002":
                case "DOCUMENTS_0401003":
				case "DOCUMENTS_7700126":
				case "DOCUMENTS_T7700126":
                case "DOCUMENTS_T7700116":
                case "DOCUMENTS_7700116":
					AddResTablesField(resView, doc_code);

                    //определим пуст дата сет или нет
					bool is_empty=true;
					bool first=false;

					int ii=0;
					foreach(System.Data.DataTable t in ds.Tables)
					{
						ii++;
						if(t.Rows.Count<1)
						{
							// An empty table's "data" becomes "table", so "data1" becomes "table1"
							// and the template does not pick it up as a data band.
							t.TableName=t.TableName.Replace("data","table");
						}
						else
						{
							is_empty=false;
							// A non-empty table after the first is renamed "data" so that
							// AddDataToAdditionalFields can find it by that name.
							if(!first && ii>1) //т.к. первая таблица всегда шапка т.е. заголовок
							{
								t.TableName="data";
							}
						}
					}
					if(is_empty)
					{
						return ds;
					}

					AddDataToAdditionalFields(resView, doc_code, ds, sc);
					break;
				default:
					resView = ds;
					break;
			}
            Logger.Debug("Завершение получения дополнительных данных, отсутствующих в основной выборке.  " + Utils.GetConnParams(sc.ConnectionString));
            return resView;
		}

		/// <summary>
		/// Reads the document-level print settings once, then writes one row per source "data" row
		/// into res. The values go in by position, so the array's order must match the columns that
		/// AddResTablesField adds. All 38 slots are assigned on every row, in both branches, so
		/// nothing carries over from the previous row. The first exception (a missing column or a
		/// bad date) is logged and ends the loop, and rows added before it remain.
		/// </summary>
		private static void AddDataToAdditionalFields(DataSet res, string doc_code, DataSet ds, SqlConnection sc)
		{
            Logger.Debug("Заполнение дополнительных полей, отсутствующих в основной выборке.  " + Utils.GetConnParams(sc.ConnectionString));

            object[] arrayValues = new object[38];
            try
            {
                string NASTR_LINE_PL = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_LINE_PL");
                string NASTR_CODE_PL = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_CODE_PL");
                string NASTR_VALUE_PL = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_VALUE_PL");
                string NASTR_VIEW_PL = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_VIEW_PL");
                string NASTR_TIME_PL = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_TIME_PL");
                string NASTR_OPER_SORT = SqlCommon.GetScalar(sc, string.Format("SELECT TOP 1 SN.CODE FROM S_NOTE SN, dbo.get_val_rec('{0}', 'NASTR_OPER_SORT') RR WHERE RR.RECORD = SN.LINK", doc_code.Trim()));
                string NASTR_MONTH_WORD = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_MONTH_WORD");
                string NASTR_LONG_YEAR = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_LONG_YEAR");
                string NASTR_PAD_KOP = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_PAD_KOP");
                string NASTR_SUM_SIGN = SqlCommon.GetUserObjectPropertyValue(sc, doc_code, "NASTR_SUM_SIGN");

                foreach (System.Data.DataRow dr in ds.Tables["data"].Rows)
                {
                    arrayValues[0] = dr["link"];
                    arrayValues[1] = dr["number"];
                    // The date text is formatted by dateprop1 with its two flags taken from
                    // NASTR_LONG_YEAR and NASTR_MONTH_WORD; each is on only when the property is
                    // "1".
                    arrayValues[2] = KSService.Lib.Comm.dateprop1(Convert.ToDateTime(dr["date"]), NASTR_LONG_YEAR == "1", NASTR_MONTH_WORD == "1");
                    double dd = Convert.ToDouble(dr["summa"].ToString());
                    arrayValues[3] = KSService.Lib.Comm.summaprop1(dd, true, NASTR_PAD_KOP == "1", NASTR_SUM_SIGN == "1");
                    arrayValues[4] = KSService.Lib.Comm.summaprop1(dd, false, false, NASTR_SUM_SIGN == "1");
                    arrayValues[5] = dr["summa"];
                    arrayValues[6] = "1";
                    // The non-short-circuit | evaluates both tests. DBNull's ToString is "", so a
                    // missing LINE_PL also falls back to the NASTR_LINE_PL setting.
                    if (dr["LINE_PL"] == DBNull.Value | dr["LINE_PL"].ToString().Trim() == "")
                    {
                        arrayValues[7] = NASTR_LINE_PL;
                    }
                    else
                    {
                        arrayValues[7] = dr["LINE_PL"];
                    }
                    if (NASTR_CODE_PL == null)
                    {
                        NASTR_CODE_PL = "";
                    }
                    arrayValues[8] = NASTR_CODE_PL;
                    if (NASTR_VALUE_PL == null)
                    {
                        NASTR_VALUE_PL = "";
                    }
                    arrayValues[9] = NASTR_VALUE_PL;
                    // A VIEW_PL that is null, blank or "0" falls back to NASTR_VIEW_PL.
                    if (dr["VIEW_PL"] == DBNull.Value | dr["VIEW_PL"].ToString().Trim() == "" | dr["VIEW_PL"].ToString().Trim() == "0")
                    {
                        arrayValues[10] = NASTR_VIEW_PL;
                    }
                    else
                    {
                        arrayValues[10] = dr["VIEW_PL"];
                    }

                    arrayValues[11] = NASTR_TIME_PL;
                    // An empty or missing NASTR_OPER_SORT becomes "01". The assignment persists,
                    // so later rows reuse it without another check.
                    if ((NASTR_OPER_SORT == null) | (NASTR_OPER_SORT == ""))
                    {
                        NASTR_OPER_SORT = "01";
                    }
                    arrayValues[12] = NASTR_OPER_SORT;
                    // The two 7700126 codes read the second-party columns (caccount2l, corr2_*,
                    // bank2_*) and leave the slots they lack null. Other codes read both parties'
                    // bank fields and the payment detail columns.
                    if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
                    {
                        arrayValues[13] = dr["caccount2l"];
                        arrayValues[14] = dr["corr2_inn"];
                        arrayValues[15] = dr["corr2l_inn"]; 
                        arrayValues[16] = null;
                        arrayValues[17] = dr["corr2_name"];
                        arrayValues[19] = null;
                        arrayValues[20] = dr["corr2l_n"];
                        arrayValues[21] = dr["bank2_bic"];
                        arrayValues[22] = dr["bank2_ks"];
                        arrayValues[23] = dr["bank2_n"];
                        arrayValues[24] = dr["bank2_city"];
                        arrayValues[25] = null;
                        arrayValues[26] = null;
                        arrayValues[28] = null;
                        arrayValues[29] = null;
                        arrayValues[30] = null;
                        arrayValues[31] = null;
                        arrayValues[32] = null;
                        arrayValues[33] = null;
                        arrayValues[34] = null;
                        arrayValues[35] = null;
                        arrayValues[36] = null;
                        arrayValues[37] = null;
                    }
                    else
                    {
                        arrayValues[13] = dr["caccount1"];
                        arrayValues[14] = dr["ccorr1"];
                        arrayValues[15] = dr["cppu1"]; 
                        arrayValues[16] = dr["cppu2"]; 
                        arrayValues[17] = dr["corr_n1"];
                        arrayValues[19] = dr["ccorr2"];
                        arrayValues[20] = dr["corr_n2"]; 
                        arrayValues[21] = dr["bic1"];
                        arrayValues[22] = dr["ks1"]; 
                        arrayValues[23] = dr["bank_n1"];
                        arrayValues[24] = dr["bic2"]; 
                        arrayValues[25] = dr["ks2"]; 
                        arrayValues[26] = dr["bank_n2"];
                        arrayValues[28] = dr["date_ibank"];
                        arrayValues[29] = dr["date_acpt"];
                        arrayValues[30] = dr["paystatus"];
                        arrayValues[31] = dr["paycincome"];
                        arrayValues[32] = dr["paycate"];
                        arrayValues[33] = dr["payreason"];
                        arrayValues[34] = dr["payperiod"];
                        arrayValues[35] = dr["payincnumb"];
                        arrayValues[36] = dr["payincdate"];
                        arrayValues[37] = dr["payinctype"];
                    }
                    // Slots 18 and 27 are the same for both layouts: caccount2 and the source
                    // note1, which lands in the primech column.
                    arrayValues[18] = dr["caccount2"];
                    arrayValues[27] = dr["note1"];
                    
                    res.Tables["data"].Rows.Add(arrayValues);
                }
            }
            catch (Exception e)
            {
                Logger.Error("При заполнении дополнительных полей, отсутствующих в основной выборке, произошло исключение  " + Utils.GetConnParams(sc.ConnectionString), e);
            }
            Logger.Debug("Завершение заполнения дополнительных полей, отсутствующих в основной выборке  " + Utils.GetConnParams(sc.ConnectionString));
		}

		/// <summary>
		/// Creates res's "data" table with 38 columns. The 7700126 codes get caccount2l, corr2_inn,
		/// corr2l_inn, corr2_name, corr2l_n and bank2_* instead of the first-party columns, but
		/// still keep ks2 and bank_n2, so the positional count matches AddDataToAdditionalFields.
		/// </summary>
		private static void AddResTablesField(DataSet res, string doc_code)
		{
            Logger.Debug("Добавление дополнительных полей, отсутствующих в основной выборке.");
			res.Tables.Add("data");
			res.Tables["data"].Columns.Add("link", System.Type.GetType("System.Int32"));
			res.Tables["data"].Columns.Add("number");
			res.Tables["data"].Columns.Add("date");
			res.Tables["data"].Columns.Add("summa_prop");
			res.Tables["data"].Columns.Add("summa");
			res.Tables["data"].Columns.Add("orders", System.Type.GetType("System.Decimal"));
			res.Tables["data"].Columns.Add("rec_order", System.Type.GetType("System.Int32"));
			res.Tables["data"].Columns.Add ("line_pl");
			res.Tables["data"].Columns.Add ("code_pl");
			res.Tables["data"].Columns.Add("value_pl");
			res.Tables["data"].Columns.Add("view_pl");
			res.Tables["data"].Columns.Add("time_pl");
			res.Tables["data"].Columns.Add("view_op");
			if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
			{
			    res.Tables["data"].Columns.Add("caccount2l");
			    res.Tables["data"].Columns.Add("corr2_inn");
			    res.Tables["data"].Columns.Add("corr2l_inn");
			}
			else
			{
			    res.Tables["data"].Columns.Add("caccount1");
			    res.Tables["data"].Columns.Add("ccorr1");
                res.Tables["data"].Columns.Add("cppu1");
			}
			res.Tables["data"].Columns.Add("cppu2");
			if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
			{
			    res.Tables["data"].Columns.Add("corr2_name");
			}
			else
			{
			    res.Tables["data"].Columns.Add("corr_n1");
			}
			res.Tables["data"].Columns.Add("caccount2");
			res.Tables["data"].Columns.Add("ccorr2");
			if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
			{
			    res.Tables["data"].Columns.Add("corr2l_n");
			}
			else
			{
			    res.Tables["data"].Columns.Add("corr_n2");
			}
			if (doc_code == "DOCUMENTS_7700126" || doc_code == "DOCUMENTS_T7700126")
            {
			    res.Tables["data"].Columns.Add("bank2_bic");
			    res.Tables["data"].Columns.Add("bank2_ks");
			    res.Tables["data"].Columns.Add("bank2_n");
			    res.Tables["data"].Columns.Add("bank2_city");
			    res.Tables["data"].Columns.Add("ks2");
			    res.Tables["data"].Columns.Add("bank_n2");
			}
			else
			{
			    res.Tables["data"].Columns.Add("bic1");
			    res.Tables["data"].Columns.Add("ks1");
			    res.Tables["data"].Columns.Add("bank_n1");
			    res.Tables["data"].Columns.Add("bic2");
			    res.Tables["data"].Columns.Add("ks2");
			    res.Tables["data"].Columns.Add("bank_n2");
			}

			res.Tables["data"].Columns.Add("primech");
			res.Tables["data"].Columns.Add("date_ibank", System.Type.GetType("System.DateTime"));
			res.Tables["data"].Columns.Add("date_acpt", System.Type.GetType("System.DateTime"));
			res.Tables["data"].Columns.Add("paystatus");
			res.Tables["data"].Columns.Add("paycincome");
			res.Tables["data"].Columns.Add("paycate");
			res.Tables["data"].Columns.Add("payreason");
			res.Tables["data"].Columns.Add("payperiod");
			res.Tables["data"].Columns.Add("payincnumb");
			res.Tables["data"].Columns.Add("payincdate");
			res.Tables["data"].Columns.Add("payinctype");
            Logger.Debug("Завершение добавления дополнительных полей, отсутствующих в основной выборке.");
		}

		/// <summary>
		/// Runs G_EOD_PREPARE_TABLES 6,0, renames its first table "rekv" and adds a copy to ds1,
		/// since a table cannot belong to two DataSets. Any failure is logged and no table is
		/// added, which the caller must allow for.
		/// </summary>
		public static void GetRekv(SqlConnection sc, ref DataSet ds1)
		{
            Logger.Debug("Получение реквизитов.  " + Utils.GetConnParams(sc.ConnectionString));

            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(sc, CommandType.Text, "exec G_EOD_PREPARE_TABLES 6,0", Utils.ExtSqlCmdTimeout(sc.ConnectionString));
                ds.Tables[0].TableName = "rekv";
                ds1.Tables.Add(ds.Tables[0].Copy());
            }
            catch (SqlException sqle)
            {
                Logger.Error(string.Format("Ошибка при выполнении GetRekv [{0}] ", Utils.GetConnParams(sc.ConnectionString)), sqle);
            }
            catch (System.Exception e)
            {
                Logger.Error(e);
            }
            Logger.Debug("Завершение получения реквизитов.  " + Utils.GetConnParams(sc.ConnectionString));
		}

		/// <summary>
		/// Returns dbo.obj_id for the code as text. The code is written into the SQL literal as
		/// given.
		/// </summary>
		public static string GetObjId(SqlConnection sc, string objCode)
		{		
            return SqlCommon.GetScalar(sc, string.Format("select dbo.obj_id('{0}')", objCode));
		}

		/// <summary>
		/// Runs strComm with the given parameters and returns every result set, or null after
		/// logging any error. It opens the connection when it is not already open. The SET options
		/// in front form the combination SQL Server requires when a query uses indexed views or
		/// indexes on computed columns, and they apply to this batch's session.
		/// </summary>
		public static DataSet GetDS(SqlConnection sq,string strComm, params SqlParameter[] parameters)
		{
            Logger.Debug("Получение датасета.  " + Utils.GetConnParams(sq.ConnectionString));
            DataSet ds = new DataSet();
			try
			{
                if (sq.State != ConnectionState.Open)
                {
                    sq.Open();
                }
                System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter("SET ANSI_NULLS ON SET ARITHABORT ON SET CONCAT_NULL_YIELDS_NULL ON SET ANSI_PADDING ON SET ANSI_WARNINGS ON SET NUMERIC_ROUNDABORT OFF " + strComm, sq);
				// для ускорения загрузки 
				da.AcceptChangesDuringFill=false;
				// The timeout is in seconds, so the command can run for more than eleven days
				// before timing out.
				da.SelectCommand.CommandTimeout=1000000;
				// The parameters are attached to this adapter's command. A SqlParameter can belong
				// to only one command at a time, so callers build a new set for each call.
				da.SelectCommand.Parameters.AddRange(parameters);
                da.Fill(ds);

			}
			catch(SqlException sqle)
			{

                Logger.Error(string.Format("Ошибка при получении датасета на основе следующих параметров:строка запроса:{0},строка соединения:{1}", strComm, Utils.GetConnParams(sq.ConnectionString)), sqle);
                ds = null;
			}
			catch(Exception  e)
			{
                Logger.Error(e);
                ds = null;
			}
            Logger.Debug("Завершение получения датасета.  " + Utils.GetConnParams(sq.ConnectionString));
            return ds;
		}
	}
}
