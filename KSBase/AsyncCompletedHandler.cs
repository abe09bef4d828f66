/*
 * Delegate reporting an OperationResult from a sender when an operation completes.
 */
namespace VALSANO.Web.SmartBudget.KSBase
{
    public delegate void AsyncCompletedHandler(object sender, OperationResult result);
}
