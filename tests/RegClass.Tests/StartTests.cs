using System.IO;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RegClass.Tests
{
    public class StartTests : HostTest
    {
        private string SavedChoice
        {
            get { return File.ReadAllText(Path.Combine(Data, "AutoCAD", "Profile", "Land4424Settings", "LoadLand4")); }
        }

        [Fact]
        public void StartWithoutLicenseFileWarnsMarksUnlicensedAndUnloadsTheMenu()
        {
            File.WriteAllText(MainMenuFile, Path.Combine(MenuFolder, "land4dk.cuix").ToLower());
            Answer("Continue with unlicensed version");
            Start("1");

            Assert.Equal(new[] { "Dalvinix Warning / Info | 500x200 | Obtain license from | www.vendor.example | No valid Land4 license file found. | [Load license file] | [Continue with unlicensed version]" }, Dialogs);
            Assert.False(LandClass.LicenseOk);
            Assert.Equal(0, LicenseRecord(AcApp.DocumentManager.MdiActiveDocument));
            Assert.Equal("", File.ReadAllText(MainMenuFile).Trim());
            Assert.Equal(new object[] { 1, 1 }, new[] { AcApp.GetSystemVariable("FILEDIA"), AcApp.GetSystemVariable("CMDECHO") });
        }

        [Fact]
        public void FirstStartAsksAndYesSavesTheChoiceAndChecksTheLicense()
        {
            Answer("Yes", "Continue with unlicensed version");
            Load();

            Assert.Equal(2, Dialogs.Count);
            Assert.Contains("Do you want to load 'Land4' app. now and save the option for future use?", Dialogs[0]);
            Assert.Contains("No valid Land4 license file found.", Dialogs[1]);
            Assert.Equal("1", SavedChoice);
        }

        [Fact]
        public void FirstStartAnsweredNoSavesTheChoiceWithoutCheck()
        {
            Answer("No");
            Load();

            Assert.Single(Dialogs);
            Assert.Equal("0", SavedChoice);
            Assert.False(LandClass.LicenseOk);
        }

        [Fact]
        public void OlderAutoCadIsUnlicensedAndRefusesTheLand4Menu()
        {
            AcApp.SetSystemVariable("ACADVER", "23.1s");
            InstallMenus();
            Load();
            Type("LL4", "Y\n");
            Type("CUILOAD \"" + Path.Combine(MenuFolder, "land4dk.cuix") + "\"");

            Assert.Empty(Dialogs);
            Assert.Equal(0, LicenseRecord(AcApp.DocumentManager.MdiActiveDocument));
            Assert.DoesNotContain("Land4' application (Y/N)?", Output.ToString());
            Assert.Contains("This version of Land4 Software can be loaded into AutoCAD 2022 or higher.", Output.ToString());
            Assert.Equal("", File.ReadAllText(MainMenuFile).Trim());
        }
    }
}
