using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Reprise;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcRx = Autodesk.AutoCAD.Runtime;
using CustomizationSection = Autodesk.AutoCAD.Customization.CustomizationSection;
using PartialCuiFileCollection = Autodesk.AutoCAD.Customization.PartialCuiFileCollection;
using WinForms = System.Windows.Forms;

namespace RegClass
{
    public class LandClass : AcRx.IExtensionApplication
    {
        private const string sectionName = "Land4424Settings";
        private const string LoadLand4 = "LoadLand4";
        private static IntPtr license;
        private static int status = -1;
        private static bool isStartUp = true;
        public static int AcadVersion = 1;
        public static bool LicenseOk = false;
        public static string company = "";
        public static string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public void Initialize()
        {
            AcApp.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;
            AcApp.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            AcApp.BeginQuit += Application_BeginQuit;
            AcApp.DocumentManager.DocumentLockModeChanged += VetoCommandIfInList;

            if (AcApp.DocumentManager.CurrentDocument == null)
                return;

            AcApp.SetSystemVariable("FILEDIA", 1);
            RunItForEveryDocument();
            object acadVer = AcApp.GetSystemVariable("ACADVER");
            if (acadVer == null)
                return;
            string version = acadVer.ToString().Substring(0, 2);
            if (version == "")
                return;

            int.TryParse(version, out AcadVersion);
            if (AcadVersion >= 24)
            {
                IConfigurationSection profile = AcApp.UserConfigurationManager.OpenCurrentProfile();
                if (profile != null)
                {
                    using (profile)
                    {
                        if (profile.ContainsSubsection(sectionName))
                        {
                            using (IConfigurationSection settings = profile.OpenSubsection(sectionName))
                            {
                                if ((string)settings.ReadProperty(LoadLand4, "") == "1")
                                {
                                    if (CheckLicense())
                                    {
                                        CheckOrCreateMenuDirectory();
                                        RemoveLand4OldVersion();
                                        Thread.Sleep(2000);
                                        LoadLand4Menu();
                                    }
                                    else if (IsLand4MenuLoaded())
                                    {
                                        UnloadLand4Menu();
                                    }
                                }
                                else
                                {
                                    LicenseOk = false;
                                    RLMLicense.SetLicenseValid(0);
                                }
                            }
                        }
                        else
                        {
                            using (IConfigurationSection newProfile = AcApp.UserConfigurationManager.OpenCurrentProfile())
                            using (IConfigurationSection settings = newProfile.CreateSubsection(sectionName))
                            {
                                WinForms.DialogResult answer = WinForms.MessageBox.Show("Do you want to load 'Land4' app. now and save the option for future use?\nPlease note, it will require a valid license.", "Land4 settings dialog box", WinForms.MessageBoxButtons.YesNo);
                                if (answer == WinForms.DialogResult.Yes)
                                {
                                    settings.WriteProperty(LoadLand4, "1");
                                    if (CheckLicense())
                                    {
                                        CheckOrCreateMenuDirectory();
                                        RemoveLand4OldVersion();
                                        Thread.Sleep(2000);
                                        LoadLand4Menu();
                                    }
                                    else if (IsLand4MenuLoaded())
                                    {
                                        UnloadLand4Menu();
                                    }
                                }
                                else if (answer == WinForms.DialogResult.No)
                                {
                                    settings.WriteProperty(LoadLand4, "0");
                                }
                            }
                        }

                        if (LicenseOk)
                            LoadDll();
                    }
                }
            }
            else
            {
                LicenseOk = false;
                RLMLicense.SetLicenseValid(0);
            }
            AcApp.SetSystemVariable("MENUBAR", 1);
        }

