using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Справочники полей формы документа (атрибуты поля dictionary, dictfields, columnsfields) для отбора значений
    /// </summary>
    public class MacroProcessor
    {
        private readonly Document m_document;

        public MacroProcessor(Document document)
        {
            m_document = document;
        }

        /// <summary>
        /// Загруженный справочник поля с координатами coord: значения - его поля dictfields, поля документа для них -
        /// columnsfields; null - у поля нет справочника или он не загружен
        /// </summary>
        public Dictionary GetDictionary(IDataCoordinates coord)
        {
            ColumnDescription cd = m_document.GetControl(coord);
            if (cd == null || Misc.IsStringEmpty(cd.Attributes["dictionary"]))
            {
                return null;
            }
            Dictionary dictionary = Dictionary.PrepareDictionary(cd.Attributes["dictionary"], (cd.Attributes["dictfields"] ?? "").Split(','));
            dictionary.CallParams.ColumnsFields = cd.Attributes["columnsfields"];
            return dictionary.GetDictionaryWithProgress() ? dictionary : null;
        }
    }
}
