using Autodesk.AutoCAD.ApplicationServices;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RegClass.Tests
{
    public class DrawingTests : HostTest
    {
        [Fact]
        public void NewDrawingGetsPathsCommandWatchAndTheLicenseState()
        {
            Start("0");
            RLMLicense.SetLicenseValid(1);
            Document drawing = AcApp.DocumentManager.Add("acad.dwt");

            Assert.Equal(0, LicenseRecord(drawing));
            Assert.Contains(PluginFolder, SupportPath);
            Assert.Contains(PluginFolder, (string)AcApp.GetSystemVariable("TRUSTEDPATHS"));

            InstallMenus();
            Answer("Continue with unlicensed version");
            Type("CUILOAD \"" + System.IO.Path.Combine(MenuFolder, "land4se.cuix") + "\"");
            Assert.Contains("No valid Land4 license file found.", Assert.Single(Dialogs));
        }

        [Fact]
        public void LicenseRecordIsAttachedToTheDrawingAndGivesTheLicenseState()
        {
            Start("0");
            Document drawing = AcApp.DocumentManager.MdiActiveDocument;
            RLMLicenseDictionary record = new RLMLicenseDictionary(drawing);

            Assert.Same(record, drawing.UserData["RLM"]);
            Assert.Equal(0, record.GetLicense());
            RLMLicense.SetLicenseValid(1);
            Assert.Equal(1, new RLMLicenseDictionary(drawing).GetLicense());
            Assert.Same(record, drawing.UserData["RLM"]);
        }
    }
}
