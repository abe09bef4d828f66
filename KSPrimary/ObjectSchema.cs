using System;
using System.Data;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Схема объекта (документа): свойства, поля, алиасы, значения и таблицы схемы
    /// </summary>
    [Serializable]
    public class ObjectSchema
    {
        public DataSet ObjectProperties { get; set; }
        public DataSet ObjectFields { get; set; }
        public DataSet ObjectAliases { get; set; }
        public DataSet DocumentValues { get; set; }
        public DataSet SchemaTables { get; set; }
    }
}
