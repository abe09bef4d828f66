namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Сообщения документа его представлению (Document.SendMessage)
    /// </summary>
    public enum GUISubMessage
    {
        /// <summary>Элемент управления алиаса - только для чтения (или нет)</summary>
        AliasReadOnly,
        /// <summary>Выпадающий список алиаса - с пустой строкой (или без нее)</summary>
        AliasComboEmptyRow
    }

    /// <summary>
    /// Аргумент сообщения: алиас ("номер_таблицы.ПОЛЕ" или код элемента) и значение признака
    /// </summary>
    public class GUISubMessageArg
    {
        public GUISubMessageArg(string alias, bool value)
        {
            Alias = alias;
            Value = value;
        }

        public string Alias { get; private set; }

        public bool Value { get; private set; }
    }
}
