/*
 * Checks ReportService's hashing and zipping against a small report tree built in a fresh
 * temporary folder: a NEW_REP folder with two template files and a MODULES folder holding one
 * module at its top and one in a lib subfolder. The constructor builds the tree before each test
 * and Dispose deletes it, so tests share no files. ZipEntries reopens each produced archive and
 * lists its file names for comparison.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Services;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Хэш файла (GH) и архивы модулей и шаблонов отчетов (PrMs, PrTt) на файлах, созданных тестом
    /// </summary>
    public class ReportServiceTests : IDisposable
    {
        /// <summary>
        /// A new Guid for each instance keeps the folders of different test instances apart.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "ksreport_" + Guid.NewGuid().ToString("N"));

        public ReportServiceTests()
        {
            Directory.CreateDirectory(Path.Combine(m_root, "NEW_REP", "MODULES", "lib"));
            File.WriteAllText(Path.Combine(m_root, "NEW_REP", "MODULES", "main.bas"), "main");
            File.WriteAllText(Path.Combine(m_root, "NEW_REP", "MODULES", "lib", "util.bas"), "util");
            File.WriteAllText(Path.Combine(m_root, "NEW_REP", "pp.xlt"), "template");
            File.WriteAllText(Path.Combine(m_root, "NEW_REP", "other.xlt"), "other");
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        private string[] ZipEntries(string zipFile)
        {
            using (ZipFile zip = new ZipFile(zipFile))
            {
                // Directory entries are dropped and the names sorted, so the comparison ignores
                // the order the archive stores them in. Zip entry names use '/', which is why the
                // expected name is lib/util.bas.
                return zip.Cast<ZipEntry>().Where(e => e.IsFile).Select(e => e.Name).OrderBy(n => n).ToArray();
            }
        }

        [Fact]
        public void GetHashGivesMd5OfFileAndNullForMissingFile()
        {
            string outDir = Path.Combine(m_root, "NEW_REP");
            byte[] hash = ReportService.GetHash("pp.xlt", outDir);
            // File.WriteAllText wrote "template" as UTF-8 without a byte order mark, so the MD5 of
            // those same bytes equals the MD5 of the file's contents.
            Assert.Equal(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes("template")), hash);
            Assert.Null(ReportService.GetHash("missing.xlt", outDir));
        }

        [Fact]
        public void PrepareModulesZipsModulesWithSubfolders()
        {
            // OUT does not exist yet, so the test relies on PrepareModules creating it.
            string outDir = Path.Combine(m_root, "TEMP", "OUT");
            Assert.True(ReportService.PrepareModules(Path.Combine(m_root, "NEW_REP"), outDir).S);
            // The subfolder survives inside MODULES.zip as a relative path.
            Assert.Equal(new[] { "lib/util.bas", "main.bas" }, ZipEntries(Path.Combine(outDir, "MODULES.zip")));
        }

        [Fact]
        public void PrepareModulesReportsMissingReportFolderInData()
        {
            // A missing report folder is expected to come back in the result rather than as an
            // exception.
            ServerQueryResult result = ReportService.PrepareModules(Path.Combine(m_root, "NONE"), Path.Combine(m_root, "OUT"));
            Assert.Equal(false, result.D);
            Assert.Equal("Модули не найдены", result.U);
        }

        [Fact]
        public void PrepareTemplateZipsOnlyTheNamedTemplate()
        {
            string outDir = Path.Combine(m_root, "TEMP", "OUT");
            Assert.True(ReportService.PrepareTemplate("pp", Path.Combine(m_root, "NEW_REP"), outDir).S);
            // other.xlt lies beside pp.xlt in the same folder but must stay out of pp.zip.
            Assert.Equal(new[] { "pp.xlt" }, ZipEntries(Path.Combine(outDir, "pp.zip")));
            Assert.False(ReportService.PrepareTemplate("pp", Path.Combine(m_root, "NONE"), Path.Combine(m_root, "OUT2")).S);
        }
    }
}
