using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using WinForms = System.Windows.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RegClass.Tests
{
    // Each test is a fresh AutoCAD session on the stand-in: its files in a temporary folder, a drawing
    // open, the plug-in's static state as at a new start, and the dialogs answered in turn.
    public abstract class HostTest : IDisposable
    {
        public static readonly string PluginFolder = Path.GetDirectoryName(typeof(LandClass).Assembly.Location);
        protected readonly string Data = Path.Combine(Path.GetTempPath(), "regclass-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter Output = new StringWriter();
        // What each dialog showed: its title, its texts and its visible buttons, one line each.
        protected readonly List<string> Dialogs = new List<string>();
        private readonly Queue<string> answers = new Queue<string>();
        private readonly HashSet<WinForms.Form> seen = new HashSet<WinForms.Form>();
        private readonly WinForms.Timer timer = new WinForms.Timer { Interval = 100 };
        private readonly TextWriter console = Console.Out;

        protected HostTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
            CultureInfo.CurrentCulture = new CultureInfo("da-DK");
            Console.SetOut(Output);
            DeleteLicenses();
            foreach (string name in new[] { "isStartUp", "license", "status" })
            {
                FieldInfo field = typeof(LandClass).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
                field.SetValue(null, name == "isStartUp" ? (object)true : name == "license" ? (object)IntPtr.Zero : -1);
            }
            LandClass.LicenseOk = false;
            LandClass.company = "";
            RLMLicense.IsValid = 0;
            AcApp.DocumentManager.Add("acad.dwt");
            timer.Tick += (sender, e) => AnswerDialog();
            timer.Start();
        }

        protected static string MenuFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Land4424", "Menu"); }
        }

        protected static string MainMenuFile
        {
            get { return AcApp.GetSystemVariable("MENUNAME") + ".cuix"; }
        }

        protected static string SupportPath
        {
            get { return (string)Files.GetType().GetProperty("SupportPath").GetValue(Files); }
            set { Files.GetType().GetProperty("SupportPath").SetValue(Files, value); }
        }

        private static object Files
        {
            get
            {
                object preferences = typeof(AcApp).Assembly.GetType("Autodesk.AutoCAD.ApplicationServices.Application").GetProperty("AcadApplication").GetValue(null);
                preferences = preferences.GetType().GetProperty("Preferences").GetValue(preferences);
                return preferences.GetType().GetProperty("Files").GetValue(preferences);
            }
        }

        // The Yes/No answer saved in the profile as at an earlier start, then NETLOAD.
        protected void Start(string loadLand4)
        {
            string settings = Path.Combine(Data, "AutoCAD", "Profile", "Land4424Settings");
            Directory.CreateDirectory(settings);
            File.WriteAllText(Path.Combine(settings, "LoadLand4"), loadLand4);
            Load();
        }

        // Land4's menus where LL4 copies them, as an installed Land4 has them.
        protected static void InstallMenus()
        {
            Directory.CreateDirectory(MenuFolder);
            foreach (string menu in Directory.GetFiles(Path.Combine(PluginFolder, "Menu")))
                File.Copy(menu, Path.Combine(MenuFolder, Path.GetFileName(menu)), true);
        }

        protected void Load()
        {
            ExtensionLoader.Load(Path.Combine(PluginFolder, "RegClass.dll"));
        }

        // Buttons to click (by their text), or for a file dialog the file to open, in the order shown.
        protected void Answer(params string[] clicks)
        {
            foreach (string click in clicks)
                answers.Enqueue(click);
        }

        protected void Type(string line, string input = "")
        {
            Console.SetIn(new StringReader(input));
            AcApp.DocumentManager.MdiActiveDocument.SendStringToExecute(line + " ", true, false, true);
        }

        protected static object LicenseRecord(Autodesk.AutoCAD.ApplicationServices.Document drawing)
        {
            using (Transaction tr = drawing.Database.TransactionManager.StartTransaction())
            {
                DBDictionary named = (DBDictionary)tr.GetObject(drawing.Database.NamedObjectsDictionaryId, OpenMode.ForRead);
                if (!named.Contains("RLM"))
                    return null;
                TypedValue[] values = ((Xrecord)tr.GetObject(named.GetAt("RLM"), OpenMode.ForRead)).Data.AsArray();
                Assert.Equal(new object[] { "START", "END" }, new[] { values[0].Value, values[2].Value });
                return values[1].Value;
            }
        }

        protected static string WriteLicense(string folder, string name, params string[] lines)
        {
            string file = Path.Combine(folder, name);
            File.WriteAllLines(file, lines);
            return file;
        }

        protected static string Log
        {
            get { return File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Land4424Log.txt")); }
        }

        private void AnswerDialog()
        {
            WinForms.Form form = WinForms.Application.OpenForms.Cast<WinForms.Form>().FirstOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
            if (form == null)
                return;
            seen.Add(form);
            List<WinForms.Control> controls = Controls(form).ToList();
            Dialogs.Add(Describe(form));
            string answer = answers.Count > 0 ? answers.Dequeue() : "Cancel";
            WinForms.ComboBox fileName = controls.OfType<WinForms.ComboBox>().FirstOrDefault(c => c.GetType() == typeof(WinForms.ComboBox) && c.DropDownStyle == WinForms.ComboBoxStyle.DropDown);
            if (fileName != null && answer != "Cancel")
            {
                fileName.Text = answer;
                answer = "Open";
            }
            WinForms.Button button = controls.OfType<WinForms.Button>().FirstOrDefault(b => b.Visible && b.Text == answer);
            if (button != null)
                button.PerformClick();
            else
                form.DialogResult = WinForms.DialogResult.Cancel;
        }

        // Title | size | the visible texts | [each visible button]
        protected static string Describe(WinForms.Form form)
        {
            List<WinForms.Control> controls = Controls(form).Where(c => c.Visible && c.Text != "").ToList();
            // Mono's message box draws its text itself.
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return string.Join(" | ", new[] { form.Text, message != null ? (string)message.GetValue(form) : form.Width + "x" + form.Height }
                .Concat(controls.Where(c => c is WinForms.RichTextBox || c is WinForms.Label).Select(c => c.Text.Trim()))
                .Concat(controls.OfType<WinForms.Button>().Select(b => "[" + b.Text + "]")));
        }

        private static IEnumerable<WinForms.Control> Controls(WinForms.Control parent)
        {
            foreach (WinForms.Control child in parent.Controls)
            {
                yield return child;
                foreach (WinForms.Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }

        private static void DeleteLicenses()
        {
            foreach (string file in Directory.GetFiles(PluginFolder, "*.lic"))
                File.Delete(file);
        }

        public void Dispose()
        {
            timer.Dispose();
            AcApp.Quit();
            Console.SetOut(console);
            DeleteLicenses();
            if (Directory.Exists(Data))
                Directory.Delete(Data, true);
        }
    }
}
