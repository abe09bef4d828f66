using System.Collections.Specialized;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IControlView : IBaseEvents, IDrawable
    {
        /// <summary>
        /// получает/устанавливает отступ контрола от левой границы формы
        /// </summary>
        int Left { get; set; }
        /// <summary>
        /// получает/устанавливает отступ контрола от верхней границы формы
        /// </summary>
        int Top { get; set; }

        /// <summary>
        /// Read-only; position is set through Left and Top.
        /// </summary>
        System.Drawing.Rectangle Bounds { get; }

        /// <summary>
        /// получает/устанавливает видимость контрола
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// получает/устанавливает активность контрола
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// определяет находится ли контрол в состоянии редактирования
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Lets the owner hook into drawing the control.
        /// </summary>
        event PaintEventHandler Paint;

        /// <summary>
        /// Returns the control's current value as text.
        /// </summary>
        string GetText();

        /// <summary>
        /// устанавливает значение контрола
        /// </summary>
        /// <param name="coord">данные для выделения значения необходимого контрола</param>
        /// <param name="value">новое значение</param>
        /// <returns></returns>
        bool SetValue(IDataCoordinates coord, object value);
        /// <summary>
        /// запрос обновления состояния
        /// </summary>
        /// <returns></returns>
        bool Update();

        /// <summary>
        /// Устанавливает нестандартные атрибуты контрола, не представленные в виде членов класса.
        /// Например, для грида стили столбцов указанные через GridLayout
        /// </summary>
        /// <param name="attributesDictionary"></param>
        void SetReflectedControlAttribs(StringDictionary attributesDictionary);

        /// <summary>
        /// Привязка Anchors
        /// </summary>
        /// <param name="withExtend">Изменение размеров контрола.</param>
        void BindAnchors(bool withExtend);
    }
}
