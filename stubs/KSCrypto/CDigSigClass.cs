// Stand-in for the crypto component KSCrypto (COM, CDigSigClass), which can't be had here: signing and checking of
// offline files with a certificate from the user's certificate store (CurrentUser\My) through SignedCms. The signed
// file path + ".p7s" holds the PKCS#7 signature with the file's content inside it (the caller deletes the source file
// after signing, and signs the .p7s again for the next level); checking it writes the content back beside it without
// ".p7s". Revocation lists can't be had here: the signer's certificate is checked for its validity period only.
// Errors are thrown as COMException, their text kept for GetLastError, as the component does.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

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
            X509Certificate2 certificate = Find(cert);
            if (!certificate.HasPrivateKey)
            {
                throw Error(String.Format("Нет закрытого ключа сертификата {0}.", certificate.Subject));
            }
            var cms = new SignedCms(new ContentInfo(File.ReadAllBytes(path)), false);
            cms.ComputeSignature(new CmsSigner(certificate));
            File.WriteAllBytes(path + EXTENSION, cms.Encode());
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
                throw Error(String.Format("Подпись файла {0} неверна. {1}", Path.GetFileName(file), ex.Message));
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
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (!String.IsNullOrEmpty(certId) && (certificate.Thumbprint.Equals(certId, StringComparison.OrdinalIgnoreCase)
                        || certificate.Subject.IndexOf(certId, StringComparison.OrdinalIgnoreCase) >= 0))
                    {
                        return certificate;
                    }
                }
            }
            finally
            {
                store.Close();
            }
            throw Error(String.Format("Сертификат {0} не найден в хранилище пользователя.", certId));
        }

        private COMException Error(string message)
        {
            m_lastError = message;
            return new COMException(message);
        }
    }
}
