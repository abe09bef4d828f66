using System;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Класс, описывающий координаты элементов в бюджете для элементов расположенных в многострочных контролах
    /// </summary>
    public class MultiRowCoord : DataCoordinates
    {
        #region Property

        /// <summary>
        /// Номер записи в текущем фильтре
        /// </summary>
        private int m_rowNum;

        public virtual int RowNum
        {
            get { return m_rowNum; }
            set { m_rowNum = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Starts at row 0.
        /// </summary>
        public MultiRowCoord(string alias, string fieldData) : this(alias, fieldData, 0)
        {
        }

        public MultiRowCoord(string alias, string fieldData, int rowNum) : base(alias, fieldData)
        {
            m_rowNum = rowNum;
        }

        #endregion

        #region Overrides of DataCoordinates

        /// <summary>
        /// Keeps the row number while moving to another field of the same alias.
        /// </summary>
        public override IDataCoordinates SmartCopy(string newAlias, string newField)
        {
            var multiCoords = new MultiRowCoord(newAlias, newField, RowNum);
            // Если алиасы не одинаковы то обнуляем номер строки
            if (!IsEmpty() && !Alias.Equals(multiCoords.Alias, StringComparison.InvariantCultureIgnoreCase))
                multiCoords.RowNum = 0;
            return multiCoords;
        }

        #endregion
    }
}
