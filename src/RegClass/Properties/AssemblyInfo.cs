using System.Reflection;
using System.Runtime.InteropServices;

// Information about this assembly is defined by the following attributes. 
// Change them to the values specific to your project.

[assembly: AssemblyTitle("Land4 Loader")]
[assembly: AssemblyDescription("Land4424 loader program.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Northwind Tools")]
[assembly: AssemblyProduct("Land4591AD")]
[assembly: AssemblyCopyright("Copyright(c) 2022 by Northwind Tools")]
[assembly: AssemblyTrademark("Northwind Tools")]
[assembly: AssemblyCulture("")]
// The assembly version has the format "{Major}.{Minor}.{Build}.{Revision}".
// The form "{Major}.{Minor}.*" will automatically update the build and revision,
// and "{Major}.{Minor}.{Build}.*" will update just the revision.
[assembly: AssemblyVersion("09.00.00.000")]
[assembly: AssemblyFileVersion("09.00.00.000")]
[assembly: ComVisible(false)]
[assembly: Guid("7db1c1fa-b466-4c84-a4d7-0c6c561b585f")]
