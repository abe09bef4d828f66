/*
 * Raises three ColumnHandler events through virtual methods that subclasses may override. Each
 * method returns true when nobody is subscribed. With several subscribers, a multicast call
 * returns only the last subscriber's result, so an earlier false is lost.
 */
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Controls
{
    public class BaseEventsProvider : IBaseEventsProvider
    {
        public event ColumnHandler CallDictionary;
        public event ColumnHandler Validate;
        public event ColumnHandler Changed;
        #region IBaseEventsProvider Members

        public virtual bool OnCallDictionary(IDataCoordinates coord, object value)
        {
            if (CallDictionary == null)
                return true;
            return CallDictionary(coord, value);
        }

        public virtual bool OnValidate(IDataCoordinates coord, object value)
        {
            if (Validate == null)
                return true;
            return Validate(coord, value);
        }

        public virtual bool OnChanged(IDataCoordinates coord, object value)
        {
            if (Changed == null)
                return true;
            return Changed(coord, value);
        }

        #endregion
    }
}
