/*
 * Immutable tree node holding an object code, a parent flag and a link; ToString shows the code,
 * or an empty string when it is null.
 */
using System;

namespace VALSANO.Web.SmartBudget.Classes
{
    public class TreeLeaf
    {
        public string ObjectCode
        {
            get; private set;
        }
        public bool IsParent
        {
            get; private set;
        }
        public string Link
        {
            get; private set;
        }


        public TreeLeaf(string objectCode, string parent, string link)
        {
            ObjectCode = objectCode;
            // Only the text "1" marks a parent; null or any other value gives false.
            IsParent = "1".Equals(parent, StringComparison.InvariantCultureIgnoreCase);
            Link = link;
        }


        public override string ToString()
        {
            if (ObjectCode == null)
                return "";

            return ObjectCode;
        }
    }
}
