using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSBase.Properties;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.DocumentClasses; 
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Plans;
using VALSANO.Web.SmartBudget.Service;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using Infragistics.Win.UltraWinGrid;
using KSCommon.Interaction;
using VALSANO.Web.SmartBudget.Documents.KSCore.Plugins.ExcelPrinting;
using VALSANO.Web.SmartBudget.KSBase.ExcelPrint;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Plugins
{
	/// <summary>
	/// Static helpers shared by the plugin classes for checking call arguments and for reading or
	/// unchecking list rows by document link.
	/// </summary>
	public class PluginUtils
	{
		/// <summary>
		/// Проверяет параметры вызова плагина
		/// </summary>
		/// <param name="callParameters">Параметры вызова плагина</param>
		/// <param name="length">Ожидаемое количество параметров вызова плагина</param>
		public static void CheckCallParameters(object[] callParameters, int length)
		{
			if (null == callParameters)
			{
				throw new ArgumentException("Параметры плагина не могут быть равны null",
					"callParameters");
			}
			if (length != callParameters.Length)
			{
				throw new ArgumentException("Неверное число параметров вызова плагина",
					"callParameters");
			}
		}

		/// <summary>
		/// Возвращает значения полей списка документов
		/// </summary>
		/// <param name="docList">Список документов</param>
		/// <param name="links">Связки документов</param>
		/// <param name="fields">Набор имен полей</param>
		/// <returns>Значения полей списка документов</returns>
		public static string[][] GetListFieldsValues(DocumentList docList, string[] links, IEnumerable<string> fields)
		{
			// Returns one string array per matching row, in list order, with values in the order
			// of fields; returns null if any step throws.
			string[][] result;

			try
			{
				List<string[]> values = new List<string[]>();
				int count = docList.GetDocumentsCount();
				
				// Sorts the caller's array in place, because BinarySearch below needs sorted
				// input; the caller sees its links reordered.
				Array.Sort(links);

				for (int i = 0; i < count; i++)
				{
					// Rows are matched by their CloseCode text, not by row link, and rows with an
					// empty code are skipped.
					string close_code = docList.GetText(docList.Schema.CloseCode, i);
					if (!Misc.IsStringEmpty(close_code) && Array.BinarySearch<string>(links, close_code) >= 0)
					{
						List<string> lis = new List<string>();
						
						foreach (var field in fields)
						{
							object Oval = docList.GetValue(field, i);
							string val;
							// Empty values become "", dates are cut to the short date of the
							// current culture, and everything else goes through ToString.
							if (Misc.IsStringEmpty(Oval)) val = "";
							else if (Oval is DateTime) val = ((DateTime)Oval).ToShortDateString();
							else val = Oval.ToString();

							lis.Add(val);
						}

						values.Add(lis.ToArray());
					}
				}

				result = values.ToArray();
			}
			catch (Exception ex)
			{
				// Any failure is logged and turned into a null result, so callers must check for
				// null rather than catch.
				ClientLogger.Error("Ошибка получения значений списка документов. ", ex);
				result = null;
			}

			return result;
		}

        /// <summary>
        /// Unchecks every row whose link is in docLinks; the array is sorted in place as a side
        /// effect.
        /// </summary>
        public static void ResetChecks(DocumentList docList, string[] docLinks)
        {
            Array.Sort<string>(docLinks);

            int count = docList.GetDocumentsCount();
            for (int i = 0; i < count; i++)
            {
                // Unlike GetListFieldsValues, this matches on the row link rather than on the
                // CloseCode field.
                string link = docList.GetRowLink(i);
                if (Array.BinarySearch<string>(docLinks, link) >= 0)
                {
                    docList.SetCheck(i, false);
                }
            }
        }
    }

    public class CopyDocLinkedToDraft
    {
        /// <summary>
        /// Copies only the single active document, with all links at level 0, and always returns
        /// null.
        /// </summary>
        protected static Object Exec(Forms.FormDocList form, string activeLink, DocumentSchema schema)
        {
            // возможно модуль был вызван не по кнопке в тулбаре, а через контекстное меню грида,
            // тогда будет передана пустая строка
            if (Misc.IsStringEmpty(activeLink))
            {
                MessageBox.Show("Выберите документ для копирования.", "Сообщение",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            // Draft schemas are refused, because a draft cannot be copied into drafts.
            if (CommonUtils.IsDraftSchema(schema))
            {
                ClientLogger.Error(string.Format("Невозможно скопировать в черновики {0}.", schema.ObjectCode));
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка вызова модуля",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return null;
            }
            form.CopyToDraftAsync(new string[] { activeLink }, LinkCopyMode.AllLinksLevel0);
            return null;
        }
    }

    public class ShowBKBase
    {
        /// <summary>
        /// Открывает форму Бюджетная классификация
        /// </summary>
        /// <param name="doc">Документ, для которого необходимо открыть форму</param>
        /// <param name="arguments">Параметры открытия формы.</param>
        /// Значения параметров: 
        /// int - вкладки видимые пользователю
        /// bool - возможность добавления строк БК
        /// <param name="coords">Параметры полей ввода, которые можно поменять в форме</param>
        protected static object Exec(IDocument doc, string[] arguments, IDataCoordinates coords)
        {
            // параметр видимости закладок, по умолчанию включены все закладки
            int visibilityBK = 7;

            // "возможность добавления строк БК" определяющий можно ли расширить БК или нет, по умолчанию - да
            bool canAppendRow = true;

            // Если модуль BC был вызван из дополнительного модуля, то будет передано 2 параметра
            if (arguments != null && arguments.Length == 2)
            {
                // первым параметром должен быть параметр видимости закладок, 
                // проверяем на корректность и записываем в параметр visibilityBK
                bool ok = int.TryParse(arguments[0], out visibilityBK);
                // On a failed parse TryParse leaves visibilityBK at 0, so the range check below
                // rejects the call.
                if (!ok)
                {
                    ClientLogger.Error(string.Format("Ошибочное значение аргумента _видимость закладок_ [{0}]", arguments[0]));
                }

                // вторым параметром должен быть параметр `возможность добавления строк БК`, 
                // проверяем на корректность и записываем в параметр canAppendRow
                int iCanAppendRow;
                ok = int.TryParse(arguments[1], out iCanAppendRow);
                if (ok)
                {
                    // Only the value 1 allows appending rows; any other number, such as 0 or 2,
                    // forbids it.
                    canAppendRow = (iCanAppendRow == 1);
                }
                else
                {
                    ClientLogger.Error(string.Format("Ошибочное значение аргумента 'возможность добавления строк БК' [{0}]", arguments[1]));
                }
            }
            // Valid tab masks are 1 to 7, the default 7 meaning all tabs; 0 or 8 stops the call
            // with an error.
            if (visibilityBK < 1 || visibilityBK > 7)
            {
                ClientLogger.Debug(string.Format("Некорректное значение аругмента _видимость закладок_ [{0}]", 
                    visibilityBK));
                MessageBox.Show("Некорректные аргумент вызова модуля.", "Ошибка вызова модуля",
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return null;
            }

            using (FormBC frm = new VALSANO.Web.SmartBudget.Forms.FormBC(doc, coords, visibilityBK, canAppendRow))
            {
                frm.ShowDialog();
                return null;
            }
        }
    }

    /// <summary>
    /// Открытие первичных документов
    /// Обработка польщовательской кнопки X401003_SHOW
    /// </summary>
    public class ViewPrimaryDocumentBase
    {
        /// <summary>
        /// linksStr is a comma-separated list of links; an empty string means nothing is selected.
        /// </summary>
        protected static object Exec(IDocumentSchema documentSchema, string linksStr, FormDocList formDocList)
        {
            string[] links = null;

            if (!Misc.IsStringEmpty(linksStr))
            {
                links = linksStr.Split(',');
            }

            if (links == null)
            {
                MessageBox.Show("Выберите документы для просмотра.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            if (documentSchema is PrimaryDocumentSchema)
            {
                // Inside a primary document list, only the first selected link is opened.
                formDocList.ShowPrimaryDocument(links[0]);
                return null;
            }

            bool exist = false;

            foreach (string link in links)
            {
                Document doc = new Document(documentSchema, link, null);
                {
                    // A single cached or new document among the selection blocks the whole view.
                    if (doc.IsCached || doc.IsNewDocument)
                    {
                        exist = true;
                        break;
                    }
                }
            }

            if (exist)
            {
                MessageBox.Show("Для работы с первичными документами необходимо сохранить документ(ы) на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            {
                PrimaryDocumentSchema schema = new PrimaryDocumentSchema();
                // Binds the primary document list to the parent schema so that it lists primaries
                // of these documents.
                schema.ParentCode = documentSchema.ObjectCode;
                {
                    FormDocList frm = new FormDocList(schema, links);
                    frm.Show();
                }
            }

            return null;
        }
    }
}
