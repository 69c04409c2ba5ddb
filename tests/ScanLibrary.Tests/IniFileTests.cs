/*
 * Tests IniFile. Writing a key twice keeps only the last value, and a key that was never written
 * reads as "". Section and key names read back without regard to case, even through a path whose /
 * were turned into \. removeDuplicates folds every section into one [Parameters] section, and the
 * later duplicate wins.
 */
using System.IO;
using IniPdfwriter;
using Xunit;

namespace ScanLibrary.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void WrittenValuesAreReadBack()
        {
            string path = Path.GetTempFileName();
            // The temp file is deleted so IniFile starts from a missing file.
            File.Delete(path);
            IniFile ini = new IniFile(path);
            ini.IniWriteValue("Scan", "Device", "First");
            ini.IniWriteValue("Log", "Level", "INFO");
            ini.IniWriteValue("Scan", "Device", "Second");

            Assert.Equal("Second", ini.IniReadValue("Scan", "Device"));
            Assert.Equal("INFO", new IniFile(path.Replace('/', '\\')).IniReadValue("log", "level"));
            Assert.Equal("", ini.IniReadValue("Scan", "Missing"));
            // The rewrite of Device must replace its line rather than add one, so the file holds
            // exactly four lines.
            Assert.Equal(4, File.ReadAllLines(path).Length);
        }

        [Fact]
        public void RemoveDuplicatesCollapsesIntoParameters()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[]
            {
                "[Scan]", "Level=INFO", "Path=C:\\scans\\[2026]", "",
                "  [Log]", "Level = ERROR", "Size=1"
            });

            IniFile.removeDuplicates(path);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("[Parameters]", lines[0]);
            // That is [Parameters] plus Level, Path and Size: the two Level lines and the blank
            // line do not survive, and the indented "  [Log]" still counts as a section header.
            Assert.Equal(4, lines.Length);
            IniFile ini = new IniFile(path);
            // The later "Level = ERROR", with spaces around =, beats the earlier Level=INFO.
            Assert.Equal("ERROR", ini.IniReadValue("Parameters", "Level"));
            Assert.Equal("C:\\scans\\[2026]", ini.IniReadValue("Parameters", "Path"));
            Assert.Equal("1", ini.IniReadValue("Parameters", "Size"));
        }
    }
}
