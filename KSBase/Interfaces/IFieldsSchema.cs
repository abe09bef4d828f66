/*
 * Contract returning a field's maximum length by field name.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IFieldsSchema
    {
        int GetMaxLength(string field);
    }
}
