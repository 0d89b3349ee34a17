using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

#region General assembly information

[assembly: AssemblyDescription("Common library voor ASE")]
[assembly: AssemblyCompany("Cylerio")]
[assembly: AssemblyCopyright("Cylerio, 2014")]

// Nodig om de GUID gebruikt voor ITypeLib weer te geven als de assembly wordt weergegeven als een COM-object. De onderstaande attribuut verwijderen als
// u één wilt opgeven gebruikt dan GUID voor COM van het type dat COM
[assembly: Guid("B8FBBFB1-04EA-44e0-B19D-EAB9A3E33EA7")]

#endregion

[assembly: AssemblyProduct("ASE.CommonLibrary")]
[assembly: AssemblyTitle("ASE.CommonLibrary")]
[assembly: ComVisible(false)]
