/*
 * Loads a document's toolbar menu by running GET_DOC_MENU and returns the DataSet, serialized and
 * compressed, in a ServerQueryResult. The code goes into the command text with its quotes doubled,
 * while the visibility values and nLink are sent as parameters. Errors are logged with the query
 * text and returned as a failed result carrying the message.
 */
using System;
using System.Web;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;
using System.Data;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Zip.Compression;
using VALSANO.Web.SmartBudget.KSPrimary;


namespace VALSANO.Web.SmartBudget.Services
{
    public static class ToolbarService
    {
        /// <summary>
        /// Загрузка данных тулбара.
        /// </summary>
        /// <param name="nLink">линк документа на базе.</param>
        /// <returns></returns>
        public static ServerQueryResult GetToolBar(string connectionString, string code, string visibility1, string visibility2, string nLink)  
        {
            string query = string.Format("GET_DOC_MENU '{0}' , @visibility1, @visibility2", EscapeQuotes(code));

            // When nLink is given, the batch first looks up object_var in gate for that link and
            // passes it as a fourth argument; code DOC gives DECLARE ... exec GET_DOC_MENU 'DOC' ,
            // @visibility1, @visibility2, @nLinkObjVar.
            if(!Misc.IsStringEmpty(nLink)) {
                query = string.Format("DECLARE @nLinkObjVar varchar(30) SELECT @nLinkObjVar = object_var  FROM gate WHERE link = @nLink exec {0}, @nLinkObjVar", query);
            }

            Logger.Debug(string.Format("Запрос тулбара [{0}]  {1}", query, Utils.GetConnParams(connectionString)));

            try
            {
                // @nLink is always sent, as DBNull when absent, even though the short query does
                // not reference it.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, query, Utils.ExtSqlCmdTimeout(connectionString),
                    new SqlParameter("@visibility1", visibility1), new SqlParameter("@visibility2", visibility2), new SqlParameter("@nLink", (object)nLink ?? DBNull.Value));
                
                return new ServerQueryResult(Misc.SerializeAndCompress(ds));
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка загрузки тулбара. [{0}]  {1}", query, Utils.GetConnParams(connectionString)), e);

                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        /// <summary>
        /// Doubles single quotes so the code can sit inside the string literal; null stays null.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
