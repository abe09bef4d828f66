/*
 * Creates one primary document for each file picked in FormMultiPrimary and adds each one to the
 * caller's DocumentList. The dialog's file names and comment are read first. A
 * PrimaryDocumentSchema is then taken from the list or loaded. Each new document gets the file
 * name, the comment and the current time, and is saved locally before being added to the list.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Conf;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Forms;
using KSTV = VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("DOC_LIST")]
	public class AddMultiPrimary : IPluginInterface	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters, 1);
			FormMultiPrimary fmp = new FormMultiPrimary();
			if(fmp.ShowDialog() != DialogResult.OK)
				return null;
			string[] fileNames = fmp.FileNames;
			string comment = fmp.Comment;
			// A cancelled dialog or a null file list ends the call before any document is created.
			if(fileNames == null)
				return null;
			fmp = null;
			ClientLogger.Debug(string.Format("Создаем {0} первичных документов.", fileNames.Length));

			DocumentList docList = (DocumentList)callParameters[0];
			// The list's own schema is reused when it is a PrimaryDocumentSchema; otherwise a new
			// one is built, and it is loaded only when PrepareManager returns a manager.
			PrimaryDocumentSchema pSchema = docList.Schema as PrimaryDocumentSchema;
			if(pSchema == null)
			{
				ClientLogger.Debug("Загружаем схему первичного документа.");
				pSchema = new PrimaryDocumentSchema();
				ObjectManager manager = ObjectManager.PrepareManager(pSchema);
				if(manager != null)
					manager.LoadWithProgress();
			}
			// One coordinate object is shared by every field of every document; only its Field is
			// changed before each SetValue, so these set-then-write pairs must stay in order.
			DataCoordinates dc = new DataCoordinates(pSchema.ResolveAlias("1"), "");
			foreach(string fName in fileNames)
			{
				Document doc = new Document(pSchema, "0", docList);
				doc.Init();
				dc.Field = "filename";
				doc.SetValue(dc, fName);
				dc.Field = "note";
				doc.SetValue(dc, comment);
				dc.Field = "date";
				doc.SetValue(dc, DateTime.Now);
				doc.SaveToLocal();
				doc.AddToList();
			}
			return null;
		}
		#endregion
	}
}
