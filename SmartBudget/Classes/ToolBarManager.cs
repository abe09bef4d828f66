/*
 * Loads the toolbar description of one object from the service and turns its rows into tools on an
 * UltraToolbarsManager. GetFromWebService must run first: it unpacks the reply and keeps the first
 * table in m_tools, and BuildToolBar does nothing until that table exists. Building takes two
 * passes. The first pass creates one tool per row that has a parent, picking a button or a popup
 * type by whether other rows name it as their parent. The second pass places each created tool
 * either into its parent popup or onto the first toolbar.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Infragistics.Win.UltraWinToolbars;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Панель инструментов объекта: строки GET_DOC_MENU (GTB) становятся кнопками, Tag кнопки - ToolProps со
    /// строкой вызова плагина
    /// </summary>
    public class ToolBarManager : IGetable, ILoadResult
    {
        private readonly string m_objCode;
        private readonly bool m_forDocument;
        private readonly string m_link;
        private DataTable m_tools;

        private ToolBarManager(string objCode, bool forDocument, string link)
        {
            m_objCode = objCode;
            m_forDocument = forDocument;
            m_link = link;
        }

        public ServerResult LoadResult { get; set; }

        /// <summary>
        /// Менеджер панели инструментов объекта: списка документов (forDocument = false) или документа
        /// </summary>
        public static ToolBarManager PrepareToolBarManager(string objCode, bool forDocument, string link)
        {
            return new ToolBarManager(objCode, forDocument, link);
        }

        public ServerResult GetFromWebService(KSSmartService service)
        {
            // The two flag arguments are complementary strings: "0","1" for a document and "1","0"
            // for a document list.
            ServerQueryResult result = service.GetToolBar(SmartClientSettings.ConnectionString, m_objCode,
                m_forDocument ? "0" : "1", m_forDocument ? "1" : "0", m_link);
            if (!result.S)
            {
                ClientLogger.Error(String.Format("Ошибка получения панели инструментов {0}. {1}", m_objCode, result.L));
                return result;
            }
            DataSet ds = Misc.UnPackData<DataSet>((byte[])result.D);
            m_tools = ds.Tables.Count > 0 ? ds.Tables[0] : null;
            // On success D is replaced with the unpacked table, or with null when the data set has
            // no tables.
            result.D = m_tools;
            return result;
        }

        /// <summary>
        /// Кнопки верхнего уровня - на первую панель менеджера, остальные - в свои выпадающие меню; кнопка, которой
        /// нужны права, которых нет в objectAccess, недоступна
        /// </summary>
        public void BuildToolBar(UltraToolbarsManager utm, int objectAccess)
        {
            if (m_tools == null || utm.Toolbars.Count == 0)
            {
                return;
            }
            // A case-insensitive set of every parent code, so a tool becomes a popup exactly when
            // some row points to it as its parent.
            var parents = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (DataRow row in m_tools.Rows)
            {
                parents.Add(Convert.ToString(row["OBJ_PARENT_CODE"]));
            }
            var placed = new List<DataRow>();
            foreach (DataRow row in m_tools.Rows)
            {
                string key = Convert.ToString(row["OBJ_CODE"]);
                // Rows without a parent code are skipped entirely, and a key already present in
                // the manager is not added twice.
                if (row.IsNull("OBJ_PARENT_CODE") || utm.Tools.IndexOf(key) >= 0)
                {
                    continue;
                }
                string script = Convert.ToString(row["script"]);
                // A key that is not a parent gives Button, a parent with no script gives
                // MenuPopup, and a parent that also has a script gives ToolbarPopup.
                UToolsType type = !parents.Contains(key) ? UToolsType.Button : Misc.IsStringEmpty(script) ? UToolsType.MenuPopup : UToolsType.ToolbarPopup;
                ToolBase tool = UToolbarsBuilder.CreateToolBase(type, key, Convert.ToString(row["title"]), null);
                if (tool == null)
                {
                    continue;
                }
                // The access column is optional. A missing column or a null value gives mask 0,
                // which passes every check.
                int access = m_tools.Columns.Contains("access") && !row.IsNull("access") ? Convert.ToInt32(row["access"]) : 0;
                tool.Tag = new ToolProps(script, Convert.ToString(row["tool_code"]), access);
                // The tool is enabled only if objectAccess contains every bit of the required
                // mask. For example, access 6 with objectAccess 7 gives 6 & 7 = 6, so it is
                // enabled; with objectAccess 5 it gives 4, so it is disabled.
                tool.SharedProps.Enabled = (access & objectAccess) == access;
                utm.Tools.Add(tool);
                placed.Add(row);
            }
            // Placement runs after all tools exist, so a child whose row comes before its parent's
            // row still finds the parent popup.
            foreach (DataRow row in placed)
            {
                string parent = Convert.ToString(row["OBJ_PARENT_CODE"]);
                var items = new[] { Convert.ToString(row["OBJ_CODE"]) };
                if (utm.Tools.IndexOf(parent) >= 0)
                {
                    UToolbarsBuilder.FillPopup(utm, parent, items);
                }
                else
                {
                    // Parent codes that match no created tool put the item on the first toolbar.
                    UToolbarsBuilder.FillToolbar(utm, utm.Toolbars[0].Key, items);
                }
            }
        }
    }
}
