// Stand-in for AutoCAD's .NET runtime types (Autodesk.AutoCAD.Runtime), written from RegClass's calls.
// ExtensionLoader.Load does NETLOAD's part: it registers the commands and LISP functions and starts
// the assembly's IExtensionApplication.
using System;
using System.Reflection;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }

    public enum LispDataType
    {
        Int16 = 5003,
        Text = 5005
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public static class ExtensionLoader
    {
        public static Assembly Load(string path)
        {
            Assembly assembly = Assembly.LoadFrom(path);
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    CommandMethodAttribute command = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (command != null)
                        AcApp.Session.Commands[command.GlobalName.ToUpper()] = method;
                    LispFunctionAttribute function = method.GetCustomAttribute<LispFunctionAttribute>();
                    if (function != null)
                        AcApp.Session.LispFunctions[function.GlobalName.ToUpper()] = method;
                }
            }
            foreach (Type type in assembly.GetTypes())
            {
                if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    IExtensionApplication extension = (IExtensionApplication)AcApp.Session.Instance(type);
                    AcApp.Session.Extensions.Add(extension);
                    extension.Initialize();
                }
            }
            return assembly;
        }
    }
}
