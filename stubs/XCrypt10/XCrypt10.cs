// Stand-in for the crypto component XCrypt10 (the COM library XCRYPT10Lib of XCrypt10.ocx), which can't be had
// here, with the members the client calls. A signature is a detached PKCS#7 (CMS) signature, base64, made with
// System.Security.Cryptography.Pkcs.SignedCms by a certificate of the user's store (CurrentUser\My) that has its
// private key (Certificates.cs, shared with KSCrypto): the text is signed as UTF-8, a file (CalcURL) as its bytes. A
// certificate is named by its thumbprint (or a part of its subject); the filter "OID=<oid>" keeps the certificates
// with that enhanced key usage. The provider type chooses nothing here (the digest is SHA-256). The native exports
// of XCrypt10.ocx are not stood in.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CryptoStandIns;

namespace XCRYPT10Lib
{
    public class XCrypt10Class
    {
        private const string OID_FILTER = "OID=";

        private string m_filter = "";

        public string Version()
        {
            return "1,0,0,0";
        }

        public void SetFilter(string filter)
        {
            m_filter = filter ?? "";
        }

        /// <summary>Отпечаток первого сертификата с закрытым ключом, подходящего под фильтр и имя; "" - такого нет</summary>
        public string SelectCertificate(string signer)
        {
            string oid = m_filter.StartsWith(OID_FILTER, StringComparison.OrdinalIgnoreCase) ? m_filter.Substring(OID_FILTER.Length).Trim() : "";
            X509Certificate2 cert = Certificates.Find(signer, oid);
            return cert == null ? "" : cert.Thumbprint;
        }

        /// <summary>Отсоединенная подпись текста data (base64); "" - нет сертификата signer</summary>
        public string CPGetSignature(string data, string signer, short provider)
        {
            return Sign(Encoding.UTF8.GetBytes(data ?? ""), signer);
        }

        /// <summary>Отсоединенная подпись файла по адресу file:///путь (base64); "" - нет сертификата signer</summary>
        public string CalcURL(string url, string signer, short mode)
        {
            return Sign(File.ReadAllBytes(new Uri(url).LocalPath), signer);
        }

        private static string Sign(byte[] content, string signer)
        {
            X509Certificate2 cert = Certificates.FindNamed(signer);
            return cert == null ? "" : Convert.ToBase64String(Certificates.Sign(content, cert, true));
        }
    }
}
