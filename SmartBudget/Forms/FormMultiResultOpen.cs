/*
 * Shows one button per book file of a report split into several books and opens the book the user
 * picks. The constructor with arguments stores the file list and a report type. The Load handler
 * then adds the buttons below the label, numbering them from 1 in list order, keeping each path in
 * the button's Tag, and sizing the form to fit. A click reads the path back from the Tag and
 * starts it through ReportClass.RunProcess, renaming it to .xls first for type 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormMultiResultOpen : Form
    {
        private List<string> result;
        /// <summary>
        /// 65 is where the label ends (top 20 plus height 45), so the first button starts under it.
        /// </summary>
        private int lastTop = 65;
        private int spacing = 20;
        private int type;
        public FormMultiResultOpen()
        {
            InitializeComponent();
        }

        public FormMultiResultOpen(List<string> resultList, int repType)
        {
            InitializeComponent();
            result = resultList;
            type = repType;
        }

        /// <summary>
        /// Each button takes 3 * spacing = 60 pixels of height, so with two books lastTop ends at 185
        /// and the form height becomes 185 + 40 = 225.
        /// </summary>
        private void FormMultiResultOpen_Load(object sender, EventArgs e)
        {
            int c = 0;
            foreach (string x in result)
            {
                c++;
                createBtn(x, c);
            }
            this.Height = lastTop + spacing * 2;
        }

        private void createBtn(string nameBook, int numBook)
        {
            Button b = new Button();
            // The first button spans 85 to 125, and the next one starts at 145, leaving a 20-pixel
            // gap between buttons.
            b.Top = lastTop + spacing;
            b.Height = spacing * 2;
            b.Width = this.Width - spacing;
            b.Left = 10;
            lastTop += spacing * 3;
            b.Text = string.Format("Книга {0}", numBook);
            b.Tag = nameBook;
            b.Click += new EventHandler(openBook);
            this.Controls.Add(b);
        }

        private void openBook(object sender, EventArgs e)
        {
            // Types other than 0 to 3 match no case, so the click does nothing.
            switch (type)
            {
                case 0:
                case 2:
                case 3:
                    ReportClass.RunProcess((sender as Button).Tag.ToString(), " ");
                    break;
                case 1:
                    FileInfo fInfo = new FileInfo((sender as Button).Tag.ToString());
                    // Only the extension changes; a second click on the same button finds the file
                    // already renamed and opens it again.
                    string xlsName = Path.ChangeExtension(fInfo.FullName, ".xls");
                    if (fInfo.Exists)
                    {
                        // MoveTo throws an IOException if a file with the .xls name already exists
                        // while the original is still present.
                        fInfo.MoveTo(xlsName);
                    }
                    ReportClass.RunProcess(xlsName, " ");
                    break;
            }
        }

    }
}
