// The host example: does AutoCAD's part on the stand-in. It opens a drawing, NETLOADs RegClass.dll
// from its own folder and passes each typed line to the command line; the end of the input quits.
// Before it waits for a line, it lets WinForms handle the windows' pending messages, as AutoCAD's main
// window does, so that an answered dialog leaves the screen.
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            AcApp.DocumentManager.Add("acad.dwt");
            ExtensionLoader.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RegClass.dll"));
            string line;
            Application.DoEvents();
            Console.Write("Command: ");
            while ((line = Console.ReadLine()) != null)
            {
                AcApp.DocumentManager.MdiActiveDocument.SendStringToExecute(line + " ", true, false, true);
                Application.DoEvents();
                Console.Write("Command: ");
            }
            AcApp.Quit();
        }
    }
}
