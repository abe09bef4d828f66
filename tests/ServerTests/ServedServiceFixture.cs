/*
 * Runs the whole web service for tests by calling run-server.sh through bash, with fixed SQL, web
 * and FastCGI ports and a private run folder, and stops it on Dispose. The constructor walks up
 * from the test binaries to the folder holding SmartBudget.slnx. It then starts the server with
 * Restart and takes the last output line as the service URL. If that line is not an http address,
 * it stops whatever did start and throws with the SQL stub's log. Call builds a SOAP envelope from
 * name/value pairs, posts it to that URL and returns the method's Result element.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Сервер, запущенный командой README (run-server.sh): заглушка SQL Server, fastcgi-mono-server4 и nginx
    /// </summary>
    public class ServedServiceFixture : IDisposable
    {
        private const string NS = "http://www.budget-services.example/";
        private readonly string m_root;
        private readonly string m_runDir = Path.Combine(Path.GetTempPath(), "smartbudget-test-" + Guid.NewGuid().ToString("N"));

        public ServedServiceFixture()
        {
            m_root = AppDomain.CurrentDomain.BaseDirectory;
            // Each step moves to the parent folder, so the loop stops at the first ancestor
            // holding the solution file. run-server.sh and Services are then resolved from that
            // folder.
            while (!File.Exists(Path.Combine(m_root, "SmartBudget.slnx")))
            {
                m_root = Path.GetDirectoryName(m_root);
            }
            Restart();
            // Any last output line that does not start with http counts as a failed start.
            if (!Url.StartsWith("http"))
            {
                // сервер не запустился: то, что успело запуститься, останавливается (Dispose не будет), тесты падают
                // сразу, с журналом заглушки SQL Server
                RunServer("stop");
                throw new InvalidOperationException(File.ReadAllText(Path.Combine(m_runDir, "sql.log")));
            }
            ConnectionString = ConnectionStringFor("budget");
        }

        public string Url { get; private set; }

        public string ConnectionString { get; private set; }

        /// <summary>Папка запуска сервера: его журнал KSSmartService.log</summary>
        public string RunDir
        {
            get { return m_runDir; }
        }

        /// <summary>Файл настроек веб-сервиса (CacheCounter)</summary>
        public string WebConfig
        {
            get { return Path.Combine(m_root, "Services", "web.config"); }
        }

        /// <summary>(Пере)запуск сервера командой README, которая сначала останавливает свой; база заглушки - снова засеянная</summary>
        public void Restart()
        {
            // Trim removes the trailing line break, so Last gets the last printed line instead of
            // an empty string.
            Url = RunServer("").Trim().Split('\n').Last();
        }

        public string ConnectionStringFor(string password)
        {
            // Port 14391 is the SQL_PORT given to run-server.sh, so this connection string reaches
            // the SQL stub that the script starts.
            return "Data Source=127.0.0.1,14391;Initial Catalog=budget;User ID=budget;Password=" + password;
        }

        private string RunServer(string argument)
        {
            // The argument follows the script path: an empty one starts the server and "stop"
            // stops it.
            ProcessStartInfo info = new ProcessStartInfo("bash", Path.Combine(m_root, "run-server.sh") + " " + argument);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["SQL_PORT"] = "14391";
            info.EnvironmentVariables["WEB_PORT"] = "18391";
            info.EnvironmentVariables["FCGI_PORT"] = "19391";
            info.EnvironmentVariables["RUN_DIR"] = m_runDir;
            using (Process process = Process.Start(info))
            {
                // The output is read to its end before WaitForExit, so the script cannot block on
                // a full redirected pipe while the test waits for it to exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Вызов веб-метода по SOAP: аргументы - пары имя, значение (string, bool, byte[], string[])
        /// </summary>
        public XmlElement Call(string method, params object[] args)
        {
            StringBuilder body = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(body))
            {
                writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("soap", "Body", null);
                writer.WriteStartElement(method, NS);
                // Arguments are consumed as name, value pairs, so an odd count makes args[i + 1]
                // throw IndexOutOfRangeException.
                for (int i = 0; i < args.Length; i += 2)
                {
                    writer.WriteStartElement((string)args[i], NS);
                    object value = args[i + 1];
                    // The order of checks matters because of array covariance: a string[][] is
                    // also an object[][]. The string[][] branch therefore has to be tested first,
                    // or its rows would be written as anyType. A plain string[] such as { "14001",
                    // "14002" } becomes two string child elements.
                    if (value is string[])
                    {
                        foreach (string item in (string[])value)
                        {
                            writer.WriteElementString("string", NS, item);
                        }
                    }
                    else if (value is string[][])
                    {
                        // string[][]: строки ArrayOfString
                        foreach (string[] row in (string[][])value)
                        {
                            writer.WriteStartElement("ArrayOfString", NS);
                            foreach (string item in row)
                            {
                                writer.WriteElementString("string", NS, item);
                            }
                            writer.WriteEndElement();
                        }
                    }
                    else if (value is object[][])
                    {
                        // object[][]: строки ArrayOfAnyType из строковых значений anyType
                        foreach (object[] row in (object[][])value)
                        {
                            writer.WriteStartElement("ArrayOfAnyType", NS);
                            foreach (object item in row)
                            {
                                writer.WriteStartElement("anyType", NS);
                                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                                writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance", "xsd:string");
                                // Each item is cast to string, so a non-string value throws
                                // InvalidCastException.
                                writer.WriteString((string)item);
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                    }
                    else if (value is byte[])
                    {
                        writer.WriteString(Convert.ToBase64String((byte[])value));
                    }
                    else
                    {
                        // A bool is written in lowercase XML Schema form. Any other non-string
                        // type throws on the cast, and a null string writes nothing, leaving the
                        // element empty.
                        writer.WriteString(value is bool ? ((bool)value ? "true" : "false") : (string)value);
                    }
                    writer.WriteEndElement();
                }
                // WriteEndDocument closes every element still open, including Body and Envelope.
                writer.WriteEndDocument();
            }
            using (WebClient client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"" + NS + method + "\"";
                XmlDocument response = new XmlDocument();
                // An XmlWriter over a StringBuilder declares utf-16 in its XML declaration. The
                // text is sent as UTF-8 bytes, so the declaration is rewritten to match those
                // bytes.
                response.LoadXml(Encoding.UTF8.GetString(client.UploadData(Url, Encoding.UTF8.GetBytes(body.ToString().Replace("utf-16", "utf-8")))));
                XmlNamespaceManager ns = new XmlNamespaceManager(response.NameTable);
                ns.AddNamespace("k", NS);
                // The element is found by the local name method + "Result" in the service
                // namespace, anywhere in the response. If no such element exists, null is
                // returned.
                return (XmlElement)response.SelectSingleNode("//k:" + method + "Result", ns);
            }
        }

        public void Dispose()
        {
            // Stops the server that Restart started.
            RunServer("stop");
        }
    }
}
