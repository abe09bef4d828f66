// Stands in for the Infragistics WinForms controls, which can't be had here: the shared appearance
// types and enums of Infragistics.Win.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>
    /// Holds the Infragistics.Win enums and the Appearance and FontData types with no drawing of
    /// their own. Appearance.ApplyTo copies only colours, font and alignment onto a
    /// DataGridViewCellStyle, and ResolveImage turns an image, key or index into an Image.
    /// </summary>
    public enum DefaultableBoolean { Default, True, False }
    public enum GradientStyle { Default, Vertical, Horizontal }
    public enum GradientAlignment { Default, Element }
    public enum Alpha { Default, Transparent }
    public enum ToolTipImage { Default, Info }
    public enum UIElementButtonStyle { Default, WindowsXPCommandButton, WindowsVistaButton, WindowsXPToolbarButton }
    public enum UIElementBorderStyle { Default, Dotted, Solid }
    public enum HeaderStyle { Default, XPThemed }
    public enum TextTrimming { Default, EllipsisCharacter }

    /// <summary>Look of an element; only colours, font, alignment and image reach the WinForms controls.</summary>
    public class Appearance
    {
        private object m_image;

        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public Alpha ThemedElementAlpha { get; set; }
        public string TextHAlignAsString { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public FontData FontData { get; } = new FontData();

        /// <summary>An Image, or the key or index of an image in the owner's image list.</summary>
        public object Image
        {
            get { return m_image; }
            set { m_image = value; Changed?.Invoke(); }
        }

        internal Action Changed;

        internal static Image ResolveImage(object image, ImageList list)
        {
            if (image is Image img)
            {
                return img;
            }
            if (list == null)
            {
                return null;
            }
            if (image is string key && list.Images.ContainsKey(key))
            {
                return list.Images[key];
            }
            return image is int index && index >= 0 && index < list.Images.Count ? list.Images[index] : null;
        }

        internal static void ApplyTo(Appearance a, DataGridViewCellStyle style, bool selection)
        {
            if (a == null)
            {
                return;
            }
            if (a.BackColor.A == 255 && selection)
            {
                style.SelectionBackColor = a.BackColor;
            }
            else if (a.BackColor.A == 255)
            {
                style.BackColor = a.BackColor;
            }
            if (!a.ForeColor.IsEmpty && selection)
            {
                style.SelectionForeColor = a.ForeColor;
            }
            else if (!a.ForeColor.IsEmpty)
            {
                style.ForeColor = a.ForeColor;
            }
            if (a.FontData.Name != null || a.FontData.SizeInPoints > 0 || a.FontData.BoldAsString == "True")
            {
                style.Font = new Font(a.FontData.Name ?? Control.DefaultFont.Name,
                    a.FontData.SizeInPoints > 0 ? a.FontData.SizeInPoints : Control.DefaultFont.SizeInPoints,
                    a.FontData.BoldAsString == "True" ? FontStyle.Bold : FontStyle.Regular);
            }
            if (a.TextHAlignAsString == "Right")
            {
                style.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            else if (a.TextHAlignAsString == "Center")
            {
                style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
        }
    }

    public class FontData
    {
        public string BoldAsString { get; set; }
        public string Name { get; set; }
        public float SizeInPoints { get; set; }
    }
}
