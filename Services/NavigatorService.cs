/*
 * Loads the navigator tree by running dbo.Navigator with @nCut = 1, serializes the first result
 * table, compresses the bytes with KSZipHandler and returns them as a success result; any
 * exception is logged with the connection parameters and returned as a failure carrying its
 * message.
 */
using System;
using System.Linq;
using System.Data;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data; // Microsoft Data Access Application Block for .NET (DAAB)

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Сервис, предназначенный для работы с объектом Navigator
    /// </summary>
    public static class NavigatorService
    {
        public static ServerQueryResult GetNavigatorTree(string connectionString)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, "exec [dbo].[Navigator] @nCut = 1", Utils.ExtSqlCmdTimeout(connectionString));
                return new ServerQueryResult(KSZipHandler.Compress(ObjectSerializer.Serialize(ds.Tables[0]).ToArray()), true);
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("Ошибка получения навигатора. {0}", Utils.GetConnParams(connectionString)), e); 
                return new ServerQueryResult(null, false, "", e.Message);
            }
        }
    }
}
