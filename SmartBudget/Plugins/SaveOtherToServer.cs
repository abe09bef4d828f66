/*
 * Wraps each selected id in an OtherOrgDocument and shows them all in a modal
 * FormTransferDocumets. Afterwards it either reloads the host's list from the server or clears
 * every check mark in the list.
 */
using System;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Conf;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Windows.Forms;
using System.Collections;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOC_SCHEMA, ACTIVE_LINKS, DOC_LIST, FORM")]
	public class SaveOtherToServer : IPluginInterface
	{
		#region iPlugin Members

		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 4);
			string[] links = null;
			string active_Links = callParameters[1] as string;
			if(!Misc.IsStringEmpty(active_Links))
				links = active_Links.Split(',');
			active_Links	= null;
			// Only a missing or empty links value is caught here, and the user is asked to select
			// documents.
			if(links == null)
			{
				MessageBox.Show("Выберите документы для сохранения.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return null;
			}
			IDocumentSchema schema = (IDocumentSchema)callParameters[0];
			DocumentList docList = (DocumentList)callParameters[2];
			FormDocList host = (FormDocList) callParameters[3];

			Hashtable docs = new Hashtable();
			// Hashtable.Add throws on a repeated key, so a links string such as "4,4" fails before
			// the form opens.
			foreach(string id in links)
			{
				docs.Add(id, new OtherOrgDocument(schema, id, docList));
			}
			FormTransferDocumets form = new FormTransferDocumets(docList, schema, links, docs);
			form.ShowDialog();
			// The server reload runs only when the form reports saved documents and ListUpdated is
			// false; in every other case the checks are reset instead.
			if(form.HasSavedDocuments && !form.ListUpdated)
			{
				host.LoadDocumentListFromServer();

			}
			else
			{
				docList.SetAllChecks(false);
			}
			return null;
		}

		#endregion
	}
}
