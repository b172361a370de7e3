// Stand-in for AutoCAD's command line input and output (Autodesk.AutoCAD.EditorInput), written from
// RegClass's calls: messages go to standard output and answers are read from standard input.
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            Console.Write(options.Message);
            string line = Console.In.ReadLine();
            return line == null ? new PromptResult(PromptStatus.Cancel, "") : new PromptResult(PromptStatus.OK, line);
        }
    }
}
