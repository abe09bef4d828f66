/*
 * Static helpers for the client: parsing and running plugin calls bound to toolbar tools,
 * launching files and documents, building file names, starting background workers, and setting tab
 * order by screen position. A plugin call starts in ExecutePlugin with a toolbar manager, which
 * reads the tool's Tag. It then passes to ExecutePlugin with a call string, which splits the text
 * into lines, parses each with ExtractPluginArguments and resolves the plugin's declared
 * parameters through the caller's resolver. BuildTabOrder collects controls recursively and sorts
 * them with TabOrderComparer.
 */
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

namespace VALSANO.Web.SmartBudget.KSBase
{
    public static class Utils
    {
        /// <summary>
        /// True on the Windows NT platform, and false on Unix and any other platform
        /// Environment.OSVersion reports.
        /// </summary>
        public static bool IsNtFamily
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT;                
            }
            
        }
        
        /// <summary>
        /// Splits a call such as "Name(arg1, 'a,b')" into the plugin key, returned through
        /// pluginString, and the argument strings. Without a '(' after the first character, the
        /// trimmed text is the key and the result is null. With one, the key is the text before it,
        /// trailing spaces included, and the arguments are split by the regex below.
        /// </summary>
        public static string[] ExtractPluginArguments(string pluginCallStr, out string pluginString)
        {
            //trim
            pluginString = pluginCallStr.Trim();
            if (Misc.IsStringEmpty(pluginString))
            {
                return null;
            }
            string[] items = null;
            
            int paramsPos = pluginString.IndexOf('(');
            if (paramsPos > 0)
            {
                string strWithParams = pluginString.Substring(paramsPos).TrimStart('(');
                // Only the first '(' opens the list, and trailing ')' characters close it;
                // everything between them is treated as argument text.
                string strParams = strWithParams.TrimEnd(')');


                try
                {
                    // Each match is one argument plus its trailing comma. An argument is a run of
                    // characters other than quote and comma, or single-quoted text in which commas
                    // and backslash-escaped quotes are kept. Example: "'a,b', c" gives the matches
                    // "'a,b'," and " c", then an empty match at the end.
                    Regex r = new Regex(@"(([^\',]|(\'([^\'\\]|(\\\'))*\'))*(?:\,|$))");
                    Match match = r.Match(strParams);

                    items = new string[0];
                    while (match.Success)
                    {
                        string item = match.ToString();

                        if (!Misc.IsStringEmpty(item))
                        {
                            // Trimming strips the spaces, the opening quote and the separating
                            // comma, and the check below drops a closing quote, so "'a,b',"
                            // becomes a,b; each \' inside then becomes a plain quote.
                            item = item.Trim().TrimStart('\'').TrimEnd(',');
                            if (item.Length > 0)
                            {
                                if (item.LastIndexOf('\'') == item.Length - 1)
                                {
                                    item = item.Substring(0, item.Length - 1);
                                }
                                item = item.Replace("\\'", "'");
                            }

                            // The array grows by one per argument, keeping the arguments in call
                            // order.
                            Array.Resize(ref items, items.Length + 1);
                            items[items.Length-1] = item;
                        }
                        match = match.NextMatch();
                    }
                }
                catch (ArgumentException ex)
                {
                    ClientLogger.Error(
                        string.Format("Ошибка при разборе аргументов вызова регэкспом [{0}]", strParams), ex);
                }
                // The key is cut to the text before the first '(' even when parsing failed and was
                // logged.
                pluginString = pluginString.Substring(0, paramsPos);
            }
            return items;
        }

		/// <summary>
		/// Inserts the current time, as a Windows file time (100-nanosecond intervals since 1601
		/// UTC), before the last extension. Example: "report.xlsx" becomes
		/// "report_&lt;time&gt;.xlsx", "a.tar.gz" becomes "a.tar_&lt;time&gt;.gz", and a name
		/// without a dot just gets "_&lt;time&gt;" appended.
		/// </summary>
		public static string GetUtcAppendedFileName(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("fileName", "Строка с именем файла не инициализирована");
			}

			int extStartIndex = fileName.LastIndexOf('.');
			if (extStartIndex == -1)
			{
				// Нет раширения у имени файла
				return string.Format("{0}_{1}", fileName, DateTime.Now.ToFileTimeUtc());
			}
			else
			{
				string baseName = fileName.Substring(0, extStartIndex);
				string ext = extStartIndex < fileName.Length ? fileName.Substring(extStartIndex + 1) : string.Empty;
				return string.Format("{0}_{1}.{2}", baseName, DateTime.Now.ToFileTimeUtc(), ext);
			}
		}

        /// <summary>
        /// Returns a new array without empty entries and entries starting with '-', keeping the
        /// original order; for example {"a", "-b", "c"} gives {"a", "c"}.
        /// </summary>
        public static string[] FilterNegativeLinks(string[] links)
        {
            if (links == null)
            {
                return null;
            }
            List<string> ret = new List<string>();
            foreach (var link in links)
            {
                if (!Misc.IsStringEmpty(link) && !link.StartsWith("-"))
                {
                    ret.Add(link);
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Returns true as soon as any non-empty entry starts with '-'; an empty array gives false.
        /// </summary>
        public static bool HasNegativeLinks(string[] links)
        {
            foreach (var link in links)
            {
                if (!Misc.IsStringEmpty(link) && link.StartsWith("-"))
                {
                    return true;
                }
            }
            return false;
        }

        public static BackgroundWorker StartToWork(DoWorkEventHandler workHandler, RunWorkerCompletedEventHandler completeHandler)
        {
            return StartToWork(workHandler, null, completeHandler, null);
        }

        public static BackgroundWorker StartToWork(DoWorkEventHandler workHandler, RunWorkerCompletedEventHandler completeHandler, object passValue)
        {
            return StartToWork(workHandler, null, completeHandler, passValue);
        }

        /// <summary>
        /// The handlers are subscribed before RunWorkerAsync, so no event can fire before its
        /// handler is attached, and the worker is already running when it is returned. passValue
        /// arrives as DoWorkEventArgs.Argument. Progress reporting is on only when a progress
        /// handler is given, and cancellation is always allowed, so the caller can call CancelAsync
        /// on the returned worker.
        /// </summary>
        public static BackgroundWorker StartToWork(DoWorkEventHandler workHandler, ProgressChangedEventHandler progressHandler, RunWorkerCompletedEventHandler completeHandler, object passValue)
        {            
            var worker = new BackgroundWorker
                             {
                                 WorkerSupportsCancellation = true //Кнопка Отмена!
                             };            
            worker.DoWork += workHandler;
            if (progressHandler != null)
            {
                worker.ProgressChanged += progressHandler;
                worker.WorkerReportsProgress = true;
            }                
            worker.RunWorkerCompleted += completeHandler;
            worker.RunWorkerAsync(passValue);
            return worker;
        }

        /// <summary>
        /// Starts the executable named below with path as its argument. If it cannot start, the
        /// error is logged and shown together with errorMessage, and nothing is thrown.
        /// </summary>
        public static void ShowDocument(string errorMessage, string path)
        {
		    try
			{
				System.Diagnostics.Process.Start("iexplore.exe", path);
			}
			catch (Exception ex)
			{
				ClientLogger.Error(errorMessage, ex);
				MessageBox.Show(String.Format("{0} {1}", errorMessage, ex.Message),
										"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
        }

        /// <summary>
        /// Opens the file with the program associated with it, and handles a failure the same way
        /// ShowDocument does.
        /// </summary>
        public static void OpenFile(string errorMessage, string path)
        {
            try
            {
                // Mono не открывает документ по пути (Access denied): его открывает программа рабочего стола
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    System.Diagnostics.Process.Start("xdg-open", String.Format("\"{0}\"", path));
                else
                    System.Diagnostics.Process.Start(path);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(errorMessage, ex);
                MessageBox.Show(String.Format("{0} {1}", errorMessage, ex.Message),
                                        "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns a path in the temp folder that has baseName's extension and did not exist when
        /// checked; only the extension of baseName is used, and the file is not created.
        /// GetTempFileName creates an empty file, so that file is deleted before its extension is
        /// swapped. The loop retries while a file with the new extension already exists.
        /// </summary>
        public static string GetUniqueFileName(string baseName)
        {
            string fileName;
            do
            {
                fileName = Path.GetTempFileName();
                File.Delete(fileName);
                fileName = Path.ChangeExtension(fileName, Path.GetExtension(baseName));
            } while (File.Exists(fileName));
            return fileName;
        }

        /// <summary>
        /// Appends, depth first and in parent collection order, every descendant that can take
        /// focus, is visible and has a non-zero size. A control that fails this test is neither
        /// added nor searched, so its children are never collected.
        /// </summary>
        private static void GetAllTabableControls(Control control, ICollection<Control> allControls)
        {
            if (!control.HasChildren)
            {
                return;
            }
            Control.ControlCollection controls = control.Controls;
            for (int i = 0; i < controls.Count; i++)
            {
                Control curControl = controls[i];
                if (curControl.CanSelect && curControl.Visible && curControl.Width != 0 && curControl.Height != 0)
                {
                    allControls.Add(curControl);
                    GetAllTabableControls(curControl, allControls);
                }
            }
        }

        /// <summary>
        /// Gives the collected controls TabIndex values 0, 1, 2 and so on, in top-to-bottom and
        /// then left-to-right order, across all nesting levels at once. Top and Left are relative
        /// to each control's own parent, so controls in different containers are ordered by their
        /// local positions. List.Sort is unstable, so controls at the same position may end up in
        /// any order.
        /// </summary>
        public static void BuildTabOrder(Control form)
        {
            TabOrderComparer comparer = new TabOrderComparer();

            List<Control> selectedIndexControls = new List<Control>();
            GetAllTabableControls(form, selectedIndexControls);
            selectedIndexControls.Sort(comparer);
            for (int i = 0; i < selectedIndexControls.Count; ++i)
            {
                selectedIndexControls[i].TabIndex = i;
            }
        }
        
        /// <summary>
        /// Runs each non-empty line of pluginCallStr as a separate plugin call, in order, and
        /// returns the result of the last call. A line whose plugin is not found stops everything
        /// and returns null, even if earlier lines ran. An exception while resolving or executing
        /// shows and logs the error and stops the loop, which then returns the result of the last
        /// line that succeeded, or null.
        /// </summary>
        public static object ExecutePlugin(string pluginCallStr, string pressedToolKey, ArgumentResolverHandler argResolver)
        {
            if (argResolver == null)
            {
                throw new ArgumentNullException("argResolver", "Невозможно вызвать плагин без преобразователя аргументов");
            }
           
            object objres = null;

            string[] pluginStrings = pluginCallStr.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pluginString in pluginStrings)
            {
                string strPluginKey;
                string[] callParams = ExtractPluginArguments(pluginString, out strPluginKey);
                IPluginInterface plugin = AssemblyHandler.GetPluginInterface(strPluginKey);

                ClientLogger.Debug(string.Format("Получение интерфейса плагина [{0}].", strPluginKey));
                
                if (plugin == null)
                {
                    ClientLogger.Error(string.Format("Интерфейс не найден [{0}].", strPluginKey));
                    return null;
                }

                try
                {
                    // The parameter list is read from the plugin type's CallParametersAttribute,
                    // whatever other attributes it carries. A type without it throws
                    // IndexOutOfRangeException, which the catch below handles.
                    object[] att = plugin.GetType().GetCustomAttributes(typeof(CallParametersAttribute), false);
                    var attr = att[0] as CallParametersAttribute;
                    if (attr == null)
                    {
                        MessageBox.Show("Ошибка получения параметров модуля.",
                                        "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        ClientLogger.Error(string.Format("Ошибка получения параметров модуля (CallParametersAttribute == null) [{0}].", 
                            strPluginKey));
                        return null;
                    }
                    // MethodParams is a comma-separated list of aliases. Each trimmed alias goes
                    // to the resolver together with the pressed tool key and the parsed call
                    // arguments, and the results become the Execute arguments in the same order.
                    // Example: "grid, key" with callParams {"5"} makes two resolver calls, one for
                    // "grid" and one for "key".
                    string[] aliases = attr.MethodParams.Split(',');
                    object[] mtdParams = new object[aliases.Length];
                    for (int i = 0; i < aliases.Length; ++i)
                    {
                        mtdParams[i] = argResolver(aliases[i].Trim(), pressedToolKey, callParams);
                    }

                    ClientLogger.Debug(string.Format("Вызов плагина [{0}]", strPluginKey));
                    objres = plugin.Execute(mtdParams);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка вызова модуля.",
                                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ClientLogger.Error(string.Format("Ошибка вызова модуля [{0}].", pluginString), ex);
                    break;
                }
            }
            return objres;
        }


        /// <summary>
        /// Maps an index in the grid's data source list to that row's index in the grid, or -1 when
        /// the grid returns no row for it.
        /// </summary>
        public static int GetRowIndexByListIndex(UltraGridBase grid, int listIndex)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid", "Не указан грид.");
            }
            UltraGridRow row = grid.Rows.GetRowWithListIndex(listIndex);
            return row == null ? -1 : row.Index;
        }

        /// <summary>
        /// Runs the plugin call text stored in the Tag of the tool keyed toolKey, passing toolKey
        /// on as the pressed tool. A null manager, an unknown key or an empty Tag is logged and
        /// shown to the user, while a disabled tool is only logged at debug level. Each of these
        /// cases returns null.
        /// </summary>
        public static object ExecutePlugin(UltraToolbarsManager ultraToolbarsManager, string toolKey, 
            ArgumentResolverHandler argResolver)
        {
            if (ultraToolbarsManager == null)
            {
                ClientLogger.Error("Ошибка вызова модуля. Не задан toolbar");
                MessageBox.Show("Ошибка вызова модуля.",
                                "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            if (ultraToolbarsManager.Tools.IndexOf(toolKey) < 0)
            {
                ClientLogger.Error(string.Format("Ошибка вызова модуля. Не найдена кнопка {0}", toolKey));
                MessageBox.Show("Ошибка вызова модуля.",
                                "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            var tool = ultraToolbarsManager.Tools[toolKey];
            if (tool != null && !tool.EnabledResolved)
            {
                ClientLogger.Debug(string.Format("Плагин выполнить невозможно - кнопка {0} заблокирована.", tool.Key));
                return null;
            }

            if (Misc.IsStringEmpty(tool.Tag))
            {
                ClientLogger.Error("Ошибка вызова модуля.Не определен вызываемый плагин");
                MessageBox.Show("Ошибка вызова модуля.",
                                "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            return ExecutePlugin(tool.Tag.ToString(), toolKey, argResolver);
        }
    }

    #region TabOrderComparer
    
    /// <summary>
    /// Orders controls by Top and then by Left, so the earlier one is higher up or, on the same
    /// line, further left. Null sorts before any control, and two nulls or two controls at the same
    /// position compare equal.
    /// </summary>
    public class TabOrderComparer : IComparer<Control>
    {
        public int Compare(Control x, Control y)
        {
            if (x == y)
                return 0;

            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }

            if (y == null)
                return 1;

            if (x.Top < y.Top)
                return -1;
            if (x.Top > y.Top)
                return 1;

            if (x.Left < y.Left)
                return -1;
            if (x.Left > y.Left)
                return 1;

            return 0;
        }
    }

    #endregion
}
