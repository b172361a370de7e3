using System.IO;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RegClass.Tests
{
    public class StartTests : HostTest
    {
        [Fact]
        public void StartWithoutLicenseFileWarnsAndMarksUnlicensed()
        {
            Answer("Continue with unlicensed version");
            Start("1");

            Assert.Single(Dialogs);
            Assert.Contains("No valid Land4 license file found.", Dialogs[0]);
            Assert.False(LandClass.LicenseOk);
            Assert.Equal(0, LicenseRecord(AcApp.DocumentManager.MdiActiveDocument));
        }
    }
}
