using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RegClass.Tests
{
    public class SessionTests : HostTest
    {
        [Fact]
        public void TerminateRemovesTheDrawingHandlers()
        {
            LandClass land = new LandClass();
            Answer("No");
            land.Initialize();
            land.Terminate();
            AcApp.DocumentManager.Add("acad.dwt");

            Assert.Equal("", SupportPath);
        }

        [Fact]
        public void LispBridgeInvokesFunctionsAndKeepsSymbols()
        {
            Start("0");
            Func<int> checkLicense = () => (int)LispExtensions.InvokeLisp(new ResultBuffer(new TypedValue((int)LispDataType.Text, "CheckLicense"))).AsArray()[0].Value;
            Assert.Equal(-1, checkLicense());
            RLMLicense.SetLicenseValid(1);
            Assert.Equal(2, checkLicense());

            TypedValue[] values = { new TypedValue((int)LispDataType.Text, "Land4"), new TypedValue((int)LispDataType.Int16, (short)24) };
            LispExtensions.SetLispSym("land4version", new ResultBuffer(values));
            Assert.Equal(values, LispExtensions.GetLispSym("land4version").AsArray());
            Assert.Null(LispExtensions.GetLispSym("neverset"));
        }

        [Fact]
        public void LogAppendsDatedEntriesToTheFileOrWritesTheConsole()
        {
            LandClass.Log("first entry", true);
            LandClass.Log("second entry", true);
            LandClass.Log("console entry", false);

            string[] lines = Log.Split('\n');
            Assert.True(DateTime.Parse(lines[0]) > DateTime.Now.AddMinutes(-1));
            Assert.Equal("first entry", lines[1]);
            Assert.Equal("second entry", lines[4]);
            Assert.Equal("console entry\n", Output.ToString());
        }
    }
}
