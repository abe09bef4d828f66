using System;
using System.Linq;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Макрокоманды формы документа
    /// </summary>
    public static class MacroCommand
    {
        /// <summary>
        /// Поля ввода controls (алиасы "номер_таблицы.ПОЛЕ" или коды полей формы через запятую) недоступны, если значение
        /// поля field - одно из values (через запятую), иначе доступны; true - недоступны
        /// </summary>
        public static object DisableControlsByValues(Document doc, string controls, string field, string values)
        {
            string[][] coord = doc.GetCallAliases(field);
            string value = coord.Length == 0 ? "" : doc.GetText(new DataCoordinates(coord[0][0], coord[0][1]));
            bool disable = values.Split(',').Any(v => v.Trim() == value);
            foreach (string control in controls.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0))
            {
                if (!doc.View.SetEnabled(control, !disable))
                {
                    ClientLogger.Error(String.Format("Нет поля {0} в форме документа {1}.", control, doc.Schema.ObjectCode));
                }
            }
            return disable;
        }
    }
}
