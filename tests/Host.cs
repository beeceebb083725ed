using Xunit;

// The tests share YARFU's Settings and the console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace YARFU.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using YARFU.Model;
    using Settings = YARFU.Properties.Settings;
    using YARFU.ViewModel;

    /// <summary>
    /// A Revit stand-in with the sample project active, and a source and a destination folder in a
    /// temporary folder that the settings point at.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        /// <summary>A family with a floor plan (active), a ceiling plan, a 3D view type, a reference
        /// plane, an unused image type and two types of which one is used only by the other.</summary>
        public const string Elements =
            "<Element Id='1' Class='ViewPlan' Name='Ref. Level' Category='OST_Views' ViewType='FloorPlan' />" +
            "<Element Id='2' Class='ViewPlan' Name='Ceiling' Category='OST_Views' ViewType='CeilingPlan' />" +
            "<Element Id='3' Class='ViewFamilyType' Name='3D View' ViewFamily='ThreeDimensional' />" +
            "<Element Id='4' Class='Element' Name='Center' Category='OST_CLines' Views='1' />" +
            "<Element Id='5' Class='ImageType' Name='old.png' />" +
            "<Element Id='6' Class='ElementType' Name='Unused' Type='7' />" +
            "<Element Id='7' Class='ElementType' Name='Used by Unused' />";

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "yarfu-" + Guid.NewGuid().ToString("N"));
        public readonly UIApplication Revit;

        public Host(string version = "2024")
        {
            Directory.CreateDirectory(Source);
            Directory.CreateDirectory(Destination);
            Revit = new UIApplication(new Application(version));
            Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.rvt"));

            Settings.Default.source_path = Source;
            Settings.Default.destination_path = Destination;
            Settings.Default.recursive = false;
            Settings.Default.purge_unused = false;
            Settings.Default.selected_preview_index = 0;
            Settings.Default.selected_3dview_index = 0;
            Settings.Default.selected_graphics_index = 0;
            Settings.Default.export_preview_image = false;
        }

        public string Source => Path.Combine(Folder, "source");
        public string Destination => Path.Combine(Folder, "destination");

        public void Open(string file)
        {
            Revit.OpenAndActivateDocument(ModelPathUtils.ConvertUserVisiblePathToModelPath(file), new OpenOptions(), false);
        }

        /// <summary>Writes a family of the given release in the stand-in's file form.</summary>
        public string Family(string file, string format, string elements = Elements)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<Document Format='" + format + "' ActiveView='1'>" + elements + "</Document>");
            return file;
        }

        /// <summary>The upgrade dialog's view model, made as YARFUApplication.Execute makes it.</summary>
        public YARFU_ViewModel Dialog()
        {
            var vm = new YARFU_ViewModel();
            vm.YARFU_Model = new YARFU_Model(new ExternalCommandData { Application = Revit });
            vm.YARFU_Model.PropertyChanged += vm.Model_PropertyChanged;
            return vm;
        }

        public static YARFU_Model.Family2Upgrade Listed(YARFU_ViewModel vm, string name)
        {
            return vm.Families2Upgrade.Single(f => f.Name == name);
        }

        /// <summary>The XML of a saved document, which a PNG preview image follows.</summary>
        public static XElement Saved(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            int preview = Encoding.GetEncoding(28591).GetString(data).IndexOf("\u0089PNG", StringComparison.Ordinal);
            Assert.True(preview > 0, file + " has no preview image");
            return XDocument.Load(new MemoryStream(data, 0, preview)).Root;
        }

        public static XElement Element(XElement document, string name)
        {
            return document.Elements("Element").Single(e => (string)e.Attribute("Name") == name);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
