/*
 * Wraps the XCrypt10 signing control for data signing, certificate selection and URL calculation,
 * reaching it either as a COM object or through functions exported from XCrypt10.ocx. The
 * constructor tries to create the COM object. If that fails, it re-registers the control with
 * regsvr32 and tries once more. It then compares the version the exported Version function reports
 * with the COM object's version, and re-registers when the file's version is higher. Each public
 * instance method checks m_signer: with an object it calls the COM method, and with null it calls
 * the matching export. Errors while creating, registering or reading versions are logged, not
 * thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using XCRYPT10Lib;

namespace VALSANO.Web.SmartBudget.Classes
{
    public class CryptoApi
    {
        [DllImport("XCrypt10.ocx", EntryPoint = "Version")]
        static extern string Version();
        [DllImport("XCrypt10.ocx", EntryPoint = "CPGetSignature")]
        static extern string CPGetSignature(string Data, string Signer, int Provider);
        [DllImport("XCrypt10.ocx", EntryPoint = "SelectCertificate")]
        static extern string SelectCertificate(string SignerName);
        [DllImport("XCrypt10.ocx", EntryPoint = "CalcURL")]
        static extern string CalcURL(string url, string signerName);
        /// <summary>
        /// Set only in the constructor; null means the COM object could not be created even after
        /// registration, which switches the instance methods to the DllImport exports.
        /// </summary>
        readonly XCrypt10Class m_signer = null;

        public CryptoApi()
        {
            m_signer = GetSignClass();
            if (m_signer != null)
            {
                ClientLogger.Warn("Создали крипто-объект.");
                CheckVersion();
                // On this path the control is registered again only if CheckVersion finds a newer
                // file.
                return;
            }
            // Unregistering and registering the control is the single retry; if creation still
            // fails, m_signer stays null for the life of this instance.
            RegisterDll();
            m_signer = GetSignClass();
            if (m_signer != null)
            {
                ClientLogger.Warn("Создали крипто-объект со второй попытки.");
            }
            // Runs even when m_signer is null; a missing object then counts as version 0,0,0,0 in
            // the comparison.
            CheckVersion();
        }
        /// <summary> Получение экземпляра объекта подписывания </summary>
        private static XCrypt10Class GetSignClass()
        {
            try
            {
                return new XCrypt10Class();
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка создания крипто-объекта. ", exc);
                return null;
            }
        }
        /// <summary> Регистрация dll в системе </summary>
        private static void RegisterDll()
        {
            try
            {
                // The control is looked for first next to the executable, then in the ClickOnce
                // data directory; if neither holds the file, nothing is registered.
                string xCrypt = Path.Combine(Application.StartupPath, "xcrypt10.ocx");

                if (!File.Exists(xCrypt))
                {
                    ClientLogger.Error(string.Format("Файл xcrypt не найден в StartupPath: [{0}]", xCrypt));
                    if (System.Deployment.Application.ApplicationDeployment.CurrentDeployment != null)
                    {
                        xCrypt = Path.Combine(System.Deployment.Application.ApplicationDeployment.CurrentDeployment.DataDirectory, "xcrypt10.ocx");
                    }
                    if (!File.Exists(xCrypt))
                    {
                        ClientLogger.Error(string.Format("Файл xcrypt не найден в DataDirectory: [{0}]", xCrypt));
                        return;
                    }
                }
                // /u - анрегистрировать
                Process process = new Process { StartInfo = { FileName = "regsvr32.exe", Arguments = string.Format(@"/u /s ""{0}""", xCrypt) } };
                // The /u /s run must finish before the same Process object is reused for
                // registration, which is why WaitForExit comes before ExitCode is read.
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    // A control that was never registered can't be unregistered: registration still goes on.
                    ClientLogger.Error(string.Format("При дерегистрации regsvr32 вернул код {0}", process.ExitCode));
                }
                // Only the arguments change for the second run; /s keeps regsvr32 from showing its
                // message boxes.
                process.StartInfo.Arguments = string.Format(@"/s ""{0}""", xCrypt);
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    ClientLogger.Error(string.Format("При регистрации regsvr32 вернул код {0}", process.ExitCode));
                    return;
                }
            }
            catch (Exception exc)
            {
                // Failures are only logged, so the constructor carries on and its next
                // GetSignClass call may still return null.
                ClientLogger.Error("Ошибка регистрации DLL подписывания. ", exc);
            }
        }
        /// <summary>Добавление подписи к данным</summary>
        /// <param name="data">Данные</param>
        /// <param name="signer">Имя подписчика</param>
        /// <param name="provider">Провайдер</param>
        public string GetSignature(string data, string signer, int provider)
        {
            // The provider is cast to short on both paths, so the export, which takes an int, also
            // gets the truncated value: 70000 arrives as 4464 (70000 − 65536).
            return m_signer == null
                        ? CPGetSignature(data, signer, (short)provider)
                        : m_signer.CPGetSignature(data, signer, (short)provider);
        }

        /// <summary>Выбор сертификата</summary>
        /// <param name="filterStr">Фильтр для выбора сертиф-в</param>
        /// <param name="signerName">Имя подписчика</param>
        public string SelCertificate(string filterStr, string signerName)
        {
            // The export takes no filter argument, so filterStr is ignored on this path.
            if (m_signer == null)
                return SelectCertificate(signerName);
            // SetFilter logs and swallows its own errors, so certificate selection goes ahead even
            // when setting the filter fails.
            SetFilter(filterStr);
            return m_signer.SelectCertificate(signerName);
        }

        private void SetFilter(string filterStr)
        {
            try
            {
                if (m_signer != null)
                    m_signer.SetFilter(filterStr);
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка SetFilter. ", exc);
            }
        }

        public string CalculateURL(string url, string signerName)
        {
            // The COM method takes a third argument, fixed at 1 here; the export has no such
            // parameter.
            if (m_signer == null)
                return CalcURL(url, signerName);
            return m_signer.CalcURL(url, signerName, (short)1);
        }


        /// <summary> Проверка версий библиотеки </summary>
        private void CheckVersion()
        {
            VersionData newVersion;
            try
            {
                // Version() is the export from the ocx file named in DllImport, while
                // m_signer.Version() comes from the created object; if the file's version can't be
                // read, nothing is re-registered.
                newVersion = new VersionData(Version(), ',');
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка получения новой версии XCrypt. ", exc);
                return;
            }
            VersionData curVersion;
            try
            {
                curVersion = m_signer == null ? new VersionData("0,0,0,0", ',') : new VersionData(m_signer.Version(), ',');
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка получения версии текущей dll. ", exc);
                curVersion = new VersionData("0,0,0,0", ',');
            }
            // Re-registration does not replace m_signer, which is readonly and keeps the object
            // created earlier.
            if (newVersion > curVersion)
                RegisterDll();
        }

        public static string GetVersion()
        {
            try
            {
                // Uses only the export, so it needs no COM object; any failure yields an empty
                // string.
                return Version();
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка получения версии dll подписывания. ", exc);
                return "";
            }
        }
    }
}
