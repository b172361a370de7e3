// Stand-in for AutoCAD's application services (Autodesk.AutoCAD.ApplicationServices), written from
// RegClass's calls: system variables, the profile, the support path, the drawings and quitting.
// A session starts when it is first used and ends at Quit, leaving no drawing and no handler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static Session session;

        internal static Session Session
        {
            get { return session ?? (session = new Session()); }
        }

        public static DocumentCollection DocumentManager
        {
            get { return Session.Documents; }
        }

        public static UserConfigurationManager UserConfigurationManager
        {
            get { return Session.Configuration; }
        }

        public static event BeginQuitEventHandler BeginQuit;

        public static object GetSystemVariable(string name)
        {
            if (!Session.Variables.ContainsKey(name))
                throw new Runtime.Exception("Unknown system variable: " + name);
            return Session.Variables[name];
        }

        public static void SetSystemVariable(string name, object value)
        {
            GetSystemVariable(name);
            Session.Variables[name] = value;
        }

        public static void ShowAlertDialog(string message)
        {
            Console.WriteLine(message);
        }

        public static void Quit()
        {
            if (BeginQuit != null)
                BeginQuit(null, new BeginQuitEventArgs());
            foreach (IExtensionApplication extension in Session.Extensions)
                extension.Terminate();
            BeginQuit = null;
            session = null;
        }
    }

    internal class Session
    {
        public readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AutoCAD");
        public readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public readonly DocumentCollection Documents = new DocumentCollection();
        public readonly UserConfigurationManager Configuration;
        public readonly ApplicationServices.Application.AcadApplicationObject AcadApplication = new ApplicationServices.Application.AcadApplicationObject();
        public readonly Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>();
        public readonly Dictionary<string, MethodInfo> LispFunctions = new Dictionary<string, MethodInfo>();
        public readonly Dictionary<string, TypedValue[]> Symbols = new Dictionary<string, TypedValue[]>();
        public readonly List<IExtensionApplication> Extensions = new List<IExtensionApplication>();
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public Session()
        {
            Directory.CreateDirectory(Folder);
            Configuration = new UserConfigurationManager(Path.Combine(Folder, "Profile"));
            Variables["ACADVER"] = "24.1s";
            Variables["MENUNAME"] = Path.Combine(Folder, "acad");
            Variables["FILEDIA"] = 1;
            Variables["CMDECHO"] = 1;
            Variables["MENUBAR"] = 0;
            Variables["TRUSTEDPATHS"] = "";
            NativeLisp.Register();
        }

        public object Instance(Type type)
        {
            if (!instances.ContainsKey(type))
                instances[type] = Activator.CreateInstance(type);
            return instances[type];
        }

        // Calls a registered [LispFunction]; false when none has that name.
        public bool CallLisp(string name, ResultBuffer args, out object result)
        {
            MethodInfo function;
            result = null;
            if (!LispFunctions.TryGetValue(name.ToUpper(), out function))
                return false;
            result = function.Invoke(function.IsStatic ? null : Instance(function.DeclaringType), new object[] { args });
            return true;
        }
    }

    // Hands acad.exe's acedInvoke, acedPutSym and acedGetSym (acad.c) to the session.
    internal static class NativeLisp
    {
        private const int RTNORM = 5100;
        private const int RTERROR = -5001;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int InvokeHandler(IntPtr args, out IntPtr result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate int PutSymHandler(string name, IntPtr value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private delegate int GetSymHandler(string name, out IntPtr result);

        [DllImport("acad.exe", CallingConvention = CallingConvention.Cdecl)]
        private static extern void acadSetHandlers(InvokeHandler invoke, PutSymHandler putSym, GetSymHandler getSym);

        private static readonly InvokeHandler invoke = Invoke;
        private static readonly PutSymHandler putSym = PutSym;
        private static readonly GetSymHandler getSym = GetSym;
        private static bool registered;

        public static void Register()
        {
            if (!registered)
                acadSetHandlers(invoke, putSym, getSym);
            registered = true;
        }

        private static int Invoke(IntPtr args, out IntPtr result)
        {
            result = IntPtr.Zero;
            TypedValue[] values = ResultBuffer.Create(args, false).AsArray();
            object value;
            try
            {
                ResultBuffer rest = new ResultBuffer();
                for (int i = 1; i < values.Length; i++)
                    rest.Add(values[i]);
                if (values.Length == 0 || !Application.Session.CallLisp(values[0].Value.ToString(), rest, out value))
                    return RTERROR;
            }
            catch (TargetInvocationException)
            {
                return RTERROR;
            }
            ResultBuffer answer = value as ResultBuffer;
            if (value is TypedValue)
                answer = new ResultBuffer((TypedValue)value);
            if (answer != null)
                result = answer.UnmanagedObject;
            return RTNORM;
        }

        private static int PutSym(string name, IntPtr value)
        {
            Application.Session.Symbols[name.ToUpper()] = ResultBuffer.Create(value, false).AsArray();
            return RTNORM;
        }

        private static int GetSym(string name, out IntPtr result)
        {
            TypedValue[] values;
            result = IntPtr.Zero;
            if (!Application.Session.Symbols.TryGetValue(name.ToUpper(), out values))
                return RTERROR;
            result = new ResultBuffer(values).UnmanagedObject;
            return RTNORM;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        // The COM application object: the plug-in reads and writes Preferences.Files.SupportPath by reflection.
        public static object AcadApplication
        {
            get { return Core.Application.Session.AcadApplication; }
        }

        internal class AcadApplicationObject
        {
            public PreferencesObject Preferences { get; } = new PreferencesObject();
        }

        internal class PreferencesObject
        {
            public FilesObject Files { get; } = new FilesObject();
        }

        internal class FilesObject
        {
            public string SupportPath { get; set; } = "";
        }
    }

    public delegate void BeginQuitEventHandler(object sender, BeginQuitEventArgs e);

    public class BeginQuitEventArgs : EventArgs
    {
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
    }

    public enum DocumentLockMode
    {
        NotLocked,
        Write
    }

    public delegate void DocumentLockModeChangedEventHandler(object sender, DocumentLockModeChangedEventArgs e);

    public class DocumentLockModeChangedEventArgs : EventArgs
    {
        public DocumentLockModeChangedEventArgs(string globalCommandName, DocumentLockMode currentMode)
        {
            GlobalCommandName = globalCommandName;
            CurrentMode = currentMode;
        }

        public string GlobalCommandName { get; private set; }
        public DocumentLockMode CurrentMode { get; private set; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        public string GlobalCommandName { get; private set; }
    }

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentLockModeChangedEventHandler DocumentLockModeChanged;

        public Document MdiActiveDocument { get; private set; }

        public Document CurrentDocument
        {
            get { return MdiActiveDocument; }
        }

        public Document Add(string templateFileName)
        {
            Document document = new Document(this);
            documents.Add(document);
            MdiActiveDocument = document;
            if (DocumentCreated != null)
                DocumentCreated(this, new DocumentCollectionEventArgs());
            return document;
        }

        public IEnumerator GetEnumerator()
        {
            return documents.ToArray().GetEnumerator();
        }

        internal void Close(Document document)
        {
            if (DocumentToBeDestroyed != null)
                DocumentToBeDestroyed(this, new DocumentCollectionEventArgs());
            documents.Remove(document);
            MdiActiveDocument = documents.Count > 0 ? documents[documents.Count - 1] : null;
        }

        internal void LockModeChanged(Document document, string globalCommandName, DocumentLockMode mode)
        {
            if (DocumentLockModeChanged != null)
                DocumentLockModeChanged(document, new DocumentLockModeChangedEventArgs(globalCommandName, mode));
        }
    }

    public class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }

    // The profile: a section is a folder, a subsection a subfolder, a property a file holding its value.
    public interface IConfigurationSection : IDisposable
    {
        bool ContainsSubsection(string name);
        IConfigurationSection OpenSubsection(string name);
        IConfigurationSection CreateSubsection(string name);
        object ReadProperty(string name, object defaultValue);
        void WriteProperty(string name, object value);
    }

    public class UserConfigurationManager
    {
        private readonly string folder;

        internal UserConfigurationManager(string folder)
        {
            this.folder = folder;
        }

        public IConfigurationSection OpenCurrentProfile()
        {
            Directory.CreateDirectory(folder);
            return new ConfigurationSection(folder);
        }

        private class ConfigurationSection : IConfigurationSection
        {
            private readonly string folder;

            public ConfigurationSection(string folder)
            {
                this.folder = folder;
            }

            public bool ContainsSubsection(string name)
            {
                return Directory.Exists(Path.Combine(folder, name));
            }

            public IConfigurationSection OpenSubsection(string name)
            {
                return new ConfigurationSection(Path.Combine(folder, name));
            }

            public IConfigurationSection CreateSubsection(string name)
            {
                Directory.CreateDirectory(Path.Combine(folder, name));
                return OpenSubsection(name);
            }

            public object ReadProperty(string name, object defaultValue)
            {
                string file = Path.Combine(folder, name);
                return File.Exists(file) ? File.ReadAllText(file) : defaultValue;
            }

            public void WriteProperty(string name, object value)
            {
                File.WriteAllText(Path.Combine(folder, name), value.ToString());
            }

            public void Dispose()
            {
            }
        }
    }
}
