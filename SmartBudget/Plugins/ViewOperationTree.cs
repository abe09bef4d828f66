/*
 * Shows the operation tree for the operation recorded in a row of a document. A copy of the cursor
 * coordinates is pointed at a table and column. By default these are alias "2" and column "OPER";
 * otherwise they come from the first two arguments. The text in that cell is the operation ID. An
 * empty ID shows a warning, and any other ID opens the tree form modally.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин просмотра дерева операций
    /// </summary>
    [CallParameters("DOCUMENT, ARGS, CUR_COORD")]
    public class ViewOperationTree : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);

            IDocument doc = (IDocument)callParameters[0];
            string[] arguments = callParameters[1] as string[];
            IDataCoordinates coord = (IDataCoordinates)callParameters[2];

            // A null argument array picks the default alias and column; a non-null array must hold
            // at least two strings, for example {"3","X"}.
            coord = (arguments == null) ? coord.SmartCopy(doc.Schema.ResolveAlias("2"), "OPER") :
                                          coord.SmartCopy(doc.Schema.ResolveAlias(arguments[0]), arguments[1]);

            string operID = doc.GetText(coord);
            // Both null and "" mean the row has no operation, so the form is not opened.
            if (String.IsNullOrEmpty(operID))
            {
                ClientLogger.Debug("Операция по выбранной строке отсутствует");
                MessageBox.Show("Операция по выбранной строке отсутствует.",
                    "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return null;
            }

            FormOperationTree formOp = new FormOperationTree(operID);
            formOp.ShowDialog();

            return null;
        }

        #endregion
    }
}
