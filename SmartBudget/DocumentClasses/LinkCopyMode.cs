namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Режим связи копии документа с исходным документом
    /// </summary>
    public enum LinkCopyMode
    {
        /// <summary>Копия без связи</summary>
        None,
        /// <summary>Копия связана с исходным документом</summary>
        Linked,
        /// <summary>Копия связи</summary>
        LinkCopy,
        /// <summary>Копия без фактов</summary>
        WithoutFacts,
        /// <summary>Копия в черновики</summary>
        Draft,
        /// <summary>Все связи на уровне 0</summary>
        AllLinksLevel0
    }
}
