/*
 * Wraps a SOAP file service behind four static calls, each of which creates a client for the given
 * URL. The nested UploadService derives from SoapHttpClientProtocol. Its methods call Invoke with
 * the operation name and read the result array: the payload at index 0 and a byte error flag at
 * index 1. The static wrappers turn a non-zero flag into an exception carrying the service's
 * message, so callers only ever receive successful payloads. Test calls the service with no
 * arguments and returns its string.
 */
using System;
using System.Web;
using System.Web.Services;

namespace VALSANO.Web.SmartBudget.Services
{
    public static class PrimaryRemoteService
    {
        /// <summary>
        /// Returns the service's message on success; when the flag is non-zero, that same message
        /// becomes the exception text.
        /// </summary>
        public static string UploadFile(string url, string fileName, byte[] data)
        {
            UploadService ws = new UploadService(url);
            byte errFlag = 0;
            string msg = ws.UploadFile(fileName, data, out errFlag);
            if (errFlag > 0)
            {
                throw new Exception(msg);
            }
            return msg;
        }

        public static string Test(string url)
        {
            UploadService ws = new UploadService(url);
            return ws.Test();
        }

        /// <summary>
        /// The byte array does double duty: it is the file content on success and the error text on
        /// failure.
        /// </summary>
        public static byte[] GetFile(string url, string fileName)
        {
            UploadService ws = new UploadService(url);
            byte errFlag = 0;
            byte[] data = ws.GetFile(fileName, out errFlag);
            if (errFlag > 0)
            {
                // The error text is decoded as UTF-8 before it is thrown.
                string msg = System.Text.Encoding.UTF8.GetString(data);
                throw new Exception(msg);
            }
            return data;
        }

        /// <summary>
        /// Follows the same flag-to-exception pattern as UploadFile.
        /// </summary>
        public static string RemoveFile(string url, string fileName)
        {
            UploadService ws = new UploadService(url);
            byte errFlag = 0;
            string msg = ws.RemoveFile(fileName, out errFlag);
            if (errFlag > 0)
            {
                throw new Exception(msg);
            }
            return msg;
        }

        #region WS

        /// <summary>
        /// Every operation below uses this same namespace for both its request and its response.
        /// </summary>
        [System.Web.Services.WebServiceBindingAttribute(Namespace = "http://www.vendor.example/")]
        class UploadService : System.Web.Services.Protocols.SoapHttpClientProtocol
        {
            public UploadService(string url)
                : base()
            {
                // Each instance targets only the URL it is given, so every static call sends its
                // request to the address the caller chose.
                this.Url = url;
            }

            /// <summary>
            /// Literal use with Wrapped parameters sends a request element named after the
            /// operation, with one child per argument, and Invoke unwraps the reply into its result
            /// array.
            /// </summary>
            [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
                "http://www.vendor.example/Test",
                RequestNamespace = "http://www.vendor.example/",
                ResponseNamespace = "http://www.vendor.example/",
                Use = System.Web.Services.Description.SoapBindingUse.Literal,
                ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped
            )]
            public string Test()
            {
                object[] results = this.Invoke("Test", new object[0]);

                return ((string)(results[0]));
            }

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
                "http://www.vendor.example/UploadFile",
                RequestNamespace = "http://www.vendor.example/",
                ResponseNamespace = "http://www.vendor.example/",
                Use = System.Web.Services.Description.SoapBindingUse.Literal,
                ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped
            )]
            public string UploadFile(string fName, byte[] data, out System.Byte err_flag)
            {
                object[] results;
                // The arguments are placed in the operation's parameter order: name first, then
                // data.
                object[] args = new object[2];
                args[0] = fName;
                args[1] = data;

                results = this.Invoke("UploadFile", args);
                // Fewer than two results means no error flag came back, which is reported as an
                // exception rather than read past the array's end.
                if (results.Length < 2)
                {
                    throw new Exception("Неверное число возвращенных параметров.");
                }

                // Invoke lists the return value first and out parameters after it, so the flag is
                // at index 1.
                err_flag = (System.Byte)results[1];	//===  System.Byte err_flag  ===

                return ((string)(results[0]));
            }


            [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
                "http://www.vendor.example/GetFile",
                RequestNamespace = "http://www.vendor.example/",
                ResponseNamespace = "http://www.vendor.example/",
                Use = System.Web.Services.Description.SoapBindingUse.Literal,
                ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped
            )]
            public byte[] GetFile(string fName, out System.Byte err_flag)
            {
                object[] results;
                object[] args = new object[1];
                args[0] = fName;

                // The reply to GetFile has the same layout: the bytes at index 0 and the flag at
                // index 1.
                results = this.Invoke("GetFile", args);
                if (results.Length < 2)
                {
                    throw new Exception("Неверное число возвращенных параметров.");
                }

                err_flag = (System.Byte)results[1];	//===  System.Byte err_flag  ===

                return ((byte[])(results[0]));
            }

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute(
                "http://www.vendor.example/RemoveFile",
                RequestNamespace = "http://www.vendor.example/",
                ResponseNamespace = "http://www.vendor.example/",
                Use = System.Web.Services.Description.SoapBindingUse.Literal,
                ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped
            )]
            public string RemoveFile(string fName, out System.Byte err_flag)
            {
                object[] results;
                object[] args = new object[1];
                args[0] = fName;

                // The reply to RemoveFile has the same layout: the message at index 0 and the flag
                // at index 1.
                results = this.Invoke("RemoveFile", args);
                if (results.Length < 2)
                {
                    throw new Exception("Неверное число возвращенных параметров.");
                }

                err_flag = (System.Byte)results[1];	//===  System.Byte err_flag  ===

                return ((string)(results[0]));
            }


        }

        #endregion
    }
}
