/*
 * Serves report printing: it checks a user's access to a query, decides whether a document prints
 * directly or through a report, zips templates and modules for download, assembles a report's
 * settings DataSet and renders a document register to HTML. The main path is GetReportSettings. It
 * resolves the print object from a gate link and picks the report's object_var row. NormOtbors
 * then makes sure the user has a filter that matches the report, deleting stale ones and cloning
 * the defaults. After the settings procedure runs, AddConst, GetOVR, AddTree and AddGroup append
 * their tables before the whole set is serialized and compressed. Helpers share one SqlConnection
 * passed down from the caller, and most failures are logged and returned as a failed
 * ServerQueryResult rather than thrown.
 */
namespace VALSANO.Web.SmartBudget.Services
{
    using System;
    using Microsoft.ApplicationBlocks.Data;
    using System.IO;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using System.Globalization;
    using System.Web.UI;
    using VALSANO.Web.SmartBudget.KSPrimary;
    using ICSharpCode.SharpZipLib.Zip;
    using System.Xml;
    using System.Xml.Xsl;
    using KSService.Lib;

    /// <summary>
    /// Holds only static methods and no fields, so calls share nothing except the database; each
    /// public entry point either creates and disposes its own connection or works from a connection
    /// string.
    /// </summary>
    public class ReportService
    {
        /// <summary>
        /// Grants access when the users mask stored on the gate's object_var is empty or equals the
        /// current user's database id. For example, mask "" gives true for anyone, mask "5" with
        /// user id "5" gives true, and mask "5" with user id "7" gives false. The data slot of the
        /// result is always null; only the boolean carries the answer.
        /// </summary>
        public static ServerQueryResult GetUserSqueryAccess(string connectionString, string code, string userName)
        {
            // The code goes through ToSqlLink, so only integer text reaches the statement; a
            // non-numeric code throws before any query runs, and that exception is not caught
            // here.
            string maskUser = SqlCommon.GetScalar(connectionString, string.Format("select users from object_var where link=(select object_var from gate where link={0})", ToSqlLink(code)));
            // Single quotes are doubled so a name like O'Neil stays inside the literal, and a null
            // name is treated as an empty string.
            string userId = SqlCommon.GetScalar(connectionString, string.Format("select user_id('{0}')", (userName ?? string.Empty).Replace("'", "''")));

            return new ServerQueryResult(null, (maskUser == "" || maskUser == userId));
        }

