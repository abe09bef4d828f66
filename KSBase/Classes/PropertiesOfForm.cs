/*
 * Holds a form's size, minimum size, maximum size and scroll flag, read from an XML attribute
 * string. InitFromString parses the XML and collects name/text pairs from the children of the
 * first "attr"/"form" element. It then parses the six size values as integers and clamps them
 * against each other. Until InitFromString runs, every size is zero and Scrollable is false, and
 * values absent from the string keep their previous setting.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Xml;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    public class PropertiesOfForm
    {
        public Size Size
        {
            get { return m_size; }
        }

        private Size m_size;

        public Size MinSize
        {
            get { return m_minSize; }
        }

        private Size m_minSize;

        public Size MaxSize
        {
            get { return m_maxSize; }
        }

        private Size m_maxSize;

        public bool Scrollable
        {
            get { return m_scrollable; }
        }

        private bool m_scrollable;

        public PropertiesOfForm()
        {
            m_size = new Size();
            m_maxSize = new Size();
            m_minSize = new Size();
        }


        /// <summary>
        /// Заполняем параметры формы данными из строки атрибутов
        /// </summary>
        /// <param name="attributes"></param>
        public void InitFromString(string attributes)
        {
            if (Misc.IsStringEmpty(attributes))
                return;

            XmlDocument xmlDocument = new XmlDocument();
            // External resources referenced by the document are not fetched.
            xmlDocument.XmlResolver = null;
            // Malformed XML makes LoadXml throw XmlException, which is not caught here.
            xmlDocument.LoadXml(attributes);
            StringDictionary parameters = new StringDictionary();
            foreach (XmlNode childNode in xmlDocument.ChildNodes)
            {
                // Only the first top-level "attr" node is read, and in it only the first "form"
                // child: other nodes are skipped, and the breaks leave both loops after that one.
                if (!childNode.Name.Equals("attr", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                foreach (XmlNode formNode in childNode.ChildNodes)
                {
                    if (!formNode.Name.Equals("form", StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    foreach (XmlNode node in formNode.ChildNodes)
                    {
                        // Every child of "form" must be an element with a "name" attribute,
                        // otherwise this lookup throws.
                        string name = node.Attributes["name"].Value.Trim();
                        // StringDictionary keys ignore letter case, so "Height" and "height" are
                        // the same parameter, and a later duplicate overwrites an earlier one.
                        if (parameters.ContainsKey(name))
                        {
                            parameters[name] = node.InnerText;
                        }
                        else
                        {
                            parameters.Add(name, node.InnerText);
                        }
                    }
                    break;
                }
                break;
            }
            {
                int i;
                if (parameters.ContainsKey("height"))
                {
                    // A value that does not parse leaves i at 0, so a non-numeric value becomes 0.
                    int.TryParse(parameters["height"], out i);
                    m_size.Height = i;
                }
                if (parameters.ContainsKey("width"))
                {
                    int.TryParse(parameters["width"], out i);
                    m_size.Width = i;
                }

                if (parameters.ContainsKey("minheight"))
                {
                    int.TryParse(parameters["minheight"], out i);
                    m_minSize.Height = i;
                }
                if (parameters.ContainsKey("minwidth"))
                {
                    int.TryParse(parameters["minwidth"], out i);
                    m_minSize.Width = i;
                }

                if (parameters.ContainsKey("maxheight"))
                {
                    int.TryParse(parameters["maxheight"], out i);
                    m_maxSize.Height = i;
                }
                if (parameters.ContainsKey("maxwidth"))
                {
                    int.TryParse(parameters["maxwidth"], out i);
                    m_maxSize.Width = i;
                }

                // Clamping: negative minimums become 0, and a maximum of 0 means no upper limit. A
                // nonzero maximum below the minimum is raised to it, and the size is raised to the
                // minimum and then lowered to the maximum. Example: minheight 300, maxheight 200
                // and height 500 give a maximum of 300 and a height of 300.
                if (m_minSize.Height < 0) m_minSize.Height = 0;
                if (m_minSize.Width < 0) m_minSize.Width = 0;
                if ((m_maxSize.Height != 0) && (m_maxSize.Height < m_minSize.Height)) m_maxSize.Height = m_minSize.Height;
                if ((m_maxSize.Width != 0) && (m_maxSize.Width < m_minSize.Width)) m_maxSize.Width = m_minSize.Width;
                if (m_size.Height < m_minSize.Height) m_size.Height = m_minSize.Height;
                if (m_size.Width < m_minSize.Width) m_size.Width = m_minSize.Width;
                if ((m_maxSize.Height != 0) && (m_size.Height > m_maxSize.Height)) m_size.Height = m_maxSize.Height;
                if ((m_maxSize.Width != 0) && (m_size.Width > m_maxSize.Width)) m_size.Width = m_maxSize.Width;


                if (parameters.ContainsKey("scrollbars"))
                {
                    // "yes" in any letter case turns scrolling on, and any other value turns it
                    // off.
                    m_scrollable = parameters["scrollbars"].Equals("yes", StringComparison.InvariantCultureIgnoreCase);
                }
            }
        }
    }
}
