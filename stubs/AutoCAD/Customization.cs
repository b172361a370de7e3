// Stand-in for AutoCAD's customization files (Autodesk.AutoCAD.Customization), written from RegClass's
// calls: the main customization file is plain text, one partial CUI file a line.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.Customization
{
    public class CustomizationSection
    {
        private readonly string fileName;

        public CustomizationSection(string fileName)
        {
            this.fileName = fileName;
            PartialCuiFiles = new PartialCuiFileCollection();
            if (File.Exists(fileName))
                PartialCuiFiles.Files.AddRange(File.ReadAllLines(fileName));
        }

        public PartialCuiFileCollection PartialCuiFiles { get; private set; }
        public bool IsModified { get; private set; }

        public bool RemovePartialMenu(string fileName, string menuGroupName)
        {
            IsModified = PartialCuiFiles.Files.Remove(fileName) || IsModified;
            return IsModified;
        }

        public bool Save()
        {
            File.WriteAllLines(fileName, PartialCuiFiles.Files);
            IsModified = false;
            return true;
        }
    }

    public class PartialCuiFileCollection : IEnumerable
    {
        internal readonly List<string> Files = new List<string>();

        public bool Contains(string fileName)
        {
            return Files.Contains(fileName);
        }

        public IEnumerator GetEnumerator()
        {
            return Files.ToArray().GetEnumerator();
        }
    }
}