        private void Application_BeginQuit(object sender, BeginQuitEventArgs e)
        {
            if (license != IntPtr.Zero && RLM.rlm_license_stat(license) == 0)
            {
                RLM.rlm_checkin(license);
                Log("AutoCAD is quited:  License: " + license.ToString() + " is checked in.", true);
                license = IntPtr.Zero;
            }
        }

        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc != null)
                doc.CommandWillStart -= Doc_CommandWillStart;
        }

        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            if (AcApp.DocumentManager.MdiActiveDocument == null)
                return;

            AddSupportPath();
            SetSystemVariable();
            RunItForEveryDocument();
            if (AcadVersion >= 24 && license != IntPtr.Zero)
            {
                SetLicenseData(true);
                return;
            }
            LicenseOk = false;
            RLMLicense.SetLicenseValid(0);
        }

        private void RunItForEveryDocument()
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc != null)
                doc.CommandWillStart += Doc_CommandWillStart;
        }

        private void CheckOrCreateMenuDirectory()
        {
            string[] files = null;
            string menuSubPath = Path.Combine("Land4424", "Menu");
            string menuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), menuSubPath);
            try
            {
                if (!Directory.Exists(menuDir))
                    Directory.CreateDirectory(menuDir);

                DirectoryInfo appDir = new DirectoryInfo(currentPath);
                foreach (DirectoryInfo subDir in appDir.GetDirectories())
                {
                    if (!subDir.Name.ToUpper().Contains("MENU"))
                        continue;

                    files = Directory.GetFiles(Path.Combine(currentPath, subDir.Name));
                    if (files == null)
                        break;
                    foreach (string file in files)
                    {
                        string fileName = Path.GetFileName(file);
                        string target = Path.Combine(menuDir, fileName);
                        if (!File.Exists(target))
                            File.Copy(file, target, true);
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                Log("Error, CheckOrCreateMenuDirectory(): " + ex.Message, true);
            }
        }

        private void Doc_CommandWillStart(object sender, CommandEventArgs e)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            try
            {
                string commandName = e.GlobalCommandName;
                if (commandName == "MENULOAD" || commandName == "CUILOAD" || commandName == "CUI" || commandName == "MENUUNLOAD" || commandName == "CUIUNLOAD")
                {
                    if (e.GlobalCommandName.ToUpper().Contains("CUILOAD"))
                    {
                        AcApp.SetSystemVariable("CMDECHO", 0);
                        AcApp.SetSystemVariable("FILEDIA", 0);
                    }
                    doc.CommandEnded += CurrentDocument_CommandEnded;
                    doc.CommandFailed += CurrentDocument_CommandEnded;
                    doc.CommandCancelled += CurrentDocument_CommandEnded;
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("AutoCAD error, Doc_CommandWillStart(): " + ex.Message, true);
            }
        }

        private void CurrentDocument_CommandEnded(object sender, CommandEventArgs e)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            try
            {
                string commandName = e.GlobalCommandName;
                if (commandName == "MENULOAD" || commandName == "CUILOAD" || commandName == "CUI" || commandName == "MENUUNLOAD" || commandName == "CUIUNLOAD")
                {
                    if (IsLand4MenuLoaded())
                    {
                        if (AcadVersion < 24)
                        {
                            LicenseOk = false;
                            RLMLicense.SetLicenseValid(0);
                            AcApp.ShowAlertDialog("This version of Land4 Software can be loaded into AutoCAD 2022 or higher.");
                            UnloadLand4Menu();
                        }
                        else
                        {
                            AddSupportPath();
                            SetSystemVariable();
                            if (license == IntPtr.Zero)
                            {
                                if (!CheckLicense())
                                {
                                    LicenseOk = false;
                                    RLMLicense.SetLicenseValid(0);
                                    AcApp.ShowAlertDialog("'Land4' application can't be loaded due to a problem with a license file.");
                                    UnloadLand4Menu();
                                }
                            }
                            else
                            {
                                LicenseOk = true;
                                RLMLicense.SetLicenseValid(1);
                                Thread.Sleep(2000);
                                AcApp.SetSystemVariable("FILEDIA", 1);
                            }
                            isStartUp = false;
                        }
                    }
                    else if (isStartUp)
                    {
                        if (e.GlobalCommandName.Equals("CUILOAD") || e.GlobalCommandName.Equals("MENUUNLOAD"))
                            isStartUp = false;
                        AcApp.SetSystemVariable("CMDECHO", 1);
                        AcApp.SetSystemVariable("FILEDIA", 1);
                    }
                    else if (AcadVersion >= 24)
                    {
                        RemoveSystemVariable();
                        RemoveSupportPath();
                        if (license != IntPtr.Zero)
                        {
                            bool shared = RLM.rlm_license_share(license) != 0;
                            if (RLM.rlm_license_stat(license) == 0)
                            {
                                RLM.rlm_checkin(license);
                                Log(e.GlobalCommandName + ":  License: " + license.ToString() + " is checked in. Share: " + shared.ToString(), true);
                                license = IntPtr.Zero;
                            }
                        }
                        LicenseOk = false;
                        RLMLicense.SetLicenseValid(0);
                        Thread.Sleep(2000);
                        AcApp.SetSystemVariable("FILEDIA", 1);
                    }
                    RemoveEventHandlers(doc);
                    AcApp.SetSystemVariable("MENUBAR", 1);
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("AutoCAD error, CurrentDocument_CommandEnded(): " + ex.Message, true);
            }
        }

        private void RemoveEventHandlers(Document doc)
        {
            doc.CommandEnded -= CurrentDocument_CommandEnded;
            doc.CommandFailed -= CurrentDocument_CommandEnded;
            doc.CommandCancelled -= CurrentDocument_CommandEnded;
        }

        public void Terminate()
        {
            AcApp.DocumentManager.DocumentCreated -= DocumentManager_DocumentCreated;
            AcApp.DocumentManager.DocumentToBeDestroyed -= DocumentManager_DocumentToBeDestroyed;
            if (license != IntPtr.Zero && RLM.rlm_license_stat(license) == 0)
            {
                RLM.rlm_checkin(license);
                Log("Program terminate:  License: " + license.ToString() + " is checked in.", true);
                license = IntPtr.Zero;
            }
        }

        private void SetLicenseData(bool justOpen)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            try
            {
                using (AcApp.DocumentManager.MdiActiveDocument.LockDocument())
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    DBDictionary namedObjects = tr.GetObject(doc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                    Xrecord record = new Xrecord();
                    ResultBuffer data = new ResultBuffer();
                    data.Add(new TypedValue((int)DxfCode.Start, "START"));
                    data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, RLMLicense.GetLicenseData()));
                    data.Add(new TypedValue((int)DxfCode.Start, "END"));
                    record.Data = data;
                    if (record.Data != null)
                    {
                        if (!namedObjects.Contains("RLM"))
                        {
                            namedObjects.SetAt("RLM", record);
                            tr.AddNewlyCreatedDBObject(record, true);
                        }
                        else
                        {
                            ObjectId recordId = namedObjects.GetAt("RLM");
                            ((Xrecord)tr.GetObject(recordId, OpenMode.ForWrite)).Data = data;
                        }
                    }
                    else if (namedObjects.Contains("RLM"))
                    {
                        ObjectId recordId = namedObjects.GetAt("RLM");
                        ((Xrecord)tr.GetObject(recordId, OpenMode.ForWrite)).Data = new ResultBuffer();
                    }
                    data.Dispose();
                    record.Dispose();
                    tr.Commit();
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("AutoCAD error, SetLicenseData(): " + ex.Message, true);
            }
            catch (Exception ex)
            {
                Log("System error, SetLicenseData(): " + ex.Message, true);
            }
        }

        [AcRx.LispFunction("CheckLicense")]
        public static TypedValue CheckLicenseForLisp(ResultBuffer rbArgs)
        {
            int result = 0;
            try
            {
                if (RLMLicense.GetLicenseData() == 1)
                    result = 2;
                else
                    result = -1;
                return new TypedValue((int)AcRx.LispDataType.Int16, result);
            }
            catch
            {
                return new TypedValue((int)AcRx.LispDataType.Int16, -1);
            }
        }

        public static bool CheckLicense()
        {
            bool result = false;
            bool showDialog = true;
            DlgMode mode = DlgMode.T1;
            int stat = -999;
            string licenseFile = "";
            string message = "";
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            DirectoryInfo appDir = new DirectoryInfo(currentPath);
            try
            {
                if (appDir.GetFiles("*.lic").Length == 1)
                {
                    licenseFile = appDir.GetFiles("*.lic")[0].Name;
                    company = GetCompanyName(currentPath, licenseFile);
                    stat = getLicenseStat(currentPath, licenseFile, company);
                    switch (stat)
                    {
                        case 0:
                            showDialog = false;
                            result = true;
                            doc.Editor.WriteMessage("Valid Land4 license is found and verified. License issued to: " + company);
                            Log("Valid Land4 license is found and verified. License issued to: " + company, true);
                            break;
                        case -1000:
                            Log("User selected to unload Land4 from Autocad", true);
                            showDialog = false;
                            result = false;
                            break;
                        case -999:
                            Log("There are problems with a new selected license file. A previous license file is moved to user directory", true);
                            AcApp.ShowAlertDialog("There are problems with a new selected license file.");
                            showDialog = false;
                            result = false;
                            break;
                        case -43:
                            Log("Probably network error. Please check your internet connection and firewall settings.", true);
                            message = "\nProbably network error. Please check your internet connection and firewall settings.";
                            showDialog = true;
                            result = false;
                            mode = DlgMode.T2;
                            break;
                        case -22:
                            Log("Error: " + stat.ToString() + ". All Land4 licenses in the license file are in use.", true);
                            message = "\nAll Land4 licenses in the license file are in use.";
                            showDialog = true;
                            result = false;
                            mode = DlgMode.T3;
                            break;
                        default:
                            message = "\nLicencing error.Code Nr.: " + stat.ToString() + " Please contact support@northwind.example for support.";
                            Log("Error: " + stat.ToString(), true);
                            showDialog = true;
                            result = false;
                            mode = DlgMode.T2;
                            break;
                    }
                }
                else if (appDir.GetFiles("*.lic").Length == 0)
                {
                    message = "\nNo valid Land4 license file found.";
                    mode = DlgMode.T1;
                    showDialog = true;
                    result = false;
                }
                else
                {
                    message = "\nMore than one Land4 license file found in directory.";
                    mode = DlgMode.T9;
                    showDialog = true;
                    result = false;
                }

                while (showDialog)
                {
                    LicenseWarningF warning = new LicenseWarningF(message, mode);
                    if (warning.ShowDialog() != WinForms.DialogResult.Yes)
                    {
                        showDialog = false;
                        result = false;
                        continue;
                    }

                    licenseFile = LoadLicenseFile(currentPath);
                    if (licenseFile == "")
                    {
                        showDialog = false;
                        result = false;
                        continue;
                    }

                    company = "";
                    company = GetCompanyName(currentPath, licenseFile);
                    stat = getLicenseStat(currentPath, licenseFile, company);
                    switch (stat)
                    {
                        case 0:
                            showDialog = false;
                            result = true;
                            Log("Valid Land4 license is found and verified. License issued to: " + company, true);
                            doc.Editor.WriteMessage("Valid Land4 license is found and verified. License issued to: " + company);
                            break;
                        case -1000:
                            Log("User have chosen to unload Land4 from Autocad", true);
                            AcApp.ShowAlertDialog("Land4 wil be unloaded from Autocad");
                            showDialog = false;
                            result = false;
                            break;
                        case -999:
                            Log(string.Format("There are some problems with a new selected license file. You can find a previous license file in '{0}' directory", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)), true);
                            AcApp.ShowAlertDialog(string.Format("There are problems with a new selected license file. \nYou can find a previous license file in '{0}' directory.", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)));
                            showDialog = false;
                            result = false;
                            break;
                        case -43:
                            Log("Probably network error. Please check your internet connection and firewall settings.", true);
                            message = "\nProbably network error. Please check your internet connection and firewall settings.";
                            showDialog = true;
                            result = false;
                            mode = DlgMode.T2;
                            break;
                        case -22:
                            Log("Error: " + stat.ToString() + ". All Land4 licenses in the license file are in use.", true);
                            message = "\nAll Land4 licenses in the license file are in use.";
                            showDialog = true;
                            result = false;
                            mode = DlgMode.T3;
                            break;
                        default:
                            message = "\nLicencing error. Code Nr.: " + stat.ToString() + " Please contact support@northwind.example for support.";
                            Log("Error: " + stat.ToString(), true);
                            showDialog = true;
                            result = false;
                            mode = DlgMode.T2;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Error: Could not read file from disk. Original error: " + ex.Message, true);
                AcApp.ShowAlertDialog("Error: Could not read license file from disk. Setup of Land4 can't continue.");
            }
            finally
            {
                LicenseOk = result;
                if (LicenseOk)
                    RLMLicense.SetLicenseValid(1);
                else
                    RLMLicense.SetLicenseValid(0);
            }
            return result;
        }

        private static string LoadLicenseFile(string dirName)
        {
            string fileName = "";
            WinForms.OpenFileDialog dialog = new WinForms.OpenFileDialog();
            dialog.InitialDirectory = dirName;
            dialog.Filter = "license files (*.lic)|*.lic";
            dialog.FilterIndex = 2;
            dialog.Title = "Select a license file";
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == WinForms.DialogResult.OK)
            {
                try
                {
                    if (dialog.FileName != null)
                    {
                        string selected = dialog.FileName;
                        if (Path.GetDirectoryName(selected) != dirName)
                        {
                            fileName = Path.GetFileName(selected);
                            string target = Path.Combine(dirName, fileName);
                            File.Copy(selected, target, true);
                        }
                        else
                        {
                            fileName = Path.GetFileName(selected);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log("Error: Could not read file from disk. Original error: " + ex.Message, true);
                    fileName = "";
                    AcApp.ShowAlertDialog(string.Format("Error: Could not read a license file. Setup of Land4 can't continue.\nCheck that you have 'Administrator' rights to save a file in directory '{0}'.", currentPath));
                }
            }
            return fileName;
        }

        private static int getLicenseStat(string dirName, string fileName, string company)
        {
            int result = -999;
            try
            {
                IntPtr handle = RLM.rlm_init("443@ls16.rlmcloud.com", ".", Path.Combine(dirName, fileName));
                status = RLM.rlm_stat(handle);
                if (status != 0)
                {
                    Log("rlm_init returns status: " + status, true);
                }
                else
                {
                    Log("rlm_init successful", true);
                    List<Product> products = new List<Product>();
                    List<Product> found = FindProducts(handle);
                    if (found != null && found.Count > 0)
                    {
                        foreach (Product product in found)
                        {
                            if (!product.ProductName.ToUpper().Contains("GS") && !products.Contains(product))
                                products.Add(product);
                        }
                    }
                    if (products.Count > 0)
                    {
                        List<Product> demoProducts = products.Where(p => p.ProductName.ToUpper().Contains("L4AD-DEMO")).ToList();
                        if (demoProducts.Count > 0)
                            products.RemoveAll(p => p.ProductName.ToUpper().Contains("DEMO"));

                        List<Product> studentProducts = products.Where(p => p.ProductName.ToUpper().Contains("L4AD-STUDENT")).ToList();
                        if (studentProducts.Count > 0)
                            products.RemoveAll(p => p.ProductName.ToUpper().Contains("STUDENT"));

                        List<Product> ordered = products.OrderBy(p => p.ExpirationDate).ToList();
                        ordered.AddRange(demoProducts);
                        ordered.AddRange(studentProducts);

                        for (int i = 0; i < ordered.Count; i++)
                        {
                            result = checkoutStat(handle, ordered[i].ProductName, ordered[i].Version, 1, company, Path.Combine(dirName, fileName));
                            if (result != -22)
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Error: getLicenseStat(): " + ex.Message, true);
            }
            return result;
        }

        private static int checkoutStat(IntPtr handle, string prod, string ver, int count, string company, string currentLicenseFile)
        {
            int result = -999;
            string text = "";
            string message = "";
            string licenseType = "";
            string oldFileName = "";
            DlgMode mode = DlgMode.T1;
            Document doc = AcApp.DocumentManager.MdiActiveDocument;

            license = RLM.rlm_checkout(handle, prod, ver, count);
            int stat = RLM.rlm_license_stat(license);
            bool shared = RLM.rlm_license_share(license) != 0;
            Log(string.Format("Checkout of product: {0}; License: {1}; Share: {2};", prod, license.ToString(), shared.ToString()), true);

            if (stat != 0)
            {
                Log("Error: " + stat.ToString() + " ; Checkout of product " + prod + " failed: " + RLM.marshalToString(RLM.rlm_errstring(license, handle, new byte[512])), true);
                license = IntPtr.Zero;
                result = stat;
            }
            else
            {
                if (prod.ToUpper().Contains("DEMO"))
                    licenseType = "DEMO";
                else if (prod.ToUpper().Contains("STUDENT"))
                    licenseType = "STUDENT";
                else
                    licenseType = "Commercial";

                switch (licenseType)
                {
                    case "DEMO":
                        text = "";
                        text = text + "Valid Land4 demo license is found and verified. License issued to: " + company;
                        text = text + "\nLicense expiration date: " + RLM.marshalToString(RLM.rlm_license_exp(license));
                        text = text + "\nYour demo license will expire in " + RLM.rlm_license_exp_days(license) + " days";
                        message += text;
                        mode = DlgMode.T7;
                        break;
                    case "STUDENT":
                        text = "";
                        text = text + "Valid Land4 student license is found and verified. Your license will expire in " + RLM.rlm_license_exp_days(license) + " days\n";
                        text += "\nLand4 Training License terms: \nNorthwind Tools gives you a non-exclusive right to use this license in connection with training.";
                        text += "\nThe license shall not be sold, leased or in any other way passed on to a third party.";
                        text += "\nIn no event shall this license be used in a professional or commercial context.";
                        text += "\nBreach hereof shall be considered a criminal act.";
                        message += text;
                        mode = DlgMode.T8;
                        break;
                    case "Commercial":
                        if (!RLM.marshalToString(RLM.rlm_license_exp(license)).ToUpper().Contains("PERMANENT"))
                        {
                            if (RLM.rlm_license_exp_days(license) == 30 || RLM.rlm_license_exp_days(license) <= 7)
                            {
                                text = "";
                                text += "\nYour Land4 license is about to expire!";
                                text = text + "\nLicense product: " + prod;
                                text = text + "\nLicense expiration date: " + RLM.marshalToString(RLM.rlm_license_exp(license));
                                text = text + "\nLicense will expire in " + RLM.rlm_license_exp_days(license) + " days";
                                message += text;
                                mode = DlgMode.T4;
                            }
                        }
                        break;
                }
                result = stat;
            }

            if (message != "")
            {
                LicenseWarningF warning = new LicenseWarningF(message, mode);
                WinForms.DialogResult answer = warning.ShowDialog();
                if (answer == WinForms.DialogResult.Yes)
                {
                    if (LoadLicenseFile(currentPath) != "")
                    {
                        string userDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                        if (File.Exists(currentLicenseFile))
                        {
                            oldFileName = Path.GetFileName(currentLicenseFile);
                            string target = Path.Combine(userDir, oldFileName);
                            try
                            {
                                File.Move(currentLicenseFile, target);
                            }
                            catch (Exception ex)
                            {
                                if (ex.GetType() == typeof(IOException) && ex.Message.Contains("that file already exists"))
                                {
                                    Log("License file " + oldFileName + " already exist in directory " + userDir, true);
                                    File.Delete(currentLicenseFile);
                                }
                            }
                        }
                        try
                        {
                            RLM.rlm_checkin(license);
                            Log("License: " + license.ToString() + " is checked in. Share: " + shared.ToString(), true);
                            license = IntPtr.Zero;
                            Log("The previous license file '" + oldFileName + "' is moved to user directory: " + userDir, true);
                            Thread.Sleep(5000);
                            LicenseOk = CheckLicense();
                            if (!LicenseOk)
                                result = -999;
                        }
                        catch (Exception ex)
                        {
                            Log(ex.Message, true);
                        }
                    }
                    else
                    {
                        Log("Could not find a new license file. Setup of Land4 will continue with an existing license file.", true);
                        doc.Editor.WriteMessage("Setup of Land4 will continue with an exising license file.");
                    }
                }
                else if (answer == WinForms.DialogResult.Cancel)
                {
                    RLM.rlm_checkin(license);
                    Log("User will run Autocad without license. License: " + license.ToString() + " is checked in. Share: " + shared.ToString(), true);
                    license = IntPtr.Zero;
                    result = -1000;
                }
            }
            return result;
        }

        private static List<Product> FindProducts(IntPtr handle)
        {
            List<Product> products = new List<Product>();
            try
            {
                IntPtr productList = RLM.rlm_products(handle, null, null);
                if (productList == IntPtr.Zero)
                {
                    Log("Could not find rml_products for this license file. Check location of license file.", true);
                    WinForms.MessageBox.Show("Error: Could not find rml_products for this license file. Setup of Land4 can't continue.");
                    return products;
                }
                RLM.rlm_product_first(productList);
                do
                {
                    Product product = new Product(RLM.marshalToString(RLM.rlm_product_name(productList)), RLM.marshalToString(RLM.rlm_product_ver(productList)), RLM.marshalToString(RLM.rlm_product_exp(productList)));
                    products.Add(product);
                }
                while (RLM.rlm_product_next(productList) >= 0);
                RLM.rlm_products_free(productList);
            }
            catch (Exception ex)
            {
                Log("Error in FindProducts(): " + ex.Message, true);
            }
            return products;
        }

        private static string GetCompanyName(string dirName, string fileName)
        {
            string name = "";
            string[] words = null;
            if (dirName != "" && fileName != "")
            {
                string path = Path.Combine(dirName, fileName);
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        words = line.Split(new char[] { ' ' });
                        for (int i = 0; i < words.Length; i++)
                        {
                            if (words[i].ToUpper() == "CUSTOMER")
                            {
                                if (i + 1 < words.Length)
                                    name = words[i + 1];
                                else
                                    name = "";
                                break;
                            }
                        }
                        if (name != "")
                            break;
                    }
                }
            }
            return name;
        }

        private void AddSupportPath()
        {
            object acad = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            try
            {
                object preferences = acad.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, acad, null);
                object files = preferences.GetType().InvokeMember("Files", BindingFlags.GetProperty, null, preferences, null);
                string supportPath = (string)files.GetType().InvokeMember("SupportPath", BindingFlags.GetProperty, null, files, null);
                if (!supportPath.Contains(currentPath))
                {
                    supportPath = supportPath + ";" + currentPath;
                    files.GetType().InvokeMember("SupportPath", BindingFlags.SetProperty, null, files, new object[] { supportPath });
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in AddSupportPath(): " + ex.Message, true);
            }
        }

        private void RemoveSupportPath()
        {
            object acad = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            try
            {
                object preferences = acad.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, acad, null);
                object files = preferences.GetType().InvokeMember("Files", BindingFlags.GetProperty, null, preferences, null);
                string supportPath = (string)files.GetType().InvokeMember("SupportPath", BindingFlags.GetProperty, null, files, null);
                if (supportPath.Contains(currentPath))
                {
                    supportPath = supportPath.Remove(supportPath.IndexOf(";" + currentPath), currentPath.Length + 1);
                    files.GetType().InvokeMember("SupportPath", BindingFlags.SetProperty, null, files, new object[] { supportPath });
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in RemoveSupportPath(): " + ex.Message, true);
            }
        }

        private string RemoveLand4OldSupportPath(string oldPath)
        {
            object acad = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            try
            {
                object preferences = acad.GetType().InvokeMember("Preferences", BindingFlags.GetProperty, null, acad, null);
                object files = preferences.GetType().InvokeMember("Files", BindingFlags.GetProperty, null, preferences, null);
                string supportPath = (string)files.GetType().InvokeMember("SupportPath", BindingFlags.GetProperty, null, files, null);
                string[] paths = supportPath.Split(new char[] { ';' });
                if (oldPath == "")
                    oldPath = "land4424";
                foreach (string path in paths)
                {
                    if (path.ToLower().Contains(oldPath.ToLower()))
                        oldPath = path;
                }
                if (supportPath.Contains(oldPath) && !oldPath.ToUpper().Equals(currentPath.ToUpper()))
                {
                    supportPath = supportPath.Remove(supportPath.IndexOf(";" + oldPath), oldPath.Length + 1);
                    files.GetType().InvokeMember("SupportPath", BindingFlags.SetProperty, null, files, new object[] { supportPath });
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in RemoveLand4OldSupportPath(): " + ex.Message, true);
            }
            return oldPath;
        }

        private void SetSystemVariable()
        {
            try
            {
                object trustedPaths = AcApp.GetSystemVariable("TRUSTEDPATHS");
                if (trustedPaths != null && !trustedPaths.ToString().Contains(currentPath))
                {
                    string newValue = trustedPaths.ToString() + ";" + currentPath;
                    AcApp.SetSystemVariable("TRUSTEDPATHS", newValue);
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in SetSystemVariable(): " + ex.Message, true);
            }
        }

        private void RemoveSystemVariable()
        {
            try
            {
                object trustedPaths = AcApp.GetSystemVariable("TRUSTEDPATHS");
                if (trustedPaths != null && trustedPaths.ToString().Contains(currentPath))
                {
                    string newValue = trustedPaths.ToString().Remove(trustedPaths.ToString().IndexOf(currentPath), currentPath.Length);
                    AcApp.SetSystemVariable("TRUSTEDPATHS", newValue);
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in RemoveSystemVariable(): " + ex.Message, true);
            }
        }

        private void RemoveLand4OldSystemVariable(string oldVar)
        {
            try
            {
                object trustedPaths = AcApp.GetSystemVariable("TRUSTEDPATHS");
                if (trustedPaths != null && trustedPaths.ToString().Contains(oldVar))
                {
                    string newValue = trustedPaths.ToString().Remove(trustedPaths.ToString().IndexOf(oldVar), oldVar.Length);
                    AcApp.SetSystemVariable("TRUSTEDPATHS", newValue);
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in RemoveLand4OldSystemVariable(): " + ex.Message, true);
            }
        }

        private string GetMenuFileNameFromCulture()
        {
            string menuFile = "";
            string cultureName = System.Globalization.CultureInfo.CurrentCulture.Name;
            switch (cultureName.Substring(cultureName.Length - 2, 2).ToUpper())
            {
                case "DK":
                    menuFile = "land4dk.cuix";
                    break;
                case "GB":
                    menuFile = "land4uk.cuix";
                    break;
                case "SE":
                    menuFile = "land4se.cuix";
                    break;
                case "DE":
                    menuFile = "land4de.cuix";
                    break;
                default:
                    menuFile = "land4dk.cuix";
                    break;
            }
            return menuFile;
        }

        private void LoadLand4Menu()
        {
            string menuSubPath = Path.Combine("Land4424", "Menu");
            string menuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), menuSubPath);
            string menuFile = "";
            string dkFile = Path.Combine(menuDir, "land4dk.cuix");
            string ukFile = Path.Combine(menuDir, "land4uk.cuix");
            string seFile = Path.Combine(menuDir, "land4se.cuix");
            string deFile = Path.Combine(menuDir, "land4de.cuix");
            Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                AddSupportPath();
                SetSystemVariable();
                PartialCuiFileCollection partials = new CustomizationSection(AcApp.GetSystemVariable("MENUNAME") + ".cuix").PartialCuiFiles;
                if (partials.Contains(dkFile.ToLower()) || partials.Contains(ukFile.ToLower()) || partials.Contains(seFile.ToLower()) || partials.Contains(deFile.ToLower()))
                {
                    ed.WriteMessage("\nCustomization file already loaded.");
                }
                else
                {
                    menuFile = GetMenuFileNameFromCulture();
                    string menuPath = Path.Combine(menuDir, menuFile);
                    string lispPath = menuPath.Replace('\\', '/');
                    if (File.Exists(menuPath))
                        LoadMyCui(lispPath);
                    else
                        AcApp.ShowAlertDialog(string.Format("Can't find '{0}' customization file.", menuPath));
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in LoadLand4Menu() :" + ex.Message, true);
            }
        }

        private void LoadLand4MenuWithLanguage(string lang)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
            string menuSubPath = Path.Combine("Land4424", "Menu");
            string menuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), menuSubPath);
            string menuPath = menuDir;
            switch (lang)
            {
                case "DK":
                    menuPath = Path.Combine(menuDir, "land4dk.cuix");
                    break;
                case "UK":
                    menuPath = Path.Combine(menuDir, "land4uk.cuix");
                    break;
                case "SE":
                    menuPath = Path.Combine(menuDir, "land4se.cuix");
                    break;
                case "DE":
                    menuPath = Path.Combine(menuDir, "land4de.cuix");
                    break;
                default:
                    menuPath = Path.Combine(menuDir, "land4dk.cuix");
                    break;
            }
            try
            {
                AddSupportPath();
                SetSystemVariable();
                PartialCuiFileCollection partials = new CustomizationSection(AcApp.GetSystemVariable("MENUNAME") + ".cuix").PartialCuiFiles;
                bool loaded = false;
                int dirLength = menuDir.Length;
                foreach (string cuiFile in partials)
                {
                    if (cuiFile.Length >= dirLength && cuiFile.Substring(0, dirLength).Equals(menuDir.ToLower()))
                    {
                        loaded = true;
                        break;
                    }
                }
                if (loaded)
                {
                    ed.WriteMessage("\nCustomization file already loaded.");
                }
                else
                {
                    string lispPath = menuPath.Replace('\\', '/');
                    if (File.Exists(menuPath))
                        doc.SendStringToExecute("_.cuiload \"" + lispPath + "\" ", true, false, false);
                    else
                        AcApp.ShowAlertDialog(string.Format("Can't find '{0}' customization file.", menuPath));
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in LoadLand4Menu() :" + ex.Message, true);
            }
        }

        private void LoadMyCui(string cuiFile)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            AcApp.SetSystemVariable("CMDECHO", 0);
            AcApp.SetSystemVariable("FILEDIA", 0);
            try
            {
                doc.SendStringToExecute("_.cuiload \"" + cuiFile + "\" ", false, false, false);
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in LoadMyCui(): " + ex.Message, true);
            }
        }

        private bool IsLand4MenuLoaded()
        {
            bool loaded = false;
            string menuSubPath = Path.Combine("Land4424", "Menu");
            string menuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), menuSubPath);
            string dkFile = Path.Combine(menuDir, "land4dk.cuix");
            string ukFile = Path.Combine(menuDir, "land4uk.cuix");
            string seFile = Path.Combine(menuDir, "land4se.cuix");
            string deFile = Path.Combine(menuDir, "land4de.cuix");
            try
            {
                PartialCuiFileCollection partials = new CustomizationSection(AcApp.GetSystemVariable("MENUNAME") + ".cuix").PartialCuiFiles;
                if (partials.Contains(dkFile.ToLower()) || partials.Contains(ukFile.ToLower()) || partials.Contains(seFile.ToLower()) || partials.Contains(deFile.ToLower()))
                    loaded = true;
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in IsLand4MenuLoaded(): " + ex.Message, true);
            }
            return loaded;
        }

        private void UnloadLand4Menu()
        {
            string menuGroup = "";
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            try
            {
                CustomizationSection mainCui = new CustomizationSection(AcApp.GetSystemVariable("MENUNAME") + ".cuix");
                AcApp.SetSystemVariable("CMDECHO", 0);
                AcApp.SetSystemVariable("FILEDIA", 0);
                foreach (string cuiFile in mainCui.PartialCuiFiles)
                {
                    if (cuiFile.ToLower().Contains("land4dk"))
                    {
                        menuGroup = "LAND4DK";
                        doc.SendStringToExecute("_.menuunload " + menuGroup + " ", false, false, false);
                        mainCui.RemovePartialMenu(cuiFile, menuGroup);
                        break;
                    }
                    if (cuiFile.ToLower().Contains("land4uk"))
                    {
                        menuGroup = "LAND4UK";
                        doc.SendStringToExecute("_.menuunload " + menuGroup + " ", false, false, false);
                        mainCui.RemovePartialMenu(cuiFile, menuGroup);
                        break;
                    }
                    if (cuiFile.ToLower().Contains("land4se"))
                    {
                        menuGroup = "LAND4SE";
                        doc.SendStringToExecute("_.menuunload " + menuGroup + " ", false, false, false);
                        mainCui.RemovePartialMenu(cuiFile, menuGroup);
                        break;
                    }
                    if (cuiFile.ToLower().Contains("land4de"))
                    {
                        menuGroup = "LAND4DE";
                        doc.SendStringToExecute("_.menuunload " + menuGroup + " ", false, false, false);
                        mainCui.RemovePartialMenu(cuiFile, menuGroup);
                        break;
                    }
                }
                if (mainCui.IsModified)
                    mainCui.Save();
            }
            catch (AcRx.Exception ex)
            {
                Log(" Error in UnloadLand4Menu() " + ex.Message, true);
            }
        }

        private string OldLand4PathLoaded()
        {
            string oldPath = "";
            string cuiPath = "";
            string dkFile = "land4dk.cuix";
            string ukFile = "land4uk.cuix";
            string seFile = "land4se.cuix";
            string deFile = "land4de.cuix";
            try
            {
                PartialCuiFileCollection partials = new CustomizationSection(AcApp.GetSystemVariable("MENUNAME") + ".cuix").PartialCuiFiles;
                if (partials.Cast<string>().Any(file => new[] { dkFile, ukFile, seFile, deFile }.Contains(Path.GetFileName(file).ToLower())))
                {
                    foreach (string cuiFile in partials)
                    {
                        cuiPath = cuiFile;
                        if (!cuiPath.ToUpper().Contains("LAND4424") && Path.GetFileName(cuiPath) != cuiPath)
                            continue;

                        if (cuiPath.Equals(dkFile) || cuiPath.Equals(ukFile) || cuiPath.Equals(seFile) || cuiPath.Equals(deFile))
                        {
                            oldPath = currentPath;
                        }
                        else
                        {
                            string[] parts = cuiPath.Split(new char[] { Path.DirectorySeparatorChar });
                            for (int i = 0; i < parts.Length - 1; i++)
                            {
                                oldPath += parts[i];
                                if (i < parts.Length - 2)
                                    oldPath += Path.DirectorySeparatorChar;
                            }
                        }
                    }
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("Error in IsLand4MenuLoaded(): " + ex.Message, true);
            }
            return oldPath;
        }

        public void RemoveLand4OldVersion()
        {
            string oldPath = "";
            string removedPath = "";
            oldPath = OldLand4PathLoaded();
            if (oldPath != "")
            {
                string menuSubPath = Path.Combine("Land4424", "Menu");
                string menuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), menuSubPath);
                if (!oldPath.ToUpper().Equals(currentPath.ToUpper()) && !oldPath.ToUpper().Equals(menuDir.ToUpper()))
                {
                    UnloadLand4Menu();
                    removedPath = RemoveLand4OldSupportPath(oldPath);
                    if (removedPath != "")
                        RemoveLand4OldSystemVariable(removedPath);
                }
                else
                {
                    isStartUp = false;
                }
            }
            else
            {
                removedPath = RemoveLand4OldSupportPath("");
                if (removedPath != "")
                    RemoveLand4OldSystemVariable(removedPath);
            }
        }

        [AcRx.CommandMethod("LINFO")]
        public void LicData()
        {
            DlgMode mode = DlgMode.T10;
            string message = "";
            if (LicenseOk && license != IntPtr.Zero)
                message = string.Format("Current license info:\nLicense nr.: {0},\nLicense issued to: {1},\nLicense expiration date: {2},\nLicense will expire in : {3}", license.ToString(), company, RLM.marshalToString(RLM.rlm_license_exp(license)), RLM.rlm_license_exp_days(license));
            else
                message = "There is no valid license.";
            LicenseWarningF warning = new LicenseWarningF(message, mode);
            warning.ShowDialog();
        }

        [AcRx.CommandMethod("LL4")]
        public void SaveSettingForLoadLand4()
        {
            string action = "";
            int acadVersion = 0;
            Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                object acadVer = AcApp.GetSystemVariable("ACADVER");
                if (acadVer == null)
                    return;
                string version = acadVer.ToString().Substring(0, 2);
                if (version == "")
                    return;
                int.TryParse(version, out acadVersion);
                if (acadVersion < 24)
                    return;

                IConfigurationSection profile = AcApp.UserConfigurationManager.OpenCurrentProfile();
                if (profile == null)
                    return;
                using (profile)
                {
                    if (!profile.ContainsSubsection(sectionName))
                        return;
                    using (IConfigurationSection settings = profile.OpenSubsection(sectionName))
                    {
                        string current = (string)settings.ReadProperty(LoadLand4, "");
                        if (current == "1")
                            action = "unload";
                        else
                            action = "load";

                        PromptStringOptions options = new PromptStringOptions(string.Format("\nDo you want to {0} 'Land4' application (Y/N)? : ", action));
                        PromptResult answer = ed.GetString(options);
                        if (answer.Status == PromptStatus.OK && answer.StringResult.ToUpper() == "Y")
                        {
                            if (current == "1")
                            {
                                settings.WriteProperty(LoadLand4, "0");
                                UnloadLand4Menu();
                            }
                            else
                            {
                                settings.WriteProperty(LoadLand4, "1");
                                CheckOrCreateMenuDirectory();
                                RemoveLand4OldVersion();
                                Thread.Sleep(2000);
                                LoadLand4Menu();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Error in SaveSettingForLoadLand4(): " + ex.Message, true);
            }
        }

        [AcRx.CommandMethod("UNLOADLIC")]
        public void UnloadLic()
        {
            string fileName = "";
            string filePath = "";
            try
            {
                DirectoryInfo appDir = new DirectoryInfo(currentPath);
                if (appDir.GetFiles("*.lic").Length != 0)
                {
                    if (appDir.GetFiles("*.lic").Length == 1)
                    {
                        fileName = appDir.GetFiles("*.lic")[0].Name;
                        filePath = Path.Combine(currentPath, fileName);
                        File.Delete(filePath);
                        Log("License file " + filePath + " was deleted.", true);
                    }
                    else
                    {
                        WinForms.OpenFileDialog dialog = new WinForms.OpenFileDialog();
                        dialog.InitialDirectory = currentPath;
                        dialog.Filter = "license files (*.lic)|*.lic";
                        dialog.FilterIndex = 2;
                        dialog.Title = "Select a license file to delete it and unload Land4.";
                        dialog.RestoreDirectory = true;
                        if (dialog.ShowDialog() == WinForms.DialogResult.OK && dialog.FileName != null)
                        {
                            filePath = dialog.FileName;
                            if (filePath != "")
                            {
                                File.Delete(filePath);
                                Log("License file " + filePath + " was deleted.", true);
                            }
                        }
                    }
                    if (IsLand4MenuLoaded())
                    {
                        UnloadLand4Menu();
                        LicenseOk = false;
                        RLMLicense.SetLicenseValid(0);
                    }
                }
                else
                {
                    AcApp.ShowAlertDialog("No license files found in application directory.");
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("'UNDLOADLIC' error: " + ex.Message, true);
            }
        }

        private void VetoCommandIfInList(object sender, DocumentLockModeChangedEventArgs e)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            try
            {
                if (doc != null && doc.Editor != null)
                {
                    string language = "DK";
                    string commandName = e.GlobalCommandName;
                    if (commandName != "" && commandName.Length > 13 && commandName.Substring(1, 7) == "langstd")
                    {
                        language = commandName.Substring(10, 2);
                        string escapes = string.Format("{0}{0}", '\u001B');
                        doc.SendStringToExecute(escapes, false, false, false);
                    }
                    if (commandName != "" && commandName.Length > 14 && commandName.Substring(0, 9) == "#(langstd" && e.CurrentMode == DocumentLockMode.NotLocked)
                    {
                        language = commandName.Substring(11, 2);
                        string escapes = string.Format("{0}{0}", '\u001B');
                        doc.SendStringToExecute(escapes, true, false, false);
                        LoadLand4MenuWithLanguage(language);
                    }
                }
            }
            catch (AcRx.Exception ex)
            {
                Log("AutoCAD error, VetoCommandIfInList(): " + ex.Message, true);
            }
        }

        public static void Log(string str, bool toFile)
        {
            if (toFile)
            {
                string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Land4424Log.txt");
                StreamWriter writer;
                if (!File.Exists(logFile))
                    writer = new StreamWriter(logFile);
                else
                    writer = File.AppendText(logFile);
                writer.WriteLine(DateTime.Now);
                writer.WriteLine(str);
                writer.WriteLine();
                writer.Close();
                return;
            }
            Console.WriteLine(str);
        }

        public void LoadDll()
        {
            string dllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ImportLISPKoter.dll");
            try
            {
                if (File.Exists(dllPath))
                    Assembly.LoadFrom(dllPath);
            }
            catch (Exception ex)
            {
                Log(ex.Message, true);
            }
        }
    }
}
