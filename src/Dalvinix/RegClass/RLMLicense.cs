/*
 * Keeps one process-wide license flag and copies it into every open drawing. SetLicenseValid
 * stores the value in IsValid, then for each document writes an Xrecord holding it under the "RLM"
 * key of the named objects dictionary, replacing the data of a record already there.
 * GetLicenseData reads only the in-memory flag, never the drawings, and reduces it to 1 or 0.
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
    public static class RLMLicense
    {
        public static int IsValid { get; set; }

        /// <summary>
        /// Only documents open at the moment of the call are visited; drawings opened later get no
        /// record from it.
        /// </summary>
        public static void SetLicenseValid(int valid)
        {
            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            IsValid = valid;

            //Runs through all drawings and writes data in XRecord in NOD dictionary
            foreach (Document drawing in acDocMgr)
            {
                UpdateLicenseData(drawing, valid);
            }
               
        }

        public static int GetLicenseData()
        {
            // Only exactly 1 counts as valid: an IsValid of 2 or -1 returns 0.
            if (IsValid == 1)
            {
                return 1;
            }
            else
            {
                return 0;
            }

        }
        private static void UpdateLicenseData(Document doc, int validAsInt)
        {
            try
            {
                // The document lock is taken before the transaction starts because changing a
                // drawing's database from outside a command requires it.
                using (doc.LockDocument())
                {
                    using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                    {
                        DBDictionary nod = tr.GetObject(doc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                        Xrecord xrec = new Xrecord();

                        using (ResultBuffer rb = new ResultBuffer())
                        {
                            rb.Add(new TypedValue(0, "START"));
                            rb.Add(new TypedValue(1000, validAsInt));
                            rb.Add(new TypedValue(0, "END"));
                            xrec.Data = rb;


                            if (xrec.Data != null)
                            {
                                if (!nod.Contains("RLM"))
                                {
                                    nod.SetAt("RLM", xrec);
                                    // Registers the new Xrecord with the transaction so it is
                                    // stored in the database on commit.
                                    tr.AddNewlyCreatedDBObject(xrec, true);
                                }
                                else
                                {
                                    // If a record is already stored, its data is replaced.
                                    ObjectId xrecId = nod.GetAt("RLM");
                                    Xrecord xrecget = (Xrecord)tr.GetObject(xrecId, OpenMode.ForWrite);
                                    xrecget.Data = rb;
                                }
                            }
                            else
                            {
                                if (nod.Contains("RLM"))
                                {
                                    ObjectId xrecId = nod.GetAt("RLM");
                                    Xrecord xrecget = (Xrecord)tr.GetObject(xrecId, OpenMode.ForWrite);
                                    xrecget.Data = new ResultBuffer();
                                }
                            }
                            rb.Dispose();
                            xrec.Dispose();
                            // Without Commit, disposing the transaction at the end of its using
                            // block would undo the dictionary changes.
                            tr.Commit();
                        }

                    }
                }
            }
            //Message box in case it fails to save the license data
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Only AutoCAD runtime exceptions are caught. Each failing drawing shows its own
                // alert and SetLicenseValid goes on to the next document, while other exception
                // types reach the caller.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
            }
        }

    }
}
