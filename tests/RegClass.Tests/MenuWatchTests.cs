using System.IO;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RegClass.Tests
{
    public class MenuWatchTests : HostTest
    {
        [Fact]
        public void Land4MenuLoadedAfterARefusedCheckoutIsCheckedAgainAndUnloaded()
        {
            string pathsWhileLoaded = null;
            WriteLicense(PluginFolder, "land4.lic", "LICENSE dalvinix L4AD-2022 9.0 31-dec-2027 uncounted");
            InstallMenus();
            Answer("Continue with unlicensed version", "Continue with unlicensed version");
            Start("1");
            AcApp.DocumentManager.MdiActiveDocument.CommandWillStart += (sender, e) => pathsWhileLoaded = pathsWhileLoaded ?? (e.GlobalCommandName == "MENUUNLOAD" ? SupportPath + "|" + AcApp.GetSystemVariable("TRUSTEDPATHS") : null);
            Type("_.CUILOAD \"" + Path.Combine(MenuFolder, "land4dk.cuix") + "\"");
            Type("(CheckLicense)");

            Assert.Equal(2, Dialogs.Count);
            Assert.Contains("All Land4 licenses in the license file are in use.", Dialogs[1]);
            Assert.Contains("'Land4' application can't be loaded due to a problem with a license file.", Output.ToString());
            Assert.False(LandClass.LicenseOk);
            Assert.EndsWith("-1\n", Output.ToString());
            Assert.Equal("", File.ReadAllText(MainMenuFile).Trim());
            Assert.Equal(";" + PluginFolder + "|;" + PluginFolder, pathsWhileLoaded);
            Assert.DoesNotContain(PluginFolder, SupportPath + AcApp.GetSystemVariable("TRUSTEDPATHS"));
        }

        [Fact]
        public void LangstdIsCancelledAndLoadsTheMenuOfThatLanguage()
        {
            string loaded = null;
            InstallMenus();
            Start("0");
            AcApp.DocumentManager.MdiActiveDocument.CommandEnded += (sender, e) => loaded = loaded ?? (e.GlobalCommandName == "CUILOAD" ? File.ReadAllText(MainMenuFile).Trim() : null);
            Answer("Continue with unlicensed version");
            Type("(langstd \"UK\")");

            Assert.DoesNotContain("no function definition", Output.ToString());
            Assert.Equal(Path.Combine(MenuFolder, "land4uk.cuix").ToLower(), loaded);
            Assert.Contains("No valid Land4 license file found.", Assert.Single(Dialogs));
            Assert.Equal("", File.ReadAllText(MainMenuFile).Trim());
        }

        [Fact]
        public void OlderLand4VersionIsRemovedAndTheCurrentOneKept()
        {
            string old = Path.Combine(Data, "Land4424v8");
            string current = Path.Combine(MenuFolder, "land4dk.cuix").ToLower();
            Start("0");
            SupportPath = ";" + old + ";" + PluginFolder;
            AcApp.SetSystemVariable("TRUSTEDPATHS", old + ";" + PluginFolder);
            File.WriteAllText(MainMenuFile, Path.Combine(old, "land4dk.cuix").ToLower());
            new LandClass().RemoveLand4OldVersion();

            Assert.Equal("", File.ReadAllText(MainMenuFile).Trim());
            Assert.Equal(";" + PluginFolder, SupportPath);

            File.WriteAllText(MainMenuFile, current);
            new LandClass().RemoveLand4OldVersion();

            Assert.Equal(current, File.ReadAllText(MainMenuFile).Trim());
            Assert.Equal(";" + PluginFolder, SupportPath);
            Assert.Equal(";" + PluginFolder, AcApp.GetSystemVariable("TRUSTEDPATHS"));

            SupportPath = ";" + MenuFolder + ";" + PluginFolder;
            File.WriteAllText(MainMenuFile, "land4dk.cuix");
            new LandClass().RemoveLand4OldVersion();

            Assert.Equal(";" + MenuFolder + ";" + PluginFolder, SupportPath);
        }
    }
}
