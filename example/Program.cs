// Does Revit's part in starting a command of the YARFU add-in, on the Revit stand-in, and no more:
//   mono YARFU.Example.exe <document> [element id ...]
// It reads YARFU.addin beside YARFU.dll, opens the document as the active one of a Revit 2024,
// selects the given elements, runs the manifest's command and prints its Result.
namespace YARFU.Example
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: mono YARFU.Example.exe <document> [element id ...]");
                return 2;
            }

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XElement command = XDocument.Load(Path.Combine(folder, "YARFU.addin")).Root.Elements("AddIn")
                .First(a => (string)a.Attribute("Type") == "Command");
            Assembly addin = Assembly.LoadFrom(Path.Combine(folder, (string)command.Element("Assembly")));

            var uiapp = new UIApplication(new Application("2024"));
            UIDocument uidoc = uiapp.OpenAndActivateDocument(
                ModelPathUtils.ConvertUserVisiblePathToModelPath(args[0]), new OpenOptions(), false);
            uidoc.Selection.SetElementIds(args.Skip(1).Select(id => new ElementId(int.Parse(id))).ToList());

            var external_command = (IExternalCommand)addin.CreateInstance((string)command.Element("FullClassName"));
            string message = "";
            Result result = external_command.Execute(new ExternalCommandData { Application = uiapp }, ref message, new ElementSet());
            Console.WriteLine("Result: " + result);
            return result == Result.Succeeded ? 0 : 1;
        }
    }
}
