using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RegClass.Tests
{
    public class LicenseCheckTests : HostTest
    {
        [Fact]
        public void LicenseInUseWarnsAndMarksEveryDrawingUnlicensed()
        {
            WriteLicense(PluginFolder, "land4.lic", "CUSTOMER Acme isv=dalvinix", "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027 uncounted");
            Document first = AcApp.DocumentManager.MdiActiveDocument;
            AcApp.DocumentManager.Add("acad.dwt");
            Answer("Continue with unlicensed version");
            Start("1");

            Assert.Single(Dialogs);
            Assert.Contains("All Land4 licenses in the license file are in use. | [Load a different license file] | [Continue with unlicensed version]", Dialogs[0]);
            Assert.Equal("Acme", LandClass.company);
            Assert.False(LandClass.LicenseOk);
            Assert.Equal(0, LicenseRecord(first));
            Assert.Equal(0, LicenseRecord(AcApp.DocumentManager.MdiActiveDocument));
        }

        [Fact]
        public void ProductsAreCheckedOutCommercialByExpiryThenDemoThenStudentWithoutGs()
        {
            WriteLicense(PluginFolder, "land4.lic",
                "LICENSE dalvinix L4AD-STUDENT 9.0 31-dec-2026 uncounted",
                "LICENSE dalvinix L4AD-DEMO 9.0 31-jan-2027 uncounted",
                "LICENSE dalvinix L4AD-2023 9.0 31-dec-2028 uncounted",
                "LICENSE dalvinix L4AD-GS 9.0 permanent uncounted",
                "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027 uncounted");
            Answer("Continue with unlicensed version");
            Start("1");

            string[] checkouts = Regex.Matches(Log, "Checkout of product: ([^;]+);").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "L4AD-2022", "L4AD-2023", "L4AD-DEMO", "L4AD-STUDENT" }, checkouts);
        }

        [Fact]
        public void SeveralLicenseFilesGiveTheSelectDialog()
        {
            WriteLicense(PluginFolder, "a.lic", "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027 uncounted");
            WriteLicense(PluginFolder, "b.lic", "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027 uncounted");
            Answer("Continue with unlicensed version");
            Start("1");

            Assert.Single(Dialogs);
            Assert.Contains("More than one Land4 license file found in directory. | [Select license file]", Dialogs[0]);
        }

        [Fact]
        public void LoadLicenseFileCopiesTheChosenFileBesideThePluginAndChecksAgain()
        {
            Directory.CreateDirectory(Data);
            string chosen = WriteLicense(Data, "new.lic", "CUSTOMER Northwind", "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027 uncounted");
            Answer("Load license file", chosen, "Continue with unlicensed version");
            Start("1");

            Assert.Equal(3, Dialogs.Count);
            Assert.StartsWith("Select a license file", Dialogs[1]);
            Assert.Contains("All Land4 licenses in the license file are in use.", Dialogs[2]);
            Assert.True(File.Exists(Path.Combine(PluginFolder, "new.lic")));
            Assert.Equal("Northwind", LandClass.company);
            Assert.False(LandClass.LicenseOk);
        }

        [Fact]
        public void LicenseFileWithoutProductsIsReported()
        {
            WriteLicense(PluginFolder, "land4.lic", "CUSTOMER Acme");
            Answer("OK");
            Start("1");

            Assert.Single(Dialogs);
            Assert.Contains("Could not find rml_products for this license file.", Dialogs[0]);
            Assert.Contains("There are problems with a new selected license file.", Output.ToString());
            Assert.False(LandClass.LicenseOk);
        }

        [Fact]
        public void LicenseFileThatCannotBeReadIsReported()
        {
            File.WriteAllText(Path.Combine(PluginFolder, "land4.lic"), "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027\0\u0001");
            Start("1");

            Assert.Empty(Dialogs);
            Assert.Contains("rlm_init returns status: ", Log);
            Assert.Contains("There are problems with a new selected license file.", Output.ToString());
        }
    }
}
