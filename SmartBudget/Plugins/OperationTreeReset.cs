/*
 * Resets the operation of the cell at the cursor. A copy of the current coordinates is pointed at
 * a table and column. By default these are alias "2" and column "OPER"; otherwise they are the
 * first two arguments. The copy is passed to ResetOperation, and a false result shows an error
 * box.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин сброса операции
    /// </summary>
    [CallParameters("DOCUMENT, ARGS, CUR_COORD")]
    public class OperationTreeReset : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);

            IDocument doc = (IDocument)callParameters[0];
            string[] arguments = callParameters[1] as string[];
            IDataCoordinates coord = (IDataCoordinates)callParameters[2];

            // For example, {"3","X"} resolves alias "3" through the schema and targets column "X";
            // a one-element array throws.
            coord = (arguments == null) ? coord.SmartCopy(doc.Schema.ResolveAlias("2"), "OPER") :
                                          coord.SmartCopy(doc.Schema.ResolveAlias(arguments[0]), arguments[1]);

            if (!OperationTree.ResetOperation(doc, coord))
            {
                MessageBox.Show("Ошибка изменения операции.",
                    "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return null;
        }

        #endregion
    }
}
