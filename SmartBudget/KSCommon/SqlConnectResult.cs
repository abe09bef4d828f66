/*
 * Lists the three outcomes of a database connection attempt.
 */
using System.Data.OleDb;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    public enum SqlConnectResult
    {
        Success,
        LoginFailed,
        Failed
    }
}
