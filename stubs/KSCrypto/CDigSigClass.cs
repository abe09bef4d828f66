// Stand-in for the crypto component KSCrypto (COM, CDigSigClass), which can't be had here: signing and checking of
// offline files with a certificate of the user's store (CurrentUser\My) that has its private key (Certificates.cs,
// shared with XCrypt10), through SignedCms. The signed file path + ".p7s" holds the PKCS#7 signature with the file's
// content inside it: the caller deletes the source file after signing and signs the .p7s again for the next level, so
// a detached signature would lose what it signs. Checking a .p7s takes its signature off: the content is written back
// beside it without ".p7s" and the .p7s is deleted (the caller checks a copy when the file must stay). Revocation
// lists can't be had here: the signer's certificate is checked for its validity period only. Errors are thrown as
// COMException, their text kept for GetLastError, as the component does.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using CryptoStandIns;

namespace KSCrypto
{
    public class CDigSigClass
    {
        private const string EXTENSION = ".p7s";
        private string m_lastError = "";

        /// <summary>
        /// Сертификат пользователя по отпечатку или части имени субъекта; возвращает его отпечаток
        /// </summary>
        public string SelectCertificate(string certId)
        {
            return Find(certId).Thumbprint;
        }

        /// <summary>
        /// Подписывает файл: path + ".p7s" - подпись PKCS#7 с содержимым файла
        /// </summary>
        public void SignFile(string path, string cert)
        {
            File.WriteAllBytes(path + EXTENSION, Certificates.Sign(File.ReadAllBytes(path), Find(cert), false));
        }

        /// <summary>
        /// Проверяет подпись файла .p7s и снимает ее: содержимое - в файл без ".p7s", подписанный файл удаляется
        /// </summary>
        public void VerifyFile(string file, int hours)
        {
            var cms = new SignedCms();
            try
            {
                cms.Decode(File.ReadAllBytes(file));
                cms.CheckSignature(true);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw Error(String.Format("Подпись неверна. {0}", ex.Message));
            }
            foreach (SignerInfo signer in cms.SignerInfos)
            {
                if (DateTime.Now < signer.Certificate.NotBefore || DateTime.Now > signer.Certificate.NotAfter)
                {
                    throw Error(String.Format("Сертификат {0} недействителен.", signer.Certificate.Subject));
                }
            }
            string content = file.EndsWith(EXTENSION, StringComparison.OrdinalIgnoreCase) ? file.Substring(0, file.Length - EXTENSION.Length) : file + ".dat";
            File.WriteAllBytes(content, cms.ContentInfo.Content);
            File.Delete(file);
        }

        public string GetLastError()
        {
            return m_lastError;
        }

        private X509Certificate2 Find(string certId)
        {
            X509Certificate2 certificate = Certificates.FindNamed(certId);
            if (certificate == null)
            {
                throw Error(String.Format("Сертификат {0} с закрытым ключом не найден в хранилище пользователя.", certId));
            }
            return certificate;
        }

        private COMException Error(string message)
        {
            m_lastError = message;
            return new COMException(message);
        }
    }
}
