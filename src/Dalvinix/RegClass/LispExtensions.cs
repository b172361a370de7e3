using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;


namespace RegClass
{
    /// <summary>
    /// Invokes LISP functions and gets or sets LISP symbols from within C# code
    /// </summary>
    public class LispExtensions
    {
        /// <summary>
        /// Result-type and status codes of the AutoCAD runtime. The values must match the host's,
        /// and only RTNORM (success) is tested in this class.
        /// </summary>
        public const short RTNONE = 5000;
        public const short RTREAL = 5001;
        private const short RTPOINT = 5002;
        public const short RTSHORT = 5003;
        private const short RTANG = 5004;
        public const short RTSTR = 5005;
        private const short RTENAME = 5006;
        private const short RTPICKS = 5007;
        private const short RTORINT = 5008;
        private const short RT3DPOINT = 5009;
        private const short RTLONG = 5010;
        private const short RTVOID = 5014;
        private const short RTLB = 5016;
        private const short RTLE = 5017;
        private const short RTDOTE = 5018;
        private const short RTNIL = 5019;
        private const short RTDXF0 = 5020;
        private const short RTT = 5021;
        private const short RTRESBUF = 5023;
        private const short RTMODELESS = 5027;
        private const short RTNORM = 5100;
        private const short RTERROR = -5001;
        private const short RTCAN = -5002;
        private const short RTREJ = -5003;
        private const short RTFAIL = -5004;
        private const short RTKWORD = -5005;
        private const short RTINPUTTRUNCATED = -5008;

        /// <summary>
        /// args is a resbuf chain whose first item names the LISP function to call.
        /// </summary>
        [DllImport("acad.exe", CharSet = CharSet.Unicode, EntryPoint = "acedInvoke", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int acedInvoke(IntPtr args, out IntPtr result);

        /// <summary>
        /// Used to set an AutoLISP symbol
        /// </summary>
        [DllImport("acad.exe", CharSet = CharSet.Unicode, EntryPoint = "acedPutSym", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int acedPutSym(string args, IntPtr result);

        /// <summary>
        /// Used to get the value of a specified AutoLISP symbol
        /// </summary>
        [DllImport("acad.exe", CharSet = CharSet.Unicode, EntryPoint = "acedGetSym", CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int acedGetSym(string args, out IntPtr result);

        public static ResultBuffer InvokeLisp(ResultBuffer args)
        {
            IntPtr res = System.IntPtr.Zero;
            // null covers both a failed call and an empty result pointer, so callers cannot tell
            // the two apart.
            if ((acedInvoke(args.UnmanagedObject, out res) == LispExtensions.RTNORM) && res != System.IntPtr.Zero)
            {
                // With autoDelete true the wrapper owns the unmanaged chain and frees it on
                // Dispose, so callers should dispose the result.
                return ResultBuffer.Create(res, true);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This function is used to set an AutoLISP symbol
        /// </summary>
        /// <param name="name">The name of the LISP symbol to set</param>
        /// <param name="rb">A list of resbufs which represent the values to which you are setting
        ///       the specified symbol</param>
        public static void SetLispSym(string name, ResultBuffer rb)
        {
            // The status from acedPutSym is not returned, so callers get no sign of whether the
            // symbol was set.
            acedPutSym(name, rb.UnmanagedObject);
        }

        /// <summary>
        /// This function is used to get the value of a specified AutoLISP symbol
        /// </summary>
        /// <param name="name">The name of the AutoLisp symbol whose value is being retrieved.</param>
        public static ResultBuffer GetLispSym(string name)
        {
            ResultBuffer result = null;
            IntPtr res = System.IntPtr.Zero;

            // A failed lookup and a null pointer both leave result null.
            if ((acedGetSym(name, out res) == LispExtensions.RTNORM) && res != System.IntPtr.Zero)
            {
                result = ResultBuffer.Create(res, true);
            }

            return result;
        }
    }
}
