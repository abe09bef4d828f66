// Part of the stand-ins for the crypto components XCrypt10 and KSCrypto (compiled into both): a certificate of the
// user's store (CurrentUser\My) that has its private key, and PKCS#7 (CMS) signatures made with it through
// System.Security.Cryptography.Pkcs.SignedCms (digest SHA-256).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace CryptoStandIns
{
    internal static class Certificates
    {
        /// <summary>
        /// Первый сертификат с закрытым ключом: по отпечатку или части имени субъекта signer (пусто - любой) и с
        /// назначением oid (пусто - любым); null - такого нет
        /// </summary>
        public static X509Certificate2 Find(string signer, string oid)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                return store.Certificates.Cast<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey
                    && (string.IsNullOrEmpty(signer) || c.Thumbprint.Equals(signer.Replace(" ", ""), StringComparison.OrdinalIgnoreCase)
                        || c.Subject.IndexOf(signer, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (string.IsNullOrEmpty(oid) || c.Extensions.OfType<X509EnhancedKeyUsageExtension>().Any(e => e.EnhancedKeyUsages.Cast<Oid>().Any(o => o.Value == oid))));
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Сертификат с закрытым ключом по отпечатку или части имени субъекта signer, с любым назначением; null - signer
        /// пуст или такого нет
        /// </summary>
        public static X509Certificate2 FindNamed(string signer)
        {
            return string.IsNullOrEmpty(signer) ? null : Find(signer, "");
        }

        /// <summary>Подпись PKCS#7 содержимого content сертификатом certificate: отсоединенная (detached) или с содержимым</summary>
        public static byte[] Sign(byte[] content, X509Certificate2 certificate, bool detached)
        {
            var cms = new SignedCms(new ContentInfo(content), detached);
            cms.ComputeSignature(new CmsSigner(certificate) { DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1") });
            return cms.Encode();
        }
    }
}
