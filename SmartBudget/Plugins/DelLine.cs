/*
 * Deletes the row at the cursor position from a multi-row document table, and warns the user when
 * no table position is selected.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Элемент управления -> Удалить строку
    /// </summary>
    [CallParameters("DOCUMENT, CUR_COORD")]
    public class DelLine : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // A missing, wrong-typed or empty coordinate leads to the warning instead of an
            // exception.
            IDataCoordinates coord = callParameters[1] as IDataCoordinates;
            if (coord == null || coord.IsEmpty())
            {
                MessageBox.Show("Выберите таблицу для удаления строки.",
                    "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return null;
            }

            ((IMultiRow)callParameters[0]).DeleteRow(coord);
            // The result is always null; the deletion happens on the line above through a cast of
            // the document to IMultiRow.
            return null;
        }
        #endregion
    }
}
