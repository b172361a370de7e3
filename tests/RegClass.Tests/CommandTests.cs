using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RegClass.Tests
{
    public class CommandTests : HostTest
    {
        [Fact]
        public void LinfoShowsThereIsNoValidLicense()
        {
            Start("0");
            Answer("Continue");
            Type("LINFO");

            Assert.Equal(new[] { "Dalvinix Warning / Info | 500x200 | Obtain new license from | www.vendor.example | There is no valid license. | [Continue]" }, Dialogs);
        }

        [Fact]
        public void LL4LoadsTheCultureMenuWhichTheLicenseCheckUnloadsThenUnloadsAndNoChangesNothing()
        {
            string loaded = null;
            string choice = Path.Combine(Data, "AutoCAD", "Profile", "Land4424Settings", "LoadLand4");
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            Start("0");
            AcApp.DocumentManager.MdiActiveDocument.CommandEnded += (sender, e) => loaded = loaded ?? (e.GlobalCommandName == "CUILOAD" ? File.ReadAllText(MainMenuFile).Trim() : null);
            Answer("Continue with unlicensed version");
            Type("LL4", "Y\n");

            Assert.Contains("Do you want to load 'Land4' application (Y/N)? : ", Output.ToString());
            Assert.Equal("1", File.ReadAllText(choice));
            Assert.Equal(new[] { "land4de.cuix", "land4dk.cuix", "land4se.cuix", "land4uk.cuix" }, Directory.GetFiles(MenuFolder).Select(Path.GetFileName).OrderBy(f => f));
            Assert.Equal(Path.Combine(MenuFolder, "land4uk.cuix").ToLower(), loaded);
            Assert.Contains("No valid Land4 license file found.", Assert.Single(Dialogs));
            Assert.Contains("'Land4' application can't be loaded due to a problem with a license file.", Output.ToString());
            Assert.Equal("", File.ReadAllText(MainMenuFile).Trim());

            Type("LL4", "Y\n");
            Assert.Contains("Do you want to unload 'Land4' application (Y/N)? : ", Output.ToString());
            Assert.Equal("0", File.ReadAllText(choice));

            Type("LL4", "N\n");
            Assert.Equal("0", File.ReadAllText(choice));
            Assert.Single(Dialogs);
        }

        [Fact]
        public void UnloadLicDeletesTheLicenseFileAndUnloadsTheMenu()
        {
            string license = WriteLicense(PluginFolder, "land4.lic", "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027 uncounted");
            Start("0");
            InstallMenus();
            File.WriteAllText(MainMenuFile, Path.Combine(MenuFolder, "land4dk.cuix").ToLower());
            Type("UNLOADLIC");

            Assert.False(File.Exists(license));
            Assert.Equal("", File.ReadAllText(MainMenuFile).Trim());
            Assert.False(LandClass.LicenseOk);
            Assert.Equal(0, LicenseRecord(AcApp.DocumentManager.MdiActiveDocument));
        }

        [Fact]
        public void UnloadLicWithSeveralFilesDeletesTheChosenOneAndWithNoneAlerts()
        {
            string chosen = WriteLicense(PluginFolder, "a.lic", "CUSTOMER A");
            string other = WriteLicense(PluginFolder, "b.lic", "CUSTOMER B");
            Start("0");
            Answer(chosen);
            Type("UNLOADLIC");

            Assert.StartsWith("Select a license file to delete it and unload Land4.", Assert.Single(Dialogs));
            Assert.False(File.Exists(chosen));
            Assert.True(File.Exists(other));

            File.Delete(other);
            Type("UNLOADLIC");
            Assert.Contains("No license files found in application directory.", Output.ToString());
        }

        [Fact]
        public void CheckLicenseLispFunctionGivesTwoOnlyWhenLicensed()
        {
            Start("0");
            Type("(CheckLicense)");
            RLMLicense.SetLicenseValid(1);
            Type("(checklicense)");

            Assert.Equal(new[] { "-1", "2" }, Output.ToString().Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
