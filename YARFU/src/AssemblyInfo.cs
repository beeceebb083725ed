using System.Reflection;

[assembly: AssemblyVersion("0.5.2.0")]
