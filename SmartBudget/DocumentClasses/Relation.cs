using System.Collections.ObjectModel;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Таблица документа: алиас, уровень вложенности, алиас родительской таблицы, номер таблицы
    /// </summary>
    public class Relation
    {
        public Relation(string alias, int level, string parentAlias, string number)
        {
            Alias = alias;
            Level = level;
            ParentAlias = parentAlias;
            Number = number;
        }

        public string Alias { get; private set; }

        public int Level { get; private set; }

        public string ParentAlias { get; private set; }

        public string Number { get; private set; }
    }

    /// <summary>
    /// Связи таблиц документа по алиасу
    /// </summary>
    public class RelationCollection : KeyedCollection<string, Relation>
    {
        protected override string GetKeyForItem(Relation item)
        {
            return item.Alias;
        }
    }
}
