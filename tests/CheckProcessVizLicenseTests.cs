/*
 * xUnit tests that check the ProcessViz licence check and the ApplicationSettings INI reader and
 * writer against real files. The licence test writes the shared Settings.ini so that it points
 * into a temporary folder. It then runs the check twice, once without a PROCVIZ.LIC file in that
 * folder and once with one. The settings tests use empty temporary files, and every test deletes
 * what it created in finally.
 */
using System;
using System.IO;
using Xunit;

namespace CheckProcessVizLicense
{
    public class CheckProcessVizLicenseTests
    {
        [Fact]
        public void LicenceCheckWritesNotLicensedOnlyBesideALicenceFile()
        {
            string settingspath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GALRAVIO\ProcessViz\Settings.ini";
            string folder = Directory.CreateTempSubdirectory().FullName;
            // The licence file is looked for in this folder, beside the ProcessViz.exe named here.
            string settings = "[General]\nPath=" + Path.Combine(folder, "ProcessViz.exe") + "\n";
            try
            {
                File.WriteAllText(settingspath, settings);
                // This static is cleared before each run so that both runs start from the same
                // state.
                ProcessVizLicense._ProcessVizPath = null;
                new ProcessVizLicense().CheckIfProcessVizIsLicensed();
                // Without a licence file, nothing may be written: the settings text must come back
                // unchanged.
                Assert.Equal(settings, File.ReadAllText(settingspath));

                File.WriteAllText(Path.Combine(folder, "PROCVIZ.LIC"), "licence");
                ProcessVizLicense._ProcessVizPath = null;
                new ProcessVizLicense().CheckIfProcessVizIsLicensed();
                // The value is False even with the file present, because the CrypKeyNET2 in this
                // document never returns 0 from GetAuthorization2.
                Assert.Equal("False", ApplicationSettings.ReadValue("General", "ProcessVizLicensed", settingspath));
            }
            finally
            {
                File.Delete(settingspath);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WrittenValueReadsBackAndReplacesTheOldOne()
        {
            string ini = Path.GetTempFileName();
            try
            {
                ApplicationSettings.WriteValue("General", "Path", "first", ini);
                ApplicationSettings.WriteValue("General", "Path", "second", ini);
                ApplicationSettings.WriteValue("Exception", "IsLicensed", "no", ini);
                // Lookup ignores case, and the second write replaced the first.
                Assert.Equal("second", ApplicationSettings.ReadValue("general", "PATH", ini));
                Assert.Equal("no", new ApplicationSettings { path = ini }.GetTemplates("Exception", "IsLicensed"));
                // Sections appear in the order they were first written, each line ending in \n.
                Assert.Equal("[General]\nPath=second\n[Exception]\nIsLicensed=no\n", File.ReadAllText(ini));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void SectionListsOnlyItsOwnKeysAndKeepsAnEqualsInAValue()
        {
            string ini = Path.GetTempFileName();
            try
            {
                File.WriteAllText(ini, "[General]\nPath=/opt/ProcessViz.exe\nQuery=a=b\nProcessVizLicensed=False\n[Exception]\nIsLicensed=no\n");
                // Only General's keys come back, in file order; Query=a=b still counts as the
                // single key Query.
                Assert.Equal(new[] { "Path", "Query", "ProcessVizLicensed" }, ApplicationSettings.ReadValue("General", ini));
            }
            finally
            {
                File.Delete(ini);
            }
        }
    }
}
