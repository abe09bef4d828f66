using System;
using System.Data;
using System.Linq;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Параметры выбора из справочника
    /// </summary>
    public class CallParams
    {
        /// <summary>Условие отбора строк справочника на клиенте (Value - фильтр DataTable.Select)</summary>
        public ParamRecord ConditionClient { get; set; }

        /// <summary>Поля справочника через запятую, значения которых выбираются</summary>
        public string DictionaryFields { get; set; }

        /// <summary>Поля документа через запятую, в которые пишутся значения (в том же порядке)</summary>
        public string ColumnsFields { get; set; }
    }

    /// <summary>
    /// Справочник (GetDictionaryView), загружаемый через ObjectManager
    /// </summary>
    public partial class Dictionary : IGetable, ILoadResult, ICacheable
    {
        private readonly string m_code;
        private DataTable m_data;

        private Dictionary(string code)
        {
            m_code = code;
            CallParams = new CallParams();
            IsCacheable = true;
        }

        public static Dictionary PrepareDictionary(string code, string selected)
        {
            return new Dictionary(code) { m_selected = selected };
        }

        public CallParams CallParams { get; private set; }

        /// <summary>Отбирать строки по CallParams.ConditionClient</summary>
        public bool Filtered { get; set; }

        public bool IsCacheable { get; set; }

        /// <summary>Значения полей DictionaryFields выбранной строки</summary>
        public string[] Values { get; private set; }

        public ServerResult LoadResult { get; set; }

        /// <summary>
        /// Выбирает единственную строку, отобранную условием, и ее значения; false - строк не одна
        /// </summary>
        public bool Prepare()
        {
            if (m_data == null)
            {
                return false;
            }
            string filter = Filtered && CallParams.ConditionClient != null ? CallParams.ConditionClient.Value : "";
            DataRow[] rows = m_data.Select(filter);
            if (rows.Length != 1)
            {
                ClientLogger.Debug(String.Format("В справочнике {0} по условию [{1}] строк: {2}.", m_code, filter, rows.Length));
                return false;
            }
            Values = (CallParams.DictionaryFields ?? "").Split(',').Select(f => Convert.ToString(rows[0][f.Trim()])).ToArray();
            return true;
        }

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult result = service.GetDictionaryView(SmartClientSettings.ConnectionString, m_code, "", "", "", "");
            if (result.S)
            {
                result.D = LoadCached(Misc.UnPackData<DataSet>((byte[])result.D).Tables[0]);
            }
            return result;
        }

        public bool IsDownloadForced
        {
            get { return false; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(DataTable) };
        }

        public string GetSaveId()
        {
            return String.Format("{0}_dictionary", m_code);
        }

        public object LoadCached(object data)
        {
            m_data = (DataTable)data;
            return m_data;
        }
    }
}
