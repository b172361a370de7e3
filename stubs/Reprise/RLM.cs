// Stand-in for Reprise RLM's client class (RLM), written from the calls of RegClass's LandClass.
// It reads a licence file's products and, like a server with no licence free, refuses every checkout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Reprise
{
    public static class RLM
    {
        // Status of a checkout that this stand-in server refuses: no licence free.
        public const int NoLicenseFree = -22;
        // Status of a licence file that could not be read, or that is not text.
        public const int CannotRead = -101;

        private class Item
        {
            public List<string[]> Products = new List<string[]>();
            public List<IntPtr> Strings = new List<IntPtr>();
            public int Index;
            public int Stat;

            public IntPtr Text(string text)
            {
                IntPtr pointer = Marshal.StringToHGlobalAnsi(text);
                Strings.Add(pointer);
                return pointer;
            }
        }

        private static IntPtr Wrap(Item item)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(item));
        }

        private static Item Get(IntPtr pointer)
        {
            return (Item)GCHandle.FromIntPtr(pointer).Target;
        }

        private static void Free(IntPtr pointer)
        {
            Get(pointer).Strings.ForEach(Marshal.FreeHGlobal);
            GCHandle.FromIntPtr(pointer).Free();
        }

        public static IntPtr rlm_init(string location, string path, string licenseFile)
        {
            Item handle = new Item();
            try
            {
                // A licence file is text; a product line: LICENSE isv product version expiry ...
                string text = File.ReadAllText(licenseFile);
                if (text.Contains("\0"))
                    handle.Stat = CannotRead;
                foreach (string line in text.Split('\n'))
                {
                    string[] words = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length >= 5 && words[0].Equals("LICENSE", StringComparison.OrdinalIgnoreCase))
                        handle.Products.Add(new string[] { words[2], words[3], words[4] });
                }
            }
            catch (Exception)
            {
                handle.Stat = CannotRead;
            }
            return Wrap(handle);
        }

        public static int rlm_stat(IntPtr handle)
        {
            return Get(handle).Stat;
        }

        public static IntPtr rlm_products(IntPtr handle, string product, string version)
        {
            Item found = new Item();
            found.Products.AddRange(Get(handle).Products);
            return found.Products.Count == 0 ? IntPtr.Zero : Wrap(found);
        }

        public static int rlm_product_first(IntPtr products)
        {
            Get(products).Index = 0;
            return 0;
        }

        public static int rlm_product_next(IntPtr products)
        {
            Item list = Get(products);
            list.Index++;
            return list.Index < list.Products.Count ? 0 : -1;
        }

        public static IntPtr rlm_product_name(IntPtr products)
        {
            Item list = Get(products);
            return list.Text(list.Products[list.Index][0]);
        }

        public static IntPtr rlm_product_ver(IntPtr products)
        {
            Item list = Get(products);
            return list.Text(list.Products[list.Index][1]);
        }

        public static IntPtr rlm_product_exp(IntPtr products)
        {
            Item list = Get(products);
            return list.Text(list.Products[list.Index][2]);
        }

        public static void rlm_products_free(IntPtr products)
        {
            Free(products);
        }

        public static IntPtr rlm_checkout(IntPtr handle, string product, string version, int count)
        {
            Item license = new Item();
            license.Products.AddRange(Get(handle).Products.Where(p => p[0] == product).Take(1));
            license.Stat = NoLicenseFree;
            return Wrap(license);
        }

        public static int rlm_license_stat(IntPtr license)
        {
            return Get(license).Stat;
        }

        public static IntPtr rlm_errstring(IntPtr license, IntPtr handle, byte[] buffer)
        {
            Item item = Get(license);
            string text = item.Stat == NoLicenseFree ? "no licence free: this stand-in server hands out none" : "status " + item.Stat;
            return item.Text(text);
        }

        public static int rlm_license_share(IntPtr license)
        {
            return 0;
        }

        public static IntPtr rlm_license_exp(IntPtr license)
        {
            Item item = Get(license);
            return item.Text(item.Products.Count > 0 ? item.Products[0][2] : "");
        }

        public static int rlm_license_exp_days(IntPtr license)
        {
            Item item = Get(license);
            DateTime expiry;
            if (item.Products.Count == 0 || !DateTime.TryParseExact(item.Products[0][2], "d-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry))
                return 0;
            return (int)(expiry - DateTime.Today).TotalDays;
        }

        public static int rlm_checkin(IntPtr license)
        {
            Free(license);
            return 0;
        }

        public static string marshalToString(IntPtr text)
        {
            return text == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(text);
        }
    }
}
