/*
 * Holds a SQL column type and size, and computes once the type text used in CREATE TABLE column
 * definitions.
 */
using System;
using System.Data;

namespace VALSANO.Web.SmartBudget.KSBase
{
    public class TypeContainer
    {
        private readonly string m_resultString;

        private readonly SqlDbType m_type;

        private readonly int m_columnSize;

        public SqlDbType Type
        {
            get { return m_type; }
        }

        public int ColumnSize
        {
            get { return m_columnSize; }
        }


        public TypeContainer(SqlDbType type, int size)
        {
            m_type = type;
            m_columnSize = size;
            m_resultString = MakeString();
        }


        /// <summary>
        /// VarChar 50 gives VarChar(50), Decimal 18 gives Decimal(18,2) with the size as precision
        /// and the scale fixed at 2, and other types such as Int give only the name, ignoring the
        /// size.
        /// </summary>
        private string MakeString()
        {
            if (Type == SqlDbType.VarChar || Type == SqlDbType.Char)
            {
                return string.Format("{0}({1})", Type, ColumnSize);
            }
            if (Type == SqlDbType.Decimal)
            {
                return string.Format("{0}({1},2)", Type, ColumnSize);
            }
            return Type.ToString();
        }

        public override string ToString()
        {
            return m_resultString;
        }
    }
}
