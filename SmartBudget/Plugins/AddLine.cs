/*
 * Adds a row to a multi-row document table at the cursor position, and warns the user when no
 * table position is selected.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Элемент управления -> Добавить строку
    /// </summary>
    [CallParameters("DOCUMENT, CUR_COORD")]
    public class AddLine : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // The as-cast makes a wrong-typed coordinate null, so a missing, wrong or empty
            // position all end in the warning instead of an exception.
            IDataCoordinates coord = callParameters[1] as IDataCoordinates;
            if (coord == null || coord.IsEmpty())
            {
                MessageBox.Show("Выберите таблицу для добавления строки.",
                    "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return null;
            }

            ((IMultiRow)(IDocument)callParameters[0]).AddRow(coord);
            // The result is always null; the row is added on the line above through a cast of the
            // document to IMultiRow.
            return null;
        }
        #endregion
    }
}
