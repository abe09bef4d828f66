/*
 * Loads the user list from the web service and remembers which user is chosen for editing document
 * settings. Users starts as an empty array and is replaced only after a successful load, so
 * readers never see null.
 */
using System;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Пользователи, чьи настройки документа правятся: список с сервера ({id, имя}, первым - "0" общие настройки
    /// всех пользователей) и выбранный пользователь
    /// </summary>
    public class DocumentSettingsUsers
    {
        public DocumentSettingsUsers()
        {
            CurrentUid = "0";
            Users = new string[0][];
        }

        /// <summary>Id выбранного пользователя ("0" - все пользователи)</summary>
        public string CurrentUid { get; set; }

        /// <summary>
        /// Each row is {id, display name}; FormDocumentSettings shows index 1 and stores index 0 as
        /// CurrentUid.
        /// </summary>
        public string[][] Users { get; private set; }

        /// <summary>Загрузка списка пользователей (GetUserList)</summary>
        public ServerResult Load()
        {
            try
            {
                ServerGetResult cRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!cRes.S)
                {
                    // A failed proxy check is returned as it is, with its messages, and Users
                    // stays unchanged.
                    return cRes;
                }
                ServerQueryResult res = cRes.Service.GetUserList(SmartClientSettings.ConnectionString, true);
                if (res.S)
                {
                    Users = Misc.UnPackData<string[][]>(res.D as byte[]);
                }
                else
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при получении списка пользователей. {0}", res.L));
                }
                return res;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения списка пользователей через Web-сервис. ", ex);
                // Any exception becomes a result with S false and the exception text as both
                // messages.
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
    }
}
