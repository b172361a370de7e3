/*
 * Takes a snapshot of RLMLicense's 0-or-1 flag when built and attaches itself to a document's
 * UserData under "RLM" if nothing is stored there; later SetLicenseValid calls don't change an
 * instance already built.
 */
using System;
using System.Linq;
using System.Security;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace RegClass
{
    public class RLMLicenseDictionary
    {
        public static string configKey = "RLM";
        private int IsValid;
        //Constructor for data in drawing file
        public RLMLicenseDictionary(Document acDoc)
        {
            IsValid = RLMLicense.GetLicenseData();
            if (acDoc.UserData[configKey] == null)
            {
                acDoc.UserData.Add(configKey, this);
            }
            else if(!acDoc.UserData.Contains(configKey))
            {
                acDoc.UserData.Add(configKey, this);
            }
        }

        public int GetLicense()
        {
            return IsValid;
        }
    }
}
