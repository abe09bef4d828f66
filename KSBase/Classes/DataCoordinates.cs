using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Класс, описывающий координаты элементов в бюджете
    /// </summary>
    public class DataCoordinates :
        IDataCoordinates
    {
        /// <summary>
        /// Алиас элемента
        /// </summary>
        private readonly string m_alias;
        /// <summary>
        /// Поле сущности
        /// Название, по которому можно найти данные в DataRow
        /// Название должно быть без префикса [pk_], [fk_] или [calc:]
        /// </summary>
        private string m_field;

        #region Property

        
        /// <summary>
        /// An empty alias marks empty coordinates; see IsEmpty.
        /// </summary>
        public string Alias
        { get { return m_alias; } }
        /// <summary>
        /// Field has a setter and Alias does not, so only the field can change after construction.
        /// </summary>
        public string Field
        {
            get { return m_field; }
            set { m_field = value; }
        }

        /// <summary>
        /// Returns a new instance on each call, so changing one result does not affect later
        /// results.
        /// </summary>
        public static DataCoordinates Empty
        {
            get { return new DataCoordinates("", ""); }
        }

        #endregion

        public DataCoordinates(string alias, string fieldData
            )
        {
            
            m_alias = alias;
            m_field = fieldData;
        }


        #region Public Functions

        /// <summary>
        /// Проверяет пустые ли координаты
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            // Only the alias is checked; a field value does not make coordinates non-empty.
            return Misc.IsStringEmpty(Alias);
        }

        /// <summary>
        /// Создает копию текущих координат со сменой алиаса и имени поля
        /// </summary>
        /// <param name="newAlias">Новый алиас</param>
        /// <param name="newField">Новый DataField</param>
        /// <returns></returns>
        public virtual IDataCoordinates SmartCopy(string newAlias, string newField)
        {
            // The base version keeps no state from the current object. Derived types override this
            // to carry their own data across.
            return new DataCoordinates(newAlias, newField);
        }

        public override string ToString()
        {
            return string.Format(
                "[{0},{1}]", m_alias, m_field
                );
        }
        #endregion
    }
}
