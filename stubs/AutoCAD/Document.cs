// Stand-in for an AutoCAD drawing (Autodesk.AutoCAD.ApplicationServices.Document) and its command
// line, written from RegClass's calls: text sent to the command line runs CUILOAD, MENUUNLOAD, the
// registered commands and LISP expressions, with the events that AutoCAD raises around each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        private const char Escape = '\u001B';
        private readonly DocumentCollection documents;
        private readonly StringBuilder pending = new StringBuilder();
        private bool running;

        internal Document(DocumentCollection documents)
        {
            this.documents = documents;
            Editor = new Editor();
            Database = new Database();
            UserData = new Hashtable();
        }

        public Editor Editor { get; private set; }
        public Database Database { get; private set; }
        public Hashtable UserData { get; private set; }

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandFailed;
        public event CommandEventHandler CommandCancelled;

        public DocumentLock LockDocument()
        {
            return new DocumentLock();
        }

        public void CloseAndDiscard()
        {
            documents.Close(this);
        }

        // The text joins the queue; unless a command is running, the queue is run until it is empty.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            pending.Append(command);
            if (running)
                return;
            running = true;
            try
            {
                string item;
                while ((item = NextItem()) != null)
                    Execute(item);
            }
            finally
            {
                running = false;
            }
        }

        // The next word (split at spaces outside double quotes), LISP expression or escape of the queue.
        private string NextItem()
        {
            int start = 0;
            while (start < pending.Length && char.IsWhiteSpace(pending[start]))
                start++;
            if (start == pending.Length)
            {
                pending.Clear();
                return null;
            }
            int end = start + 1;
            if (pending[start] != Escape)
            {
                bool quoted = false;
                int depth = 0;
                for (end = start; end < pending.Length; end++)
                {
                    char c = pending[end];
                    if (c == '"')
                        quoted = !quoted;
                    else if (!quoted && c == '(')
                        depth++;
                    else if (!quoted && c == ')' && --depth == 0)
                    {
                        end++;
                        break;
                    }
                    else if (!quoted && depth == 0 && (char.IsWhiteSpace(c) || c == Escape))
                        break;
                }
            }
            string item = pending.ToString(start, end - start);
            pending.Remove(0, end);
            return item;
        }

        private void Execute(string item)
        {
            if (item[0] == Escape)
                return;
            if (item[0] == '(')
            {
                Run(item, item.ToUpper(), () => EvaluateLisp(item));
                return;
            }
            string name = item.TrimStart('_', '.').ToUpper();
            if (name == "CUILOAD" || name == "MENUUNLOAD")
            {
                string argument = (NextItem() ?? "").Trim('"');
                Run(item, name, () => ChangeMenus(name, argument));
            }
            else if (AcApp.Session.Commands.ContainsKey(name))
            {
                MethodInfo method = AcApp.Session.Commands[name];
                Run(item, name, () => method.Invoke(method.IsStatic ? null : AcApp.Session.Instance(method.DeclaringType), null));
            }
            else
            {
                Console.WriteLine("Unknown command \"{0}\".", name);
            }
        }

        private void Run(string typed, string name, Action work)
        {
            int sent = pending.Length;
            documents.LockModeChanged(this, typed, DocumentLockMode.Write);
            // An escape sent while the command starts cancels it.
            int escape = pending.ToString().IndexOf(Escape, sent);
            Raise(CommandWillStart, name);
            if (escape >= 0)
            {
                pending.Remove(escape, 1);
                Raise(CommandCancelled, name);
            }
            else
            {
                try
                {
                    work();
                    Raise(CommandEnded, name);
                }
                catch (TargetInvocationException ex)
                {
                    Console.WriteLine("; error: " + ex.InnerException.Message);
                    Raise(CommandFailed, name);
                }
            }
            documents.LockModeChanged(this, "#" + typed, DocumentLockMode.NotLocked);
        }

        private void Raise(CommandEventHandler handler, string name)
        {
            if (handler != null)
                handler(this, new CommandEventArgs(name));
        }

        private void ChangeMenus(string name, string argument)
        {
            CustomizationSection main = new CustomizationSection(AcApp.GetSystemVariable("MENUNAME") + ".cuix");
            if (name == "CUILOAD")
            {
                if (!File.Exists(argument))
                    Console.WriteLine("Customization file \"{0}\" not found.", argument);
                else if (!main.PartialCuiFiles.Contains(argument.ToLower()))
                    main.PartialCuiFiles.Files.Add(argument.ToLower());
            }
            else
            {
                foreach (string file in main.PartialCuiFiles)
                {
                    if (Path.GetFileNameWithoutExtension(file).ToUpper() == argument.ToUpper())
                        main.RemovePartialMenu(file, argument);
                }
            }
            main.Save();
        }

        private void EvaluateLisp(string expression)
        {
            List<string> words = new List<string>();
            StringBuilder word = new StringBuilder();
            bool quoted = false;
            foreach (char c in expression.Substring(1).TrimEnd(')') + " ")
            {
                if (c == '"')
                    quoted = !quoted;
                if (quoted || !char.IsWhiteSpace(c))
                {
                    word.Append(c);
                }
                else if (word.Length > 0)
                {
                    words.Add(word.ToString());
                    word.Clear();
                }
            }
            ResultBuffer args = new ResultBuffer();
            short number;
            for (int i = 1; i < words.Count; i++)
            {
                if (short.TryParse(words[i], out number))
                    args.Add(new TypedValue((int)LispDataType.Int16, number));
                else
                    args.Add(new TypedValue((int)LispDataType.Text, words[i].Trim('"')));
            }
            object result;
            if (words.Count == 0 || !AcApp.Session.CallLisp(words[0], args, out result))
                Console.WriteLine("; error: no function definition: " + (words.Count > 0 ? words[0].ToUpper() : "nil"));
            else
                Console.WriteLine(result is TypedValue ? ((TypedValue)result).Value : result ?? "nil");
        }
    }
}
