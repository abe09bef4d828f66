using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Форма, положение и размер которой сохраняются между запусками (по имени формы или по заданному ключу)
    /// </summary>
    public class BoundsStorableForm : Form
    {
        /// <summary>
        /// Окно, показанное ShowDialog и не освобожденное, не разбирается финализатором: в Mono Form.Dispose из
        /// потока финализатора раскладывает окно-владельца, что падает в GDI+ и завершает программу
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }
        }

        public void LoadBounds()
        {
            LoadBounds(Name);
        }

        public void SaveBounds()
        {
            SaveBounds(Name);
        }

        /// <summary>
        /// Восстанавливает сохраненные под ключом положение и размер, если они видны на экране
        /// </summary>
        public void LoadBounds(string key)
        {
            try
            {
                string path = BoundsPath(key);
                if (!File.Exists(path))
                {
                    return;
                }
                int[] b = File.ReadAllText(path).Split(';').Select(int.Parse).ToArray();
                var bounds = new Rectangle(b[0], b[1], b[2], b[3]);
                if (Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(bounds)))
                {
                    StartPosition = FormStartPosition.Manual;
                    Bounds = bounds;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка чтения положения окна {0}. ", key), ex);
            }
        }

        /// <summary>
        /// Сохраняет под ключом положение и размер окна (в обычном состоянии)
        /// </summary>
        public void SaveBounds(string key)
        {
            try
            {
                Rectangle b = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
                string path = BoundsPath(key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, String.Format("{0};{1};{2};{3}", b.X, b.Y, b.Width, b.Height));
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка сохранения положения окна {0}. ", key), ex);
            }
        }

        private static string BoundsPath(string key)
        {
            return Path.Combine(Mapper.LocalPath, "Bounds", Mapper.GetFileName(key) + ".txt");
        }
    }
}
