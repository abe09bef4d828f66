/*
 * Opens the local files behind the selected documents. PluginUtils.GetListFieldsValues matches the
 * links to list rows and returns the file_name value of each match. Files that are missing are
 * logged and skipped, and the rest are opened one by one through Utils.OpenFile.
 */
using System;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using System.IO;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.DocumentClasses;


namespace VALSANO.Web.SmartBudget.Plugins
{
    public class ViewOfflineDocBase
    {
        protected static Object Exec(string selectedLinks, DocumentList docList)
        {
            // An empty selection ends the command silently, without the notice the other plugins
            // show.
            if (Misc.IsStringEmpty(selectedLinks)) return null;
           
            string[] links = selectedLinks.Split(',');

            string[][] list_of_fields_values = PluginUtils.GetListFieldsValues(docList, links, new string[] { "file_name" });

            // GetListFieldsValues returns null when it caught an error. It also walks the list
            // rows in order after sorting links in place, so files open in row order and not in
            // the order they were selected.
            if (list_of_fields_values == null) return null;

            foreach (string[] file_name_ar in list_of_fields_values)
            {
                if (file_name_ar.Length < 1) continue;

                if (!File.Exists(file_name_ar[0]))
                {
                    ClientLogger.Error(string.Format("Файл {0} не найден.", file_name_ar[0]));
                    continue;
                }

                Utils.OpenFile("Ошибка просмотра файла.", file_name_ar[0]);
            }
            return null;
        }
    }
}
