/*
 * Reads and stores the user's default personal account and the list of accounts used before.
 * GetDefaultAccount runs two queries in one batch and returns a string array. Its first two slots
 * hold the default value and that account's CACCOUNT text, followed by every non-empty account
 * from the user's list. SetDefaultAccount finds the current user's UID, fills temporary tables
 * with the new and old values, and calls SET_TFD to update the stored list. Both methods catch
 * every exception, log it and return a failed ServerQueryResult carrying the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class PersonalAccountService
    {
        /// <summary>
        /// Получить значение по-умолчанию.
        /// </summary>
        /// <param name="connectionString"></param>
        public static ServerQueryResult GetDefaultAccount(string connectionString)
        {
            try
            {
                List<string> accounts = new List<string>();

                //  Возращаем
                //    1.DEFAULT_value -  значение из настроек
                //    2.DEFAULT_apparent -  значение по словарю
                //    
                //    3.{0}           - Элемент 0 выбраннный ранее
                //    n               - Элементы использованные ранее

              

                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, 
                    "select * from dbo.get_val_rec_user('NASTR_DEFAULT_PERSONAL_ACCOUNT','USED_VALUES_02', 0) select * from corr_user_data()",Utils.ExtSqlCmdTimeout(connectionString));

                // Slots 0 and 1 always exist and stay empty when there is no default, so the
                // client can read them by position. Used accounts start at index 2.
                accounts.Add("");
                accounts.Add("");

                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The first column of the first row of the first result is the saved default.
                    accounts[0] = ds.Tables[0].Rows[0][0].ToString();

                    // The default goes into the filter without quotes, so it is compared as a
                    // number; a default of 15 gives the filter ACCOUNT = 15.
                    DataRow[] rows = ds.Tables[1].Select(string.Format("ACCOUNT = {0}", accounts[0]));

                    // With no matching row, or a DBNull CACCOUNT, slot 1 stays empty.
                    if (rows.Length>0 && rows[0]["CACCOUNT"] != DBNull.Value)
                    {
                        accounts[1] = rows[0]["CACCOUNT"].ToString();
                    }
                 }

                DataRowCollection rowsAccount = ds.Tables[1].Rows; 
                // Every row of the second result is listed, so the default account can appear both
                // at index 0 and again further on.
                for(int i =0;i<rowsAccount.Count;i++)
                {
                    string account = rowsAccount[i]["account"].ToString();
                    if (!Misc.IsStringEmpty(account))
                    {
                        accounts.Add(account);
                    }
				}
                return new ServerQueryResult(accounts.ToArray());
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка получения лицевого счета по умолчанию. {0}", Utils.GetConnParams(connectionString)), e);

                return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        /// <summary>
        /// Запомнить значение по-умолчанию.
        /// </summary>
        /// <param name="connectionString"></param>
        public static ServerQueryResult SetDefaultAccount(string connectionString, string oldValue, string  newValue)
        {
            try
            {
                int commandTimeOut = Utils.ExtSqlCmdTimeout(connectionString);

                // The user list is searched by the user name taken from the connection string to
                // get the UID passed to SET_TFD. If no row matches, rows[0] throws and the catch
                // below handles it.
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "g_admin_users_groups @nFlagCode = 7",commandTimeOut);
                DataRow[] rows = ds.Tables[0].Select(string.Format("NAME='{0}'", EscapeQuotes(Utils.GetUserName(connectionString))));

                // Both temporary tables are always created, so both exist when SET_TFD runs. Each
                // insert is added only when its value is non-empty.
                StringBuilder sb=new StringBuilder("create table #TMP_INS_LINKS (record int)");
                if(!Misc.IsStringEmpty(newValue))
                {
                    sb.Append("  insert into #TMP_INS_LINKS (record)values(@newValue)"); 
                }
                sb.Append("create table #TMP_DEL_LINKS (record int)");
                if (!Misc.IsStringEmpty(oldValue))
                {
                    sb.Append("  insert into #TMP_DEL_LINKS (record)values(@oldValue)");
                }
                

                // The UID is written into the text, while newValue and oldValue are sent as
                // parameters. A parameter that no insert references goes unused.
                sb.AppendFormat(" execute SET_TFD 'NASTR_DEFAULT_PERSONAL_ACCOUNT', 'USED_VALUES_02','DICTIONARY_PERSONAL_ACCOUNT', @nUser = {0}", rows[0]["UID"]);
                SqlHelper.ExecuteNonQuery(connectionString, CommandType.Text, sb.ToString(),commandTimeOut,
                    new SqlParameter("@newValue", (object)newValue ?? DBNull.Value), new SqlParameter("@oldValue", (object)oldValue ?? DBNull.Value));

                // A successful result carries no data.
                return new ServerQueryResult(null, true);
			}
            catch (Exception e)
            {
                Logger.Error(string.Format("Ошибка при сохранении лицевого счета по умолчанию. {0}", Utils.GetConnParams(connectionString)), e);

				return new ServerQueryResult(null, false, "", e.Message);
            }
        }

        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
