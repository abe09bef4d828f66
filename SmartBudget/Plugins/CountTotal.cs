/*
 * Copies the visible column layout and the cell texts of every row of the grid's first band into
 * string lists, then shows them in a modal FormDocumentSettingsReferUtils. A null grid logs an
 * error, and a grid without rows returns at once.
 */
using System.Collections.Generic;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Conf;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Settings;

namespace VALSANO.Web.SmartBudget.Plugins
{
	[CallParameters("GRID")]
	public class CountTotal:IPluginInterface
	{
		#region IPluginInterface Members
		public object Execute(object[] callParameters)
		{
			PluginUtils.CheckCallParameters(callParameters,1);
			UltraGrid grid = (UltraGrid)callParameters[0];
			if(grid == null)
			{
				ClientLogger.Error("Ошибка вычисления суммы. Не указан грид.");
				return null;
			}
			if(grid.Rows.Count == 0)
				return null;

			// Each visible column becomes {"empty", caption, index, key}. The index keeps the
			// column's position among all columns, so with column 1 hidden the entries hold
			// indexes 0, 2 and 3.
			List<string[]> gridClmsProps = new List<string[]>();
			for(int i =0; i < grid.DisplayLayout.Bands[0].Columns.Count; i++)
			{
				if (!grid.DisplayLayout.Bands[0].Columns[i].Hidden)
					gridClmsProps.Add(new string[] { "empty", 
						grid.DisplayLayout.Bands[0].Columns[i].Header.Caption, 
						i.ToString(), grid.DisplayLayout.Bands[0].Columns[i].Key});
			}
			List<string[]> gridData = new List<string[]>();
			foreach(UltraGridRow row in grid.Rows)
			{
				// Rows hold every column, hidden ones included, so the index stored above
				// addresses the matching cell text in each row.
				string[] gridRow = new string[grid.DisplayLayout.Bands[0].Columns.Count];
				for(int i =0; i < grid.DisplayLayout.Bands[0].Columns.Count; i++)
				{
					gridRow[i] = row.Cells[grid.DisplayLayout.Bands[0].Columns[i]].Text;
				}
				gridData.Add(gridRow);
			}
            FormDocumentSettingsReferUtils f = new FormDocumentSettingsReferUtils(gridClmsProps, gridData);
			f.ShowDialog();
			return null;
		}
		#endregion

	}
}
