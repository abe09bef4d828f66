/*
 * Reads payments one at a time from a reader library and adds each one to a document list. OnShown
 * loads the library and enables the read button only on success. Each click fetches one payment as
 * XML and turns it into a new local document of the list. Closing the form releases the library.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Ввод платежек со считывателя (библиотека BPKnlApi.dll): каждая считанная платежка - новый локальный
    /// документ списка, поля которого заполняются одноименными элементами распознанного XML
    /// </summary>
    public class FormScannerInput : Form
    {
        /// <summary>
        /// File name of the reader library, loaded from the application's startup folder.
        /// </summary>
        private const string LIBRARY = "BPKnlApi.dll";

        private readonly DocumentList m_docList;
        private readonly Label m_status = new Label();
        private readonly TextBox m_data = new TextBox();
        private readonly Button m_read = new Button();
        /// <summary>
        /// Number of payments read in this window, shown in the status line.
        /// </summary>
        private int m_count;

        public FormScannerInput(DocumentList list)
        {
            m_docList = list;
            Text = "Ввод со сканера";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 360);

            m_status.Dock = DockStyle.Top;
            m_status.Height = 40;
            m_data.Dock = DockStyle.Fill;
            m_data.Multiline = true;
            m_data.ReadOnly = true;
            m_data.ScrollBars = ScrollBars.Both;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var close = new Button { Text = "Закрыть", Width = 100, DialogResult = DialogResult.Cancel };
            m_read.Text = "Считать платежку";
            m_read.Width = 150;
            // Stays disabled until OnShown has loaded the library.
            m_read.Enabled = false;
            m_read.Click += (s, e) => ReadPayment();
            buttons.Controls.Add(close);
            buttons.Controls.Add(m_read);
            // Escape closes the form through the close button's Cancel result.
            CancelButton = close;

            Controls.Add(m_data);
            Controls.Add(m_status);
            Controls.Add(buttons);
        }

        /// <summary>
        /// The library is loaded only once the window is visible, so any error box appears over the
        /// shown form.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            int result;
            try
            {
                result = (int)PaymentScanner.LoadScannerLibrary(Path.Combine(Application.StartupPath, LIBRARY));
            }
            catch (FileNotFoundException ex)
            {
                ClientLogger.Error("Не найдена библиотека считывателя платежек. ", ex);
                // Exceptions become the local codes -2 (file not found) and -1 (other failure), so
                // they share one error path with library results.
                result = -2;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки библиотеки считывателя платежек. ", ex);
                result = -1;
            }
            // Any non-zero result leaves the read button disabled and the form open, with the
            // reason in the status line.
            if (result != 0)
            {
                string message = PaymentScanner.GetErrorMessage(result);
                m_status.Text = string.Format("Считыватель платежек недоступен: {0}", message);
                MessageBox.Show(string.Format("Не удалось загрузить библиотеку считывателя платежек {0}. {1}", LIBRARY, message),
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            string version = "";
            PaymentScanner.GetLibVersion(ref version);
            m_status.Text = string.Format("Считыватель платежек {0}. Вставьте платежку и нажмите \"Считать платежку\".", version);
            m_read.Enabled = true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // CloseLibrary is called on every close, also when loading failed.
            PaymentScanner.CloseLibrary();
            base.OnFormClosed(e);
        }

        /// <summary>Считывает платежку и добавляет ее в список новым локальным документом</summary>
        private void ReadPayment()
        {
            string xml = null;
            // A non-zero code means no payment was read; the xml text is used only after a zero
            // code.
            int error = PaymentScanner.GetPaymentXMLData(ref xml);
            if (error != 0)
            {
                MessageBox.Show(string.Format("Ошибка считывания платежки. {0}", PaymentScanner.GetErrorMessage(error)),
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            m_data.Text = xml;
            var data = new XmlDocument();
            data.LoadXml(xml);

            // A new document on the list's schema, created with "0" as its second argument and
            // initialized before any field is set.
            var doc = new Document(m_docList.Schema, "0", m_docList);
            doc.Init();
            // All values go to the table that the schema resolves for alias "1"; only Field
            // changes per element.
            var coord = new DataCoordinates(m_docList.Schema.ResolveAlias("1"), "");
            foreach (XmlNode node in data.DocumentElement.SelectNodes("//*[not(*)]"))
            {
                coord.Field = node.LocalName.ToLower();
                if (doc.HasColumn(coord))
                {
                    doc.SetValue(coord, node.InnerText.Trim());
                }
            }
            // With the required-field check off, a partly recognized payment is still saved
            // locally and added to the list.
            doc.CheckRequiredFields = false;
            doc.SaveToLocal();
            doc.AddToList();
            // The counter grows only after the save and the add have both returned.
            m_status.Text = string.Format("Считано платежек: {0}", ++m_count);
        }
    }
}
