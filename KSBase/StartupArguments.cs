/*
 * Reads the user, db and server parameters from the query string of the URL that launched a
 * network-deployed ClickOnce application, and keeps them in static properties for the rest of the
 * program. Load must run before the properties are read; until then they stay null and Specified
 * stays false.
 */
using System.Collections.Specialized;
using System.Deployment.Application;
using System.Web;
using VALSANO.Web.SmartBudget.KSPrimary;
using System;

namespace VALSANO.Web.SmartBudget.KSBase
{
    public static class StartupArguments
    {
        private const string USER_PARAM = "user";
        private const string DB_PARAM = "db";
        private const string SERVER_PARAM = "server";

        /// <summary>
        /// True once at least one of the three parameters has been found with a non-empty value.
        /// </summary>
        public static bool Specified { get; private set; }

        public static string Username { get; private set; }
        public static string Database { get; private set; }
        public static string Server { get; private set; }

        public static void Load()
        {
            string activationUrl = "";
            
            try
            {
                // An application started locally, or launched without an activation URL or query,
                // leaves every property unchanged.
                if (!ApplicationDeployment.IsNetworkDeployed) return;

                if (ApplicationDeployment.CurrentDeployment.ActivationUri == null) return;

                activationUrl = ApplicationDeployment.CurrentDeployment.ActivationUri.AbsoluteUri;
                
                ClientLogger.Debug(string.Format("Адрес активации {0} .", activationUrl));

                if (Misc.IsStringEmpty(ApplicationDeployment.CurrentDeployment.ActivationUri.Query))
                {
                    return;
                }

                // ParseQueryString URL-decodes the values. Example: "?user=u1&db=d1" sets Username
                // to "u1" and Database to "d1", leaves Server unchanged and sets Specified.
                NameValueCollection nameValueTable = HttpUtility.ParseQueryString(ApplicationDeployment.CurrentDeployment.ActivationUri.Query);

                if (nameValueTable.Count == 0)
                {
                    return;
                }
                
                if (!Misc.IsStringEmpty(nameValueTable[USER_PARAM]))
                {
                    Username = nameValueTable[USER_PARAM];
                    Specified = true;
                }

                if (!Misc.IsStringEmpty(nameValueTable[DB_PARAM]))
                {
                    Database = nameValueTable[DB_PARAM];
                    Specified = true;
                }
                
                if (!Misc.IsStringEmpty(nameValueTable[SERVER_PARAM]))
                {
                    Server = nameValueTable[SERVER_PARAM];
                    Specified = true;
                }
            }
            catch (Exception ex)
            {
                // Properties assigned before the failure keep their values. The error is only
                // logged, together with whatever activation URL was read.
                ClientLogger.Error(string.Format("Ошибка получения параметров запуска [ {0} ]. ", activationUrl), ex);
            }
        }
    }
}
