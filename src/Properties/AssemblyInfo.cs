using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("ISOGEN Control Panel")]
[assembly: AssemblyDescription("Edits the drawing options of an ISOGEN style.")]
[assembly: AssemblyCompany("Pelrenor")]
[assembly: AssemblyProduct("ISOGEN Control Panel")]
// The about box reads the years from this text ("YYYY - YYYY", see GlobalCommands.CopyrightYears).
[assembly: AssemblyCopyright("Copyright © 2012 - 2024 Pelrenor")]
[assembly: AssemblyCulture("")]

// Only the types that mark themselves [ComVisible(true)] (the runner and its interfaces) are seen by COM.
[assembly: ComVisible(false)]

// The ID of the type library (COMRunner.tlb) when this assembly is exposed to COM.
[assembly: Guid("cff16d35-325b-4231-82da-98846d7fe969")]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

// The SDK's InternalsVisibleTo items need GenerateAssemblyInfo, which this project turns off.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ISOGENControlPanel.Tests")]
