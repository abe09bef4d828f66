// Stand-in for Microsoft Excel and its interop assembly (Microsoft.Office.Interop.Excel), which can't be had
// here: an application that keeps the workbooks it is asked to open, with the members the client calls.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        bool Visible { get; set; }

        Workbooks Workbooks { get; }
    }

    public class ApplicationClass : Application
    {
        private readonly Workbooks m_workbooks = new Workbooks();

        public bool Visible { get; set; }

        public Workbooks Workbooks
        {
            get { return m_workbooks; }
        }
    }

    public class Workbooks : List<Workbook>
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            if (!File.Exists(Filename))
            {
                throw new FileNotFoundException("Файл не найден", Filename);
            }
            Workbook workbook = new Workbook(Path.GetFullPath(Filename));
            Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        public Workbook(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
    }
}
