/*
 * Holds a product's name, version and expiry date; the three-argument constructor parses the date
 * text and, when that text is null or cannot be parsed, leaves ExpirationDate at
 * DateTime.MinValue.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;


namespace RegClass
{
    public class Product 
    {
        public string ProductName { get; set; }
        public string Version { get; set; }
        public DateTime ExpirationDate { get; set; }

        public Product() { }

        public Product(string _prodName, string _version, string _expDate)
        {
            this.ProductName = _prodName;
            this.Version = _version;
            if (_expDate != null)
            {
                try
                {
                    // Parsing uses the current culture, so the same day-month text can give
                    // different dates on machines with different settings.
                    this.ExpirationDate = DateTime.Parse(_expDate);
                }
                catch
                {
                }
            }
        }
    }
}
