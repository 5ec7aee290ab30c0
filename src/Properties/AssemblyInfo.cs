using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("DRABELIO")]
[assembly: AssemblyDescription("Exploration projects, their yearly reports and the data files of each report")]
[assembly: AssemblyCompany("DRABELIO")]
[assembly: AssemblyProduct("DRABELIO")]
[assembly: AssemblyCopyright("Copyright © DRABELIO")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.4.0.0")]
[assembly: AssemblyFileVersion("1.4.0.0")]
[assembly: InternalsVisibleTo("DRABELIO.Tests")]
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
