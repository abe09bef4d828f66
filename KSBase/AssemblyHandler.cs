/*
 * Locates plugins and toolbar images in assemblies next to the application executable. A call
 * string such as "Reports.Export" names a file (Reports.dll or Reports.exe) and a type in the
 * VALSANO.Web.SmartBudget.Plugins namespace, which is loaded with Assembly.LoadFrom and
 * instantiated as an IPluginInterface. Icon lookup tries KSResources.dll, then the plugin's .dll
 * and .exe, matching embedded resource names by suffix. Images found by file path are kept in a
 * lazily created static Hashtable keyed by path and icon name. Failures are logged through
 * ClientLogger and turn into null or a bundled warning image rather than exceptions.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.KSBase
{
    public static class AssemblyHandler
    {
        /// <summary>
        /// Fixed Russian culture for lowercasing cache keys and icon names, so the result does not
        /// depend on the user's regional settings.
        /// </summary>
        private static readonly System.Globalization.CultureInfo ru_culture = new System.Globalization.CultureInfo("ru");

        #region Загрузка плагинов

        /// <summary>
        /// Метод, определяющий нестандартный способ вызова кнопки. Данная функция может определять любая программная сборка,
        /// являющееся плагином данной информационной системы. Главное учесть то, что данную функцию вызывает клиентская
        /// часть системы. Внесение изменений в интерфейсы клиентской части может приветси к неработоспособности системы.
        /// </summary>
        /// <param name="callStr">Строка вызова плагина</param>
        /// <returns>Интерфейс кнопки (метод, класс)</returns>
        public static IPluginInterface GetPluginInterface(string callStr)
        {
            // Empty input and input without a dot are logged and return null before any file is
            // touched.
            if (Misc.IsStringEmpty(callStr))
            {
                ClientLogger.Error("Пустая строка вызова плагина");
                return null;
            }
            if (callStr.IndexOf('.') == -1)
            {
                ClientLogger.Error(string.Format("Неверная строка вызова плагина. {0}", callStr));
                return null;
            }
            // Only the first two segments are used: "Reports.Export.X" still loads Reports.* and
            // type Export.
            string[] callInfo = callStr.Split('.');
            IPluginInterface plugin = null;
            try
            {
                // Проверяем наличие dll'ки в папке приложения
                if (File.Exists(String.Format("{0}{1}{2}.dll", Application.StartupPath, Path.DirectorySeparatorChar, callInfo[0])))
                {
                    // The two files are checked independently; when both exist the .exe result,
                    // even a null one, replaces the .dll one, and when neither exists null is
                    // returned with no log entry.
                    plugin = GetPluginInterface(String.Format("{0}{1}{2}.dll", Application.StartupPath, Path.DirectorySeparatorChar, callInfo[0]), callInfo[1]);
                }
                // Проверяем наличие exe-файла в папке приложения
                if (File.Exists(String.Format("{0}{1}{2}.exe", Application.StartupPath, Path.DirectorySeparatorChar, callInfo[0])))
                {
                    plugin = GetPluginInterface(String.Format("{0}{1}{2}.exe", Application.StartupPath, Path.DirectorySeparatorChar, callInfo[0]), callInfo[1]);
                }
            }
            catch (Exception exc)
            {
                // Catches what the two-argument overload lets through, such as an exception thrown
                // by a plugin constructor inside Activator.CreateInstance.
                ClientLogger.Error("Ошибка при загрузки плагина", exc);
            }
            return plugin;
        }

        /// <summary>
        /// Loads the given file and creates an instance of type
        /// VALSANO.Web.SmartBudget.Plugins.&lt;pluginName&gt; by its parameterless constructor;
        /// every failure is logged and returns null.
        /// </summary>
        public static IPluginInterface GetPluginInterface(string pluginFile, string pluginName)
        {
            if (!File.Exists(pluginFile))
            {
                ClientLogger.Error(string.Format("Не удалось найти файл плагина {0}.", pluginFile));
                return null;
            }
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(pluginFile);
            }
            catch (Exception exc)
            {
                ClientLogger.Error(string.Format("Не удалось загрузить файл плагина {0}", pluginFile), exc);
                return null;
            }
            if (assembly == null) return null;
            Type pluginType;
            try
            {
                // The type lookup ignores case and returns null instead of throwing when the type
                // is absent, so "export" also finds Plugins.Export.
                pluginType = assembly.GetType(string.Format("VALSANO.Web.SmartBudget.Plugins.{0}", pluginName), false, true);
            }
            catch (Exception exc)
            {
                ClientLogger.Error(string.Format("Не удалось получить интерфейс плагина {0}", pluginName), exc);
                return null;
            }
            if (pluginType == null)
            {
                ClientLogger.Error(string.Format("Не удалось получить интерфейс плагина {0} в {1}.", pluginName, pluginFile));
                return null;
            }
            // Needs a public parameterless constructor; the as-cast gives null for a type that
            // does not implement IPluginInterface, while constructor exceptions propagate to the
            // caller.
            var plugin = Activator.CreateInstance(pluginType) as IPluginInterface;
            if (plugin == null)
            {
                ClientLogger.Error(string.Format("Не удалось привести плагин {0} в {1} к базовому типу", pluginName, pluginFile));
                return null;
            }
            return plugin;
        }

        /// <summary>
        /// получает указанную иконку для панели кнопок
        /// </summary>
        /// <param name="scriptToExecute">формат - <тип.[сборка.]метод_> или <ExeFile.Exe.метод></param>
        /// <param name="toolIcon">Имя иконки (файла пиктограммы) в формате unload_b1 без размера</param>
        public static Image GetToolIcon(string scriptToExecute, string toolIcon)
        {
            // Failure paths in this method return the warning image instead of null.
            if (Misc.IsStringEmpty(scriptToExecute) || Misc.IsStringEmpty(toolIcon))
            {
                ClientLogger.Warn(string.Format("Невозможно получить иконку кнопки. Не задан плагин для выполнения или код картинки. [{0}, {1}]", scriptToExecute, toolIcon));
                return GetDefaultImage();
            }

            string callMethod;
            // A null callMethod from ExtractPluginArguments is treated as missing call attributes.
            Utils.ExtractPluginArguments(scriptToExecute, out callMethod);
            if (callMethod == null)
            {
                ClientLogger.Error(string.Format("Не заданы атрибуты вызова плагина {0}", scriptToExecute));
                return GetDefaultImage();
            }

            string[] toolMethod = callMethod.Split('.');
            // One segment marks a built-in button, so the icon is searched, uncached, in the
            // assembly that called GetToolIcon; two segments such as "Reports.Export" use
            // "Reports" as the plugin file name; three or more are rejected.
            if (toolMethod.Length == 1)
            {
                // Системная кнопка, иконка находится в вызывающей библиотеке
                Image ico = GetIconFromAssembly(Assembly.GetCallingAssembly(), toolIcon);
                if (ico == null) return GetDefaultImage();
                return ico;
            }
            if (toolMethod.Length != 2)
            {
                ClientLogger.Error(string.Format("Неверный формат строки вызова плагина {0}", callMethod));
                return GetDefaultImage();
            }
            // Название сборки плагина
            string pluginName = toolMethod[0];

            // Search order is KSResources.dll, then the plugin .dll, then the plugin .exe, and the
            // first hit wins; a missing file logs an error inside GetIconFromAssembly and the
            // search goes on.
            Image icon = GetIconFromAssembly(String.Format("{0}{1}KSResources.dll", Application.StartupPath, Path.DirectorySeparatorChar), toolIcon);
            if (icon != null)
            {
                return icon;
            }
            icon = GetIconFromAssembly(String.Format("{0}{1}{2}.dll", Application.StartupPath, Path.DirectorySeparatorChar, pluginName), toolIcon);
            if (icon != null)
            {
                return icon;
            }
            icon = GetIconFromAssembly(String.Format("{0}{1}{2}.exe", Application.StartupPath, Path.DirectorySeparatorChar, pluginName), toolIcon);
            if (icon != null)
            {
                return icon;
            }
            // Если так ничего и не нашли то выплевываем ошибку
            ClientLogger.Error(string.Format("Не удалось найти иконку {0} для плагина {1}", toolIcon, scriptToExecute));
            return GetDefaultImage();
        }

        /// <summary>
        /// Created on first PutImageMemCache; maps a lowercased "path##icon" key to an Image and is
        /// never cleared, so cached images stay for the life of the process.
        /// </summary>
        private static Hashtable m_imageCache;

        /// <summary>
        /// попытка получить иконку из кэша
        /// </summary>
        private static Image GetImageMemCache(string assemlyPath, string toolIcon)
        {
            if (m_imageCache == null)
            {
                return null;
            }

            // Lowercasing makes the key case-insensitive: C:\App\KSResources.dll with Unload_b1
            // becomes c:\app\ksresources.dll##unload_b1.
            string key = string.Format("{0}##{1}", assemlyPath, toolIcon).ToLower(ru_culture);
            return m_imageCache[key] as Image;
        }

        /// <summary>
        /// сохраняет иконку в кэш
        /// </summary>
        private static void PutImageMemCache(string assemlyPath, string toolIcon, Image img)
        {
            if (m_imageCache == null)
            {
                m_imageCache = new Hashtable();
            }

            string key = string.Format("{0}##{1}", assemlyPath, toolIcon).ToLower(ru_culture);
            m_imageCache[key] = img;
        }

        /// <summary>
        /// Consults the cache first, loads the assembly only on a miss, and caches only found
        /// images, so a missing icon reloads and rescans the assembly on every call; any exception,
        /// such as a nonexistent file, is logged and yields null.
        /// </summary>
        private static Image GetIconFromAssembly(string assemlyPath, string toolIcon)
        {
            try
            {
                // смотрим в кэше
                Image ico = GetImageMemCache(assemlyPath, toolIcon);
                if (ico != null)
                {
                    return ico;
                }

                // открываем файл
                Assembly assembly = Assembly.LoadFrom(assemlyPath);
                // ищем в нем иконку
                ico = GetIconFromAssembly(assembly, toolIcon);

                if (ico != null)
                {
                    // иконку нашли и положили в кэш
                    PutImageMemCache(assemlyPath, toolIcon, ico);
                }

                return ico;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка при получении иконки {0} из {1}", toolIcon, assemlyPath), ex);
                return null;
            }
        }

        // Получение иконки в переданной сборке
        private static Image GetIconFromAssembly(Assembly assembly, string iconName)
        {
            // Проверяем параметры
            if (assembly == null || Misc.IsStringEmpty(iconName)) return null;
            // Если название иконки без расширения -- дополняем расширением
            string iconFileName = iconName;
            // An extensionless name is lowercased and given .gif, so "Unload_b1" matches a
            // resource ending in ".unload_b1.gif"; a name that already has an extension keeps its
            // case.
            if (!iconFileName.Contains("."))
                iconFileName = String.Format("{0}.gif", iconFileName.ToLower(ru_culture));
            // Поиск в ресурсах
            foreach (string resName in assembly.GetManifestResourceNames())
            {
                // Case-sensitive suffix match with a leading dot, taking the first matching
                // resource in manifest order.
                if (resName.EndsWith(String.Format(".{0}", iconFileName)))
                {
                    return Image.FromStream(assembly.GetManifestResourceStream(resName));
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetIconFromAssembly, the name is used exactly as given with no .gif added,
        /// nothing is cached, and a miss returns the warning image instead of null.
        /// </summary>
        public static Image GetImageFromAssembly(Assembly assembly, string imageName)
        {
            if (assembly == null || String.IsNullOrEmpty(imageName))
            {
                ClientLogger.Error("Не инициализирована сборка или название картинки которую необходимо получить");
                return GetDefaultImage();
            }
            // Поиск в ресурсах
            foreach (string resName in assembly.GetManifestResourceNames())
            {
                if (resName.EndsWith(String.Format(".{0}", imageName)))
                {
                    return Image.FromStream(assembly.GetManifestResourceStream(resName));
                }
            }
            // Ничего не нашли
            ClientLogger.Error(String.Format("Запрашиваемая картинка [{0}] в сборке [{1}] не найдена", imageName, assembly.FullName));
            return GetDefaultImage();
        }

        /// <summary>
        /// Decodes the embedded warning picture again on every call, so each caller gets a new
        /// Image instance.
        /// </summary>
        private static Image GetDefaultImage()
        {
            return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("KSBase.images.toolbar.large.warning.png"), true);
        }

        /// <summary>
        /// Возвращает картинку из файла KSResources.dll либо из сборки, вызывающей подпрограммы
        /// </summary>
        /// <param name="imageName">Имя картинки</param>
        /// <returns>Картинка</returns>
        public static Image GetImage(string imageName)
        {
            // Goes through the cached path lookup for KSResources.dll, then scans the calling
            // assembly without caching; returns null, not the warning image, when neither has the
            // picture.
            Image image = GetIconFromAssembly(String.Format("{0}{1}KSResources.dll", Application.StartupPath, Path.DirectorySeparatorChar), imageName);
            if (image != null) return image;
            // не получилось получить из KSResources, попробуем из вызывающей сборки
            return GetIconFromAssembly(Assembly.GetCallingAssembly(), imageName);
        }

        #endregion
    }
}
