/*
 * Loads a native library at run time, binds its exports to static delegates and wraps version,
 * error-text and XML-data calls around them. LoadScannerLibrary must run first. Until it has bound
 * the delegates, the wrappers return -1, an empty string or false. All state is static and shared,
 * and m_delegatesInitialized stops a second load until CloseLibrary clears it. The version and XML
 * readers call the library in a loop, rebuilding the StringBuilder whenever the library reports
 * that the buffer is too small.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    public static class PaymentScanner
    {
        delegate long ApiInitDelegate(string path);
        delegate void HardwareBeepDelegate(int count);
        delegate int GetVersionDelegate(int bufSize, StringBuilder buffer, ref int realCount);
        delegate string GetErrorStrSDelegate(int errCode);
        delegate int GetApiDataDelegate(int bufSize, StringBuilder buffer, ref int realCount);
        delegate int GetXMLDataDelegate(int bufSize, StringBuilder buffer, ref int realCount);
        delegate void ApiDoneDelegate();

        /// <summary>
        /// Return codes compared below: success, and the code that asks the caller to retry with a
        /// larger buffer.
        /// </summary>
        private const int ErrorOk = 0;
        private const int ErrorSmallBuffer = 9;

        /// <summary>
        /// Set after any load that gets past LoadLibrary, even when ApiInit fails. Later calls then
        /// return 0 without loading again.
        /// </summary>
        static bool m_delegatesInitialized;

        static ApiInitDelegate ApiInit;
        static HardwareBeepDelegate HardwareBeep;
        static GetVersionDelegate GetVersion;
        static GetErrorStrSDelegate GetErrorStrS;
        static GetApiDataDelegate GetApiData;
        static GetXMLDataDelegate GetXMLData;
        static ApiDoneDelegate ApiDone;

        
        static void InitDelegates(IntPtr hLib)
        {
            ApiInit = GetDelegate<ApiInitDelegate>(hLib, "ApiInit");
            GetVersion = GetDelegate<GetVersionDelegate>(hLib, "GetVersion");
            GetErrorStrS = GetDelegate<GetErrorStrSDelegate>(hLib, "GetErrorStrS");
            HardwareBeep = GetDelegate<HardwareBeepDelegate>(hLib, "HardwareBeep");
            GetApiData = GetDelegate<GetApiDataDelegate>(hLib, "GetApiData");
            GetXMLData = GetDelegate<GetXMLDataDelegate>(hLib, "GetXMLData");
            ApiDone = GetDelegate<ApiDoneDelegate>(hLib, "ApiDone");
        }

        /// <summary>
        /// Загружаем Dll для распознования платежек
        /// </summary>
        /// <exception cref="FileNotFoundException"></exception>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long LoadScannerLibrary(string path)
        {
            if (!m_delegatesInitialized)
            {
                if (Misc.IsStringEmpty(path))
                    path = @"BPKnlApi.dll";

                // A zero handle means the library could not be loaded; this is reported as
                // FileNotFoundException carrying the path.
                IntPtr moduleHandle = ScanLib.LoadLibrary(path);
                if (moduleHandle == IntPtr.Zero)
                {
                    throw new FileNotFoundException("No library", path);
                }
                InitDelegates(moduleHandle);
                // The library receives the directory part of the path, not the file name.
                long result = ApiInit(Path.GetDirectoryName(path));
                if (result == ErrorOk)
                {
                    // One beep signals successful initialisation and three beeps signal an error;
                    // the error text is logged as well.
                    HardwareBeep(1);
                }
                else
                {
                    ClientLogger.Error(string.Format("Ошибка инициализации считывателя платежек. {0}", GetErrorStrS((int)result)));
                    HardwareBeep(3);
                }
                m_delegatesInitialized = true;
                return result;
            }
            // When the library is already loaded, the method returns 0, the same value as ErrorOk.
            return 0;
        }

        /// <summary>
        /// Получаем делегат для функции Dll
        /// </summary>
        /// <typeparam name="T">Тип делегата для функции</typeparam>
        /// <param name="hLib">Дескриптор Dll</param>
        /// <param name="functionName">Имя функции</param>
        /// <returns>Делегат для функции</returns>
        private static T GetDelegate<T>(IntPtr hLib, string functionName)
        {
            IntPtr addr = ScanLib.GetProcAddress(hLib, functionName);
            object functionDelegate = Marshal.GetDelegateForFunctionPointer(addr, typeof(T));
            return (T)functionDelegate;
        }

        /// <summary>
        /// Получаем ошибку по коду
        /// </summary>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public static string GetErrorMessage(int errCode)
        {
            // Negative codes are answered here without calling the library: -2 gives a
            // file-not-found text and every other negative code gives an initialisation-error
            // text. Non-negative codes go to the library, or yield an empty string if it was never
            // loaded.
            if (errCode < 0)
            {
                switch (errCode)
                {
                    case -2:
                        return "Файл библиотеки не найден";
                    default:
                        return "Ошибка инициализации библиотеки";
                }
            }
            return GetErrorStrS == null ? "" : GetErrorStrS(errCode);
        }

        /// <summary>
        /// Получаем версию Dll
        /// </summary>
        /// <param name="version">версия</param>
        /// <returns></returns>
        public static int GetLibVersion(ref string version)
        {
            if (GetVersion == null)
                return -1;


            // realCount is both the buffer size passed in and the length the library writes back.
            // For example, if the library answers 9 with realCount 700, the builder is recreated
            // with capacity 700 and the call is repeated.
            int realCount = 512;
            StringBuilder sb = new StringBuilder(realCount);
            int err;
            do
            {
                err = GetVersion(realCount, sb, ref realCount);
                // On a small-buffer reply the builder is grown to the size the library reported and
                // the call repeated until another code comes back.
                if (err == ErrorSmallBuffer)
                {
                    sb = new StringBuilder(realCount);
                }
            } while (err == ErrorSmallBuffer);
            if (err == ErrorOk)
            {
                // Only the first realCount characters reported by the library are taken.
                version = sb.ToString(0, realCount);
            }
            return err;
        }

        /// <summary>
        /// Получаем XML данные платежки
        /// </summary>
        /// <param name="xmlData">XML документ с распознанным текстом</param>
        /// <returns></returns>
        public static int GetPaymentXMLData(ref string xmlData)
        {
            if (GetXMLData == null)
                return -1;

            // The loop starts with a 10-character buffer. Whenever the library answers with the
            // small-buffer code, the reported length is doubled: a reported 300 gives a new
            // capacity of 600.
            int realCount = 10;
            int err;
            StringBuilder sb = new StringBuilder(realCount);
            bool needFlush = true;
            do
            {
                err = GetXMLData(realCount, sb, ref realCount);
                // при первом вызове очищаем внутрение буферы
                if (needFlush && err == ErrorOk && realCount == 0)
                {
                    // Only on the first empty success, GetApiData is called with a zero size. The
                    // code is then forced to small-buffer with realCount 1, so the next pass
                    // retries with capacity 2. A second empty success returns an empty string.
                    GetApiData(0, sb, ref realCount);
                    err = ErrorSmallBuffer;
                    realCount = 1;
                    needFlush = false;
                }
                if (err == ErrorSmallBuffer)
                {
                    realCount *= 2;
                    sb = new StringBuilder(realCount);
                }
            } while (err == ErrorSmallBuffer);
            if (err == ErrorOk)
            {
                xmlData = sb.ToString(0, realCount);
            }
            return err;
        }

        /// <summary>
        /// Выгружаем библиотеку
        /// </summary>
        /// <returns></returns>
        public static bool CloseLibrary()
        {
            // Returns false if the library was never loaded. Otherwise it calls ApiDone and clears
            // the flag so the next LoadScannerLibrary loads again; the delegate fields stay
            // assigned.
            if (ApiDone == null)
                return false;

            ApiDone();
            m_delegatesInitialized = false;
            return true;
        }
    }
}
