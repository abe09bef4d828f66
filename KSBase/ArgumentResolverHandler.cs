/*
 * Delegate taking an argument, a tool key and all arguments, returning an object.
 */
namespace VALSANO.Web.SmartBudget.KSBase
{
    public delegate object ArgumentResolverHandler(string arg, string pressedToolKey, string[] args);
}