        /// <summary>
        /// Normalises a link to plain integer text: " 0042 " becomes "42" and "-7" stays "-7".
        /// Non-numeric text throws FormatException, a value outside the long range throws
        /// OverflowException, and null fails at Trim, so every caller gets either a valid number or
        /// an exception.
        /// </summary>
        private static string ToSqlLink(string value)
        {
            return long.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns null instead of throwing when hashing fails for any reason, so a null result is
        /// the only failure signal a caller gets.
        /// </summary>
        public static byte[] GetHash(string fileName, string path)
        {
            try
            {
                string FilePath = path + Path.DirectorySeparatorChar + fileName;
                return Misc.GetHashFromFile(FilePath);
            }
            catch (Exception exc)
            {
                Logger.Error("Ошибка полсчета хэша.", exc);
                return null;
            }

        }

        /// <summary>
        /// Tells the caller how to print a document through the shape of the returned data. Null
        /// means print directly, which covers drafts and any PRINT_OBJECT_METHOD that is not an
        /// m_print_sq call. A two-element array with a null first item means the call was
        /// recognised but no report code was found. A three-element array means print through that
        /// report. Exceptions turn into a failed result carrying the message.
        /// </summary>
        public static ServerQueryResult GetDocType(string docCode, string connectionString)
        {
            Logger.Debug("Получение типа документа - печатать через отчет или напрямую.  " + Utils.GetConnParams(connectionString));

            try
            {
                //черновик
                if (docCode.IndexOf("DOCUMENTS_T") > -1)
                {
                    Logger.Debug("Черновик - печатать напрямую.  " + Utils.GetConnParams(connectionString));
                    return new ServerQueryResult(null, true, "Черновик - печатать напрямую", "Черновик - печатать напрямую");
                }

                string[] DocType = null;
                string printObjectMethodPropertyValue = SqlCommon.GetUserObjectPropertyValue(connectionString, docCode, "PRINT_OBJECT_METHOD");
                // Trimming and lowercasing let " M_PRINT_SQ(" match as well; any other print
                // method leaves DocType null.
                if (printObjectMethodPropertyValue.Trim().ToLower().StartsWith("m_print_sq("))
                {
                    Logger.Debug("Печатать через отчет. Получаем линк на отчет и его название.  " + Utils.GetConnParams(connectionString));

                    string squeryIdFunc = KSService.Lib.Comm.grabFunc(printObjectMethodPropertyValue, "", '(', ')', "");
                    string strSqueryId = "";
                    // The grabbed text is treated as having one enclosing character at each end,
                    // which is cut off here; with two characters or fewer nothing remains and no
                    // report is looked up.
                    if (squeryIdFunc.Length > 2)
                    {
                        strSqueryId = squeryIdFunc.Substring(1, squeryIdFunc.Length - 2);
                    }

                    string squeryValue = "";
                    if (strSqueryId != "")
                    {
                        // Only the second comma-separated argument is used, with surrounding
                        // quotes removed. For example, text 12,"REP_A" splits into 12 and "REP_A",
                        // giving the code REP_A.
                        string[] byId = strSqueryId.Split(',');
                        if (byId.Length > 1)
                        {
                            squeryValue = byId[1].Trim().Trim('"');
                        }
                    }
                    if (squeryValue != "")
                    {
                        string repLink = SqlCommon.GetScalar(connectionString, string.Format("select link from gate where object_var=(select link from object_var where code='{0}')", squeryValue.Replace("'", "''")));
                        string repName = SqlCommon.GetScalar(connectionString, string.Format("select name from gate where object_var=(select link from object_var where code='{0}')", squeryValue.Replace("'", "''")));
                        // The object code is found through the gate link read two lines above, so
                        // this lookup must follow it.
                        string repType = SqlCommon.GetScalar(connectionString, string.Format("select code from s_objects where link=(select object from object_var where link=(select object_var from gate where link={0}))", repLink));
                        // Layout the caller depends on: index 0 is the gate link, index 1 the gate
                        // name, index 2 the code of the report's object.
                        DocType = new string[3];
                        DocType[0] = repLink;
                        DocType[1] = repName;
                        DocType[2] = repType;
                    }
                    else
                    {
                        // Both entries stay null; the length of 2 alone distinguishes this case
                        // from a direct print.
                        DocType = new string[2];
                        DocType[0] = null;
                    }
                }
                Logger.Debug("Завершение получение типа документа.  " + Utils.GetConnParams(connectionString));

                return new ServerQueryResult(DocType, true);
            }
            catch (System.Exception exc)
            {
                Logger.Error("Ошибка получения типа документа. " + Utils.GetConnParams(connectionString), exc);
                return new ServerQueryResult(null, false, "", exc.Message);
            }
        }

        /// <summary>
        /// Builds pathOut/templName.zip from the files directly inside pathRep. Passing templName
        /// as the FastZip file filter means only files whose names match it as a regular expression
        /// are added, so "REP1" picks up "REP1.xls" and "REP1_head.xml". The result is false only
        /// when pathRep does not exist; exceptions give a failed result with a message.
        /// </summary>
        public static ServerQueryResult PrepareTemplate(string templName, string pathRep, string pathOut)
        {
            Logger.Debug("Архивация шаблона для скачивания.");
            string message = "";
            string errMess = "";
            bool result = true;
            try
            {
                FastZip objZip = new FastZip();
                objZip.CreateEmptyDirectories = false;

                string outputTemplateFile = pathOut + Path.DirectorySeparatorChar + templName + ".zip";
                // The output folder is created first because CreateZip needs the target directory
                // to exist.
                if (!Directory.Exists(pathOut))
                {
                    Directory.CreateDirectory(pathOut);
                }
                // An archive that already exists is reused as it is, so changes in pathRep reach
                // clients only after the old zip is removed.
                if (!File.Exists(outputTemplateFile))
                {
                    if (Directory.Exists(pathRep))
                    {
                        objZip.CreateZip(outputTemplateFile, pathRep, false, templName);
                    }
                    else
                    {
                        result = false;
                    }
                }

            }
            catch (Exception err)
            {
                Logger.Error("Ошибка при архивации шаблона", err);
                return new ServerQueryResult(null, false, "Произошло исключение при создании архива шаблона", err.Message);
            }

            Logger.Debug("Завершение архивации шаблона для скачивания");
            return new ServerQueryResult(null, result, message, errMess);
        }

        /// <summary>
        /// Zips the MODULES subfolder of pathRep recursively, including empty folders and every
        /// file, into pathOut/MODULES.zip. Like PrepareTemplate, it reuses an archive that already
        /// exists.
        /// </summary>
        public static ServerQueryResult PrepareModules(string pathRep, string pathOut)
        {
            Logger.Debug("Архивация модулей для скачивания");
            string message = "";
            string errMess = "";
            bool result = true;

            FastZip objZip = new FastZip();
            objZip.CreateEmptyDirectories = true;
            try
            {
                string modulesPath = pathRep + Path.DirectorySeparatorChar + "MODULES";
                string outputModuleFile = pathOut + Path.DirectorySeparatorChar + "MODULES.zip";

                if (!Directory.Exists(pathOut))
                {
                    Directory.CreateDirectory(pathOut);
                }
                if (!File.Exists(outputModuleFile))
                {
                    if (Directory.Exists(pathRep))
                    {
                        objZip.CreateZip(outputModuleFile, modulesPath, true, "");
                    }
                    else
                    {
                        // Both texts go back to the caller in the result; only errMess includes
                        // the path.
                        errMess = "Модули не найдены.Путь:" + modulesPath;
                        message = "Модули не найдены";
                        Logger.Error(errMess);
                        result = false;
                    }
                }
            }
            catch (Exception err)
            {
                Logger.Error("Ошибка при архивации шаблона", err);
                return new ServerQueryResult(null, false, "Произошло исключение при создании архива модулей", err.Message);
            }

            Logger.Debug("Завершение архивации модулей для скачивания");
            // Unlike PrepareTemplate, the success flag is true whenever no exception occurred, and
            // the real outcome travels as the boolean data value, so callers must read the data
            // rather than the flag.
            return new ServerQueryResult(result, true, message, errMess);
        }

        /// <summary>
        /// Returns the compressed settings DataSet for one report and user. The data is null with
        /// success true when the gate has no print object code or no report row is found. It fails
        /// when fewer than four tables were collected or any step throws.
        /// </summary>
        public static ServerQueryResult GetReportSettings(string connectionString, string gateLink, string repName, string user)
        {
            Logger.Debug("Получение настроек отчета.  " + Utils.GetConnParams(connectionString));

            byte[] res = null;
            // This connection is passed to every helper below and disposed in finally, so a helper
            // must not keep it beyond the call.
            SqlConnection sc = new SqlConnection(connectionString);
            string sql = "";
            try
            {
                string gateLinkValue = ToSqlLink(gateLink);
                // The gate link is normalised first, so a non-numeric gate link ends in the
                // general catch before any statement is built.
                object printCode = SqlCommon.GetScalar(sc, string.Format("select code from s_objects where link=(select object from gate where link={0})", gateLinkValue));
                if (printCode != null && printCode.ToString().Trim() != string.Empty)
                {
                    // The report row is looked up first by the print object's code and the
                    // requested name, then by the gate's own object_var. A null repName is
                    // searched for as an empty name.
                    object rep = SqlCommon.GetScalar(sc, string.Format("select * from object_var where object =(select link from s_objects where code='{0}')and name='{1}'", printCode.ToString().Replace("'", "''"), (repName ?? string.Empty).Replace("'", "''")));
                    if (rep == null)
                    {
                        rep = SqlCommon.GetScalar(sc, string.Format("select object_var from gate where link={0}", gateLinkValue));
                    }

                    if (rep != null && rep.ToString().Trim() != string.Empty)
                    {
                        // The SQUERY_ prefix selects one of two families throughout: the procedure
                        // called here, the filter model in NormOtbors, the property links in
                        // AddConst and the record rows in GetOVR.
                        bool printTp = printCode.ToString().StartsWith("SQUERY_");
                        if (printTp)
                        {
                            sql = string.Format("exec m_get_squery_objects {0},{1}", rep, GetUserId(user, sc));
                        }
                        else
                        {
                            sql = string.Format("execute M_GET_QUERY_OBJ_PROP {0},{1}", rep, GetUserId(user, sc));
                        }
                        // The user's filter is checked and rebuilt before the settings procedure
                        // runs, so the procedure reads a filter that matches the current report.
                        NormOtbors(printTp, sc, user, rep.ToString());

                        DataSet incomingDataSet = new DataSet();
                        // A failing settings query is only logged, leaving an empty DataSet for
                        // the steps below; the table-count check further down then decides the
                        // outcome.
                        try
                        {
                            incomingDataSet = SqlHelper.ExecuteDataset(sc, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(connectionString));
                        }
                        catch (SqlException err)
                        {
                            Logger.Error(err);
                        }
                        catch (System.Exception err)
                        {
                            Logger.Error(err);
                        }

                        // Order matters: the settings rows must already be table 0, because
                        // GetOVR, the tree lookup and the group lookup all read that first table.
                        incomingDataSet = AddConst(sc, incomingDataSet, rep.ToString(), user);
                        incomingDataSet = GetOVR(incomingDataSet, printTp, sc);

                        // Column names in Select are case-insensitive by default, so OBJ_CODE and
                        // obj_code refer to the same column; only the first matching row's
                        // link_state is used as the tree.
                        DataRow[] DRbyTree = incomingDataSet.Tables[0].Select("OBJ_CODE='SQUERY_LINK_TREE'");
                        if (DRbyTree.Length > 0)
                        {
                            incomingDataSet = AddTree(sc, incomingDataSet, rep.ToString(), user, DRbyTree[0]["link_state"]);
                        }

                        DataRow[] DRbyGroup = incomingDataSet.Tables[0].Select("obj_code='SQUERY_GROUP'");
                        if (DRbyGroup.Length > 0)
                        {
                            incomingDataSet = AddGroup(sc, incomingDataSet, DRbyGroup[0]["link"]);
                        }

                        // At least four tables are required. For example, a procedure returning
                        // two tables plus "const" and "OVR" gives four; tree and group tables add
                        // to the count.
                        if (incomingDataSet != null && incomingDataSet.Tables.Count >= 4)
                        {
                            res = Misc.SerializeAndCompress(incomingDataSet);
                        }
                        else
                        {
                            string msg = "Ошибка получения параметров отчета " + repName;
                            if (incomingDataSet == null)
                            {
                                msg += ". Датасет пуст";
                            }
                            else
                            {
                                msg += ". Получено таблиц:" + incomingDataSet.Tables.Count + "(";
                                foreach (DataTable tbl in incomingDataSet.Tables)
                                {
                                    msg += tbl.TableName + ",";
                                }
                                // The last character is dropped and replaced by ")", so
                                // "…:3(Table,const,OVR," becomes "…:3(Table,const,OVR)". With no
                                // tables at all, the dropped character is the "(" itself, and the
                                // message ends ":0)".
                                msg = msg.Substring(0, msg.Length - 1) + ")";
                            }
                            Logger.Error(string.Format("{0} {1} {2}", msg, Utils.GetConnParams(connectionString), sql));
                            return new ServerQueryResult(null, false, "", msg);
                        }
                    }
                }
            }
            catch (SqlException err)
            {
                Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(connectionString), sql), err);
                return new ServerQueryResult(null, false, "", err.Message);
            }
            catch (System.Exception err)
            {
                Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(connectionString), sql), err);
                return new ServerQueryResult(null, false, "", err.Message);
            }
            finally
            {
                sc.Dispose();
            }

            Logger.Debug("Завершение получения настроек отчета.  " + Utils.GetConnParams(connectionString));

            // Reached both after a successful build and when the report could not be resolved; in
            // the latter case res is still null.
            return new ServerQueryResult(res, true);
        }

        /// <summary>
        /// Appends a "GroupTable" with one row per tree item under lnk, ordered by orders. Each row
        /// holds the item's largest SQUERY_FIELD_CODE value cut to 20 characters as FIELD, its
        /// orders, its name cut to 254 characters, and its checked flag. A null or DBNull link
        /// leaves the DataSet unchanged. The DataSet passed in is modified and also returned.
        /// </summary>
        internal static DataSet AddGroup(SqlConnection sc, DataSet ds, object lnk)
        {
            DataSet incomingDataSet = ds;

            if (lnk != null && lnk != DBNull.Value)
            {

                string cl = lnk.ToString();

                DataSet tmp = new DataSet();
                tmp = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format(@"select 
                    (select convert(varchar(20),max(value)) from object_var_values where link_up=ov.link and property=dbo.PROP_ID('SQUERY_FIELD_CODE')) as FIELD, 
	                ovt.orders, 
	                convert(varchar(254),ovt.name) as name, 
	                ovt.checked 
            from object_var_tree ovt, object_var ov where ovt.record=ov.link and ovt.link_up={0} order by ovt.orders", cl), Utils.ExtSqlCmdTimeout(sc.ConnectionString));
                tmp.Tables[0].TableName = "GroupTable";
                // A DataTable can belong to only one DataSet, so a copy is added rather than the
                // table from tmp.
                incomingDataSet.Tables.Add(tmp.Tables[0].Copy());
            }

            return incomingDataSet;
        }

        /// <summary>
        /// Removes all record rows under a link through a parameterised statement. If the shared
        /// connection is closed it is opened and left open; the owner of the connection closes it
        /// on dispose.
        /// </summary>
        public static void ClearOVR(string link, SqlConnection sc)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            cmd.Connection = sc;
            cmd.CommandText = "delete from object_var_records where link_up=@link";
            cmd.Parameters.Add(new SqlParameter("@link", link));
            cmd.CommandType = CommandType.Text;
            if (sc.State != ConnectionState.Open)
            {
                cmd.Connection.Open();
            }
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts one link/record pair through parameters and opens the shared connection when
        /// needed. It does not check whether the pair already exists, so callers clear first with
        /// ClearOVR.
        /// </summary>
        public static void AddOVR(string link, string rec, SqlConnection sc)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandTimeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            cmd.Connection = sc;
            cmd.CommandText = "insert into object_var_records (LINK_UP,RECORD) values (@link,@rec)";
            cmd.Parameters.Add(new SqlParameter("@link", link));
            cmd.Parameters.Add(new SqlParameter("@rec", rec));
            cmd.CommandType = CommandType.Text;
            if (sc.State != ConnectionState.Open)
            {
                cmd.Connection.Open();
            }
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Keeps at most one usable filter per user and report. It repeatedly takes the user's
        /// filter with the highest orders. If that filter does not match the report's source filter
        /// or is invalid, it is deleted and the next one is fetched; the first good one stops the
        /// loop. For example, with a stale filter at orders 3 and a good one at orders 1, the first
        /// is deleted and the second kept. When none survive, a fresh copy of the report's defaults
        /// is created.
        /// </summary>
        private static void NormOtbors(bool isSquery, SqlConnection sc, string user, string repNum)
        {
            if (!isSquery)
            {
                //если неравно null т.е есть фильтр пользователя
                object userFilterLink = SqlCommon.GetScalar(sc, string.Format("select top 1 link from object_var where link_self={1} and object = (select link from s_objects where code like 'QUERY_OTBORS')and users={0} order by orders desc", GetUserId(user, sc), repNum));
                bool flag = true;

                while ((userFilterLink != null) & flag)
                {
                    // Because || short-circuits, InvalidUF runs only for a filter whose structure
                    // already matches the source.
                    if ((!UFequalSF(userFilterLink.ToString(), sc, repNum)) || (InvalidUF(userFilterLink.ToString(), sc, repNum)))
                    {
                        DeleteUF(userFilterLink.ToString(), sc);
                    }
                    else
                    {
                        flag = false;
                    }
                    if (flag)
                    {
                        userFilterLink = SqlCommon.GetScalar(sc, string.Format("select top 1 link from object_var where link_self={1} and object = (select link from s_objects where code like 'QUERY_OTBORS')and users={0} order by orders desc", GetUserId(user, sc), repNum));
                    }
                }

                //если null т.е фильтра нет то создаем новый как копию фильтра по умолчанию репорта
                if (userFilterLink == null)
                {
                    // The new filter's link is not needed here; the settings procedure finds it on
                    // its own.
                    CreateUserFilter(user, sc, repNum);
                }
            }
            else
            {
                //проверка пользовательского фильтра
                object userFilterLink = SqlCommon.GetScalar(sc, string.Format("select top 1 link from object_var where link_self={1} and object=(select link from s_objects where code='SQUERY_FILTER') and users={0} order by orders desc", GetUserId(user, sc), repNum));
                bool flag = true;

                while ((userFilterLink != null) & flag)
                {
                    // Same rule as the QUERY branch, but compatibility is judged by
                    // SqueryUFequalSF against the report's SQUERY_OTBOR rows.
                    if ((!SqueryUFequalSF(userFilterLink.ToString(), sc, repNum)) || (InvalidUF(userFilterLink.ToString(), sc, repNum)))
                    {
                        DeleteSqueryUF(userFilterLink.ToString(), sc);
                    }
                    else
                    {
                        flag = false;
                    }
                    if (flag)
                    {
                        userFilterLink = SqlCommon.GetScalar(sc, string.Format("select top 1 link from object_var where link_self={1} and object=(select link from s_objects where code='SQUERY_FILTER') and users={0} order by orders desc", GetUserId(user, sc), repNum));
                    }
                }

                //если null т.е фильтра нет то создаем новый как копию фильтра по умолчанию репорта
                if (userFilterLink == null)
                {
                    CreateSqueryUserFilter(user, sc, repNum);
                }
            }
        }

        //неправильный с точки зрения БД фильтр
        private static bool InvalidUF(string link, SqlConnection sc, string repNum)
        {
            int Timeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            bool flag = false;
            DataSet tmp = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var where link_self={0} order by name", link), Timeout);

            foreach (DataRow dr in tmp.Tables[0].Rows)
            {
                DataSet values = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var_values where link_up={0}", dr["link"].ToString()), Timeout);
                if (values.Tables[0].Rows.Count == 1)
                {
                    flag = true;
                }
            }

            return flag;
        }

        //пользовательский фильтр очень старый линк на отбор разработчика неактуален
        private static string CreateSqueryUserFilter(string user, SqlConnection sc, string repNum)
        {
            int Timeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            string user_id = GetUserId(user, sc);
            // Property and object links are resolved by code before any insert; a missing code
            // fails at ToString before anything is written.
            string objLink = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_FILTER'").ToString();

            // Creates the filter header named "Пользовательский фильтр" with orders 1, owned by
            // the user and tied to the report through link_self.
            SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self)values({0},'Пользовательский фильтр',1,{2},{1})", objLink, repNum, user_id), Timeout);
            // The header is read back by report and user. NormOtbors calls this only after
            // deleting every other such filter, so the row found is the one just inserted.
            string objVarLink = SqlCommon.GetScalar(sc, string.Format("select top 1 link from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_FILTER') and users={1} order by orders desc", repNum, user_id)).ToString();
            DataSet tmp = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_OTBOR') order by name", repNum), Timeout);
            string newOV = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_USER_OTBOR'").ToString();
            string hcObj = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_OTBOR_CHECK'").ToString();
            string valObj = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_OTBOR_VALUE'").ToString();
            foreach (DataRow dr in tmp.Tables[0].Rows)
            {
                // One SQUERY_USER_OTBOR row is created per report SQUERY_OTBOR row; link_state
                // keeps the source link that SqueryUFequalSF later compares.
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self,link_state)values({0},'{1}',{2},{3},{4},{5})", newOV, dr["name"].ToString().Replace("'", "''"), dr["orders"].ToString(), user_id, objVarLink, dr["link"].ToString()), Timeout);
                // The new child is found by header and source link, and the value read back is
                // used as its link for the inserts below.
                string link = SqlCommon.GetScalar(sc, string.Format("select * from object_var where link_self={0} and link_state={1}", objVarLink, dr["link"].ToString())).ToString();
                // Every child gets empty check and value entries, which keeps the value count at
                // two so InvalidUF accepts a new filter.
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})", link, hcObj, user_id), Timeout);
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values (link_up,property,value,users)values({0},{1},'',{2})", link, valObj, user_id), Timeout);
                DataSet values = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var_records where link_up={0}", dr["link"].ToString()), Timeout);
                // Records are cleared before the source's records are copied, so the child ends up
                // with exactly the source's set.
                ClearOVR(link, sc);
                foreach (DataRow drr in values.Tables[0].Rows)
                {
                    AddOVR(link, drr["record"].ToString(), sc);
                }
            }

            return objVarLink;
        }

        //старый пользовательский фильтр удаление
        private static void DeleteSqueryUF(string link, SqlConnection sc)
        {
            // The single link is put in a session temp table because M_DEL_STEP takes a table
            // name, a key column and the name of a table of links; the temp table is created and
            // dropped within one batch.
            SqlCommon.GetScalar(sc, string.Format("create table #TEMP (link int) insert into #TEMP (link)values({0}) " +
                " EXECUTE M_DEL_STEP 'OBJECT_VAR','LINK','#TEMP' DROP TABLE #TEMP", link));
        }

        //совместимость старого пользовательского фильтра
        private static bool SqueryUFequalSF(string link, SqlConnection sc, string repNum)
        {
            // Compatible only when the user filter has as many children as the report has
            // SQUERY_OTBOR rows and, with both lists ordered by name, each user child's link_state
            // equals the source link at the same position. For example, sources A(10) and B(11)
            // against user children pointing to 10 and 12 give false.
            bool flag = true;
            int Timeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            DataSet sourceFilter = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var where link_self={0} and object=(select link from s_objects where code='SQUERY_OTBOR') order by name", repNum), Timeout);
            DataSet userFilter = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var where link_self={0} order by name", link), Timeout);
            if (userFilter.Tables[0].Rows.Count != sourceFilter.Tables[0].Rows.Count)
            {
                flag = false;
            }
            else
            {
                for (int i = 0; i < userFilter.Tables[0].Rows.Count; i++)
                {
                    if (userFilter.Tables[0].Rows[i]["link_state"].ToString().Trim() != sourceFilter.Tables[0].Rows[i]["link"].ToString().Trim())
                    {
                        flag = false;
                    }
                }
            }
            return flag;
        }

        private static void DeleteUF(string userFilterLink, SqlConnection sc)
        {
            // Same deletion batch as DeleteSqueryUF, used for QUERY filters.
            SqlCommon.GetScalar(sc, string.Format("create table #TEMP (link int) insert into #TEMP (link)values({0}) " +
                " EXECUTE M_DEL_STEP 'OBJECT_VAR','LINK','#TEMP' DROP TABLE #TEMP", userFilterLink));
        }

        /// <summary>
        /// Compares only the object column. With both child lists ordered by object, the counts
        /// must match and each position must hold the same object. For example, source objects 5,
        /// 7, 7 against user objects 5, 7 fail on the count, while ties in order among equal
        /// objects do not matter.
        /// </summary>
        private static bool UFequalSF(string userFilterLink, SqlConnection sc, string repNum)
        {
            bool flag = true;
            int Timeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            // The inner lookup must find one QUERY_FILTER row for the report; SQL Server raises an
            // error when a subquery used with = returns more than one value.
            DataSet sourceFilter = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var where link_self=(select link from object_var where link_self={0} and object = (select link from s_objects where code like 'QUERY_FILTER')) order by object", repNum), Timeout);
            DataSet userFilter = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var where link_self={0} order by object", userFilterLink), Timeout);
            if (userFilter.Tables[0].Rows.Count != sourceFilter.Tables[0].Rows.Count)
            {
                flag = false;
            }
            else
            {
                for (int i = 0; i < userFilter.Tables[0].Rows.Count; i++)
                {
                    if (userFilter.Tables[0].Rows[i]["object"].ToString() != sourceFilter.Tables[0].Rows[i]["object"].ToString())
                    {
                        flag = false;
                    }
                }
            }
            return flag;
        }

        private static string CreateUserFilter(string user, SqlConnection sc, string repNum)
        {
            int Timeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);
            string user_id = GetUserId(user, sc);
            string objLink = SqlCommon.GetScalar(sc, "select link from s_objects where code='QUERY_OTBORS'").ToString();
            // A report without a QUERY_FILTER row makes this lookup produce nothing and fails at
            // ToString, before the header is inserted.
            string objSource = SqlCommon.GetScalar(sc, string.Format("select link from object_var where object=(select link from s_objects where code='QUERY_FILTER') and link_self={0}", repNum)).ToString();

            SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self)values({0},'Пользовательский фильтр',1,{2},{1})", objLink, repNum, user_id), Timeout);
            // The header is read back by object, report and user; this relies on NormOtbors having
            // removed the user's other filters for the report.
            string objVarLink = SqlCommon.GetScalar(sc, string.Format("select link from object_var where object=(select link from s_objects where code='QUERY_OTBORS') and link_self={0} and users={1}", repNum, user_id)).ToString();
            DataSet tmp = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var where link_self={0}", objSource), Timeout);
            foreach (DataRow dr in tmp.Tables[0].Rows)
            {
                SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var (object,name,orders,users,link_self)values({0},'{1}',{2},{3},{4})", dr["object"].ToString(), dr["name"].ToString().Replace("'", "''"), dr["orders"].ToString(), user_id, objVarLink), Timeout);
                // The new child is located by all the values just inserted; two source children
                // with the same object, name and orders would resolve to the same new row.
                string link = SqlCommon.GetScalar(sc, string.Format("select link from object_var where object={0} and name='{1}' and orders={2} and users={3} and link_self={4}", dr["object"].ToString(), dr["name"].ToString().Replace("'", "''"), dr["orders"].ToString(), user_id, objVarLink)).ToString();
                DataSet values = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var_values where link_up={0}", dr["link"].ToString()), Timeout);
                foreach (DataRow drr in values.Tables[0].Rows)
                {
                    // Values are copied without the users column, unlike the SQUERY copy, and
                    // apostrophes are doubled to keep each value inside its literal.
                    SqlHelper.ExecuteNonQuery(sc, CommandType.Text, string.Format("insert into object_var_values (link_up,property,value)values({0},{1},'{2}')", link, drr["property"].ToString(), drr["value"].ToString().Replace("'", "''")), Timeout);
                }
                values = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var_records where link_up={0}", dr["link"].ToString()), Timeout);
                ClearOVR(link, sc);
                foreach (DataRow drr in values.Tables[0].Rows)
                {
                    AddOVR(link, drr["record"].ToString(), sc);
                }
            }

            return objVarLink;
        }

        /// <summary>
        /// Adds the tree tables for a SQUERY_LINK_TREE setting. TreeSelectedItems holds the saved
        /// selection. TreePossibleItems holds the rows from the tree's stored select, or an empty
        /// GetMask table when that select is the word getmask. TreeCaption has a single row with
        /// the caption, the tree link in use and the first possible Record, or 0.
        /// </summary>
        private static DataSet AddTree(SqlConnection sc, DataSet incomingDataSet, string link, string user, object tree)
        {
            DataSet incomingDS = incomingDataSet;

            if (tree != null)
            {
                string strTree = tree.ToString();
                // An object_var row pointing back to the tree is preferred as the owner of the
                // saved selection; without one, the tree link itself is used.
                string tmpTree = SqlCommon.GetScalar(sc, string.Format("select link from object_var where link_self={0}", strTree));
                DataSet tmp = new DataSet();
                if (tmpTree == null)
                {
                    tmpTree = strTree;
                }
                tmp = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var_tree where link_up={0}", tmpTree), Utils.ExtSqlCmdTimeout(sc.ConnectionString));
                tmp.Tables[0].TableName = "TreeSelectedItems";
                incomingDS.Tables.Add(tmp.Tables[0].Copy());

                // Caption and select text are read from the tree object itself (strTree), not from
                // tmpTree.
                string Caption = SqlCommon.GetScalar(sc, string.Format(@"select object_var_values.value from object_var_values,s_objects where object_var_values.link_up = {0} and object_var_values.property=s_objects.link and s_objects.code='SQUERY_TREE_CAPTION'", strTree));
                string select = SqlCommon.GetScalar(sc, string.Format(@"select object_var_values.value from object_var_values,s_objects where object_var_values.link_up = {0} and object_var_values.property=s_objects.link and s_objects.code='SQUERY_TREE_SELECT_RECORDS'", strTree));
                // The comparison ignores case and surrounding spaces, so " GetMask " also selects
                // the empty GetMask table.
                if (select.ToLower().Trim() != "getmask")
                {
                    DataSet possibleItems = new DataSet();
                    try
                    {
                        // The stored text is run as a query as is; a failure is only logged here.
                        possibleItems = SqlHelper.ExecuteDataset(sc, CommandType.Text, select, Utils.ExtSqlCmdTimeout(sc.ConnectionString));
                    }
                    catch (SqlException err)
                    {
                        Logger.Error(err);
                    }
                    catch (System.Exception err)
                    {
                        Logger.Error(err);
                    }

                    possibleItems.Tables[0].TableName = "TreePossibleItems";
                    incomingDS.Tables.Add(possibleItems.Tables[0].Copy());
                }
                else
                {
                    incomingDS.Tables.Add("GetMask");
                }

                incomingDS.Tables.Add("TreeCaption");
                incomingDS.Tables["TreeCaption"].Columns.Add("Value");
                incomingDS.Tables["TreeCaption"].Columns.Add("CurrTreeLink");
                incomingDS.Tables["TreeCaption"].Columns.Add("Record");
                incomingDS.Tables["TreeCaption"].Rows.Add();
                incomingDS.Tables["TreeCaption"].Rows[0]["Value"] = Caption;
                incomingDS.Tables["TreeCaption"].Rows[0]["CurrTreeLink"] = tmpTree;
                // The DataTableCollection indexer returns null for a missing name, so in the
                // GetMask branch this test fails and Record becomes 0.
                if (incomingDS.Tables["TreePossibleItems"] != null && incomingDS.Tables["TreePossibleItems"].Rows.Count > 0 && incomingDS.Tables["TreePossibleItems"].Rows[0]["Record"] != DBNull.Value)
                {
                    incomingDS.Tables["TreeCaption"].Rows[0]["Record"] = incomingDS.Tables["TreePossibleItems"].Rows[0]["Record"];
                }
                else
                {
                    incomingDS.Tables["TreeCaption"].Rows[0]["Record"] = 0;
                }
            }
            else
            {
                Logger.Error("Ссылка на дерево=NULL.  " + Utils.GetConnParams(sc.ConnectionString));

            }

            return incomingDS;

        }

        /// <summary>
        /// Adds a one-row "const" table of links the client needs: the four settings property
        /// links, the user's id, the filter object link, the report code and the report link. An
        /// empty report code throws and is reported as a failure by GetReportSettings. Failures
        /// while looking up the property links are only logged, leaving those columns as empty
        /// strings.
        /// </summary>
        private static DataSet AddConst(SqlConnection sc, DataSet incomingDataSet, string link, string user)
        {
            DataSet incomingDS = incomingDataSet;

            object nameCode = null;
            string execStr = string.Format("select code from s_objects where link=(select object from object_var where link={0})", link);
            try
            {
                nameCode = SqlCommon.GetScalar(sc, execStr);
            }
            catch (SqlException err)
            {
                Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(sc.ConnectionString), execStr), err);
            }
            catch (System.Exception err)
            {
                Logger.Error(string.Format("{0} {1}", Utils.GetConnParams(sc.ConnectionString), execStr), err);
            }

            string rep_num = "";
            if (nameCode != null)
            {
                rep_num = nameCode.ToString();
            }
            else
            {
                string msg1 = "Код отчета пуст!";
                Logger.Error(msg1 + "  " + Utils.GetConnParams(sc.ConnectionString));
                Exception ex = new Exception(msg1);
                throw ex;
            }
            // The report code, not the gate's print code, picks the property family here.
            bool printTp = rep_num.StartsWith("SQUERY_");

            string link_prop_name = "";
            string link_prop_data = "";
            string link_prop_type = "";
            string link_prop_source = "";
            string link_user = "";
            string link_tf = "";

            try
            {
                link_user = GetUserId(user, sc);
                if (printTp)
                {
                    link_prop_name = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_NASTR_CODE'").ToString();
                    link_prop_data = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_NASTR_VALUE'").ToString();
                    link_prop_type = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_NASTR_OBJECT'").ToString();
                    link_prop_source = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_NASTR_SOURCE'").ToString();
                    link_tf = SqlCommon.GetScalar(sc, "select link from s_objects where code='SQUERY_FILTER'").ToString();
                }
                else
                {
                    link_prop_name = SqlCommon.GetScalar(sc, "select link from s_objects where code='QUERY_NASTR_SQLPARAM'").ToString();
                    link_prop_data = SqlCommon.GetScalar(sc, "select link from s_objects where code='QUERY_NASTR_CAPTION'").ToString();
                    link_prop_type = SqlCommon.GetScalar(sc, "select link from s_objects where code='QUERY_NASTR_CONTROL'").ToString();
                    link_prop_source = SqlCommon.GetScalar(sc, "select link from s_objects where code='QUERY_NASTR_SOURCE'").ToString();
                    // QUERY reports use the QUERY_OTBORS object as their filter type, matching
                    // NormOtbors and CreateUserFilter.
                    link_tf = SqlCommon.GetScalar(sc, "select link from s_objects where code like 'QUERY_OTBORS'").ToString();
                }
            }
            catch (SqlException err)
            {
                Logger.Error(Utils.GetConnParams(sc.ConnectionString) + " Запрос на получение линков prop_name,prop_data,prop_type,prop_source", err);
            }
            catch (System.Exception err)
            {
                Logger.Error(err);
            }

            incomingDS.Tables.Add("const");
            incomingDS.Tables["const"].Columns.Add("prop_name");
            incomingDS.Tables["const"].Columns.Add("prop_data");
            incomingDS.Tables["const"].Columns.Add("prop_type");
            incomingDS.Tables["const"].Columns.Add("prop_source");
            incomingDS.Tables["const"].Columns.Add("nameRep");
            incomingDS.Tables["const"].Columns.Add("userId");
            incomingDS.Tables["const"].Columns.Add("userFilter");
            incomingDS.Tables["const"].Columns.Add("linkRep");
            // Values are given in the column order above. For example, a row reads: name, data,
            // type and source links, then the report code, the user id, the filter link and the
            // report link.
            incomingDS.Tables["const"].Rows.Add(new object[] { link_prop_name, link_prop_data, link_prop_type, link_prop_source, rep_num, link_user, link_tf, link });

            return incomingDS;
        }

        /// <summary>
        /// Collects the links of the user filter rows in table 0 (SQUERY_USER_OTBOR, or codes
        /// starting with OTBOR_QUERY_) into a comma list and loads their records as table "OVR".
        /// For example, links 101 and 102 become "101,102," and then "101,102", giving "in
        /// (101,102)".
        /// </summary>
        private static DataSet GetOVR(DataSet ds, bool isSquery, SqlConnection sc)
        {
            int Timeout = Utils.ExtSqlCmdTimeout(sc.ConnectionString);

            DataSet incomingDataSet = ds;
            DataSet tmp = new DataSet("temp");
            string link_records = "";

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if ((isSquery && dr["obj_code"].ToString().Trim() == "SQUERY_USER_OTBOR") || (!isSquery && dr["obj_code"].ToString().Trim().StartsWith("OTBOR_QUERY_")))
                {
                    link_records += dr["link"].ToString().Trim() + ",";
                }
            }

            if (link_records.Length > 0)
            {
                link_records = link_records.Substring(0, link_records.Length - 1);
                tmp = SqlHelper.ExecuteDataset(sc, CommandType.Text, string.Format("select * from object_var_records where link_up in ({0})", link_records), Timeout);
            }
            else
            {
                // With no filter rows, "top 0" still returns the table's columns, so "OVR" is
                // always present with the same shape.
                tmp = SqlHelper.ExecuteDataset(sc, CommandType.Text, "select top 0 * from object_var_records", Timeout);
            }
            tmp.Tables[0].TableName = "OVR";
            incomingDataSet.Tables.Add(tmp.Tables[0].Copy());

            return incomingDataSet;
        }

        public static string GetUserId(string userName, SqlConnection sc)
        {
            // Apostrophes are doubled and a null name becomes empty, matching the lookup in
            // GetUserSqueryAccess.
            return SqlCommon.GetScalar(sc, string.Format("select user_id('{0}')", (userName ?? string.Empty).Replace("'", "''"))).ToString();
        }

        /// <summary>
        /// Создание реестра
        /// </summary>
        public static ServerQueryResult CreateReestrReport(string connectionString, string[] docLinks, string xsltPath)
        {
            // Collects the requested document links, has the register procedure return XML for
            // them and turns it into HTML with the stylesheet at xsltPath. The HTML string is then
            // serialized and compressed as the result data; any exception gives a failed result.
            string result;
            SqlConnection sc = null;
            try
            {
                Logger.Debug(string.Format("Получаем реестр документов для печати links={0}   {1}", string.Join(",", docLinks), Utils.GetConnParams(connectionString)));

                sc = new SqlConnection(connectionString);
                // The connection is opened once and kept open because #tmpLinks is a session temp
                // table: the procedure can see it only on this same open connection.
                sc.Open();

                //создаем временную таблицу
                string tmpTalbeName = "#tmpLinks";
                // Any leftover #tmpLinks from earlier on this session is dropped before the table
                // is created, so the register never includes stale links.
                string sql = string.Format("if object_id( 'tempdb..{0}') is not null drop table {0} create table {0} (link int) ", tmpTalbeName);
                foreach (string link in docLinks)
                {
                    // Every link passes through ToSqlLink, so one bad link aborts the whole
                    // register. For example, "12" and " 7 " add "values(12)" and "values(7)"; an
                    // empty array leaves the table empty.
                    sql += string.Format("insert #tmpLinks (link) values({0}) ", ToSqlLink(link));
                }
                int Timeout = Utils.ExtSqlCmdTimeout(connectionString);
                SqlCommand _SqlCommand = new SqlCommand(sql, sc);
                _SqlCommand.CommandTimeout = Timeout;
                _SqlCommand.ExecuteNonQuery();

                _SqlCommand = new SqlCommand();
                _SqlCommand.CommandTimeout = Timeout;
                _SqlCommand.CommandText = "web_eod_save_sample_2_repxml";
                _SqlCommand.Connection = sc;
                _SqlCommand.CommandType = CommandType.StoredProcedure;

                //добавлям параметры в хранимую процедуру
                _SqlCommand.Parameters.Add(new SqlParameter("@cTableLink", SqlDbType.VarChar, 100));
                _SqlCommand.Parameters[0].Direction = ParameterDirection.Input;
                // The procedure receives only the temp table's name and reads the links from that
                // table itself.
                _SqlCommand.Parameters[0].Value = tmpTalbeName;

                // The procedure's output is read as XML and loaded whole into a document before
                // the transform.
                XmlReader ReestrXML = _SqlCommand.ExecuteXmlReader();
                XmlDocument ReestrXMLDoc = new XmlDocument();
                ReestrXMLDoc.Load(ReestrXML);

                XslTransform xslt = new XslTransform();
                xslt.Load(xsltPath);
                XsltArgumentList XSLTArgs = new XsltArgumentList();
                StringBuilder stringBuilder = new StringBuilder();
                TextWriter textWriter = new StringWriter(stringBuilder);
                HtmlTextWriter htmlTextWriter = new HtmlTextWriter(textWriter);

                Comm Funcs = new Comm();
                // The Comm instance is registered under urn:my-functions, so the stylesheet can
                // call its public methods as extension functions.
                XSLTArgs.AddExtensionObject("urn:my-functions", Funcs);

                // The HTML writer wraps a StringWriter over stringBuilder, so the whole
                // transformed output collects in memory.
                xslt.Transform(ReestrXMLDoc, XSLTArgs, htmlTextWriter, null);
                result = stringBuilder.ToString();

                ReestrXML.Close();
                htmlTextWriter.Close();
            }
            catch (Exception err)
            {
                Logger.Error("Ошибка создания реестра.  " + Utils.GetConnParams(connectionString), err);
                return new ServerQueryResult(null, false, "", err.Message);
            }
            finally
            {
                if (sc != null)
                {
                    sc.Dispose();
                }
            }

            // The HTML string is packed with the same helper used for report settings.
            return new ServerQueryResult(Misc.SerializeAndCompress(result), true);
        }
    }
}
