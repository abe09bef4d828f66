// Stand-in for the Allabex report engine's report objects, which can't be had here: the report
// controls, selections and groups that the client sends packed and the server reads.
using System;
using System.Collections.Generic;

namespace Allabex.Reports
{
    [Serializable]
    public class ReportControls
    {
        public List<ReportCommonControl> m_commonControls = new List<ReportCommonControl>();
        public List<ReportOtbor> m_otbors = new List<ReportOtbor>();
        public List<ReportsGroup> m_groups = new List<ReportsGroup>();
        public string m_user;
        public bool UseVariant;
        public string getActiveVariant { get; set; }
        public object Link;

        public IEnumerable<ReportCommonControl> CommonControls()
        {
            return m_commonControls;
        }

        public IEnumerable<ReportOtbor> Otbors()
        {
            return m_otbors;
        }

        public ReportsGroup[] Groups()
        {
            return m_groups.ToArray();
        }
    }

    [Serializable]
    public class ReportCommonControl
    {
        public int SelectedLink;
        public string Value;
        public string Code;
        public string ControlType;
        public string Source;
        public bool Save;
    }

    [Serializable]
    public class ReportOtbor
    {
        public string SelectedLinks;
        public object SelectedUserSquery;
    }

    [Serializable]
    public class ReportsGroup
    {
        public object SelectedLink;
    }
}
