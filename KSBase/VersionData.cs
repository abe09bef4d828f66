/*
 * Parses a four-part version string and orders versions part by part: Major, then Minor, Build and
 * Revision.
 */
using System;

namespace VALSANO.Web.SmartBudget.KSBase
{
    public class VersionData
    {
        private readonly string m_versionStr;
        private readonly int m_major;
        private readonly int m_minor;
        private readonly int m_build;
        private readonly int m_revision;

        public int Major { get { return m_major; } }

        public int Minor { get { return m_minor; } }

        public int Build { get { return m_build; } }

        public int Revision { get { return m_revision; } }

        public static bool operator >(VersionData v1, VersionData v2)
        {
            if (v1.Major > v2.Major)
                return true;
            if (v1.Major < v2.Major)
                return false;
            if (v1.Minor > v2.Minor)
                return true;
            if (v1.Minor < v2.Minor)
                return false;
            if (v1.Build > v2.Build)
                return true;
            if (v1.Build < v2.Build)
                return false;
            if (v1.Revision > v2.Revision)
                return true;
            return false;
        }

        public static bool operator <(VersionData v1, VersionData v2)
        {
            return v2 > v1;
        }

        public VersionData(string version, char splitter)
        {
            m_versionStr = version;
            string[] arr = version.Split(splitter);
            if (arr.Length < 4)
                throw new Exception("Число составных частей версии меньше 4-х.");
            m_major = int.Parse(arr[0]);
            m_minor = int.Parse(arr[1]);
            m_build = int.Parse(arr[2]);
            m_revision = int.Parse(arr[3]);
        }

        public override string ToString()
        {
            // Returns the original text, including any extra parts.
            return m_versionStr;
        }
    }
}
