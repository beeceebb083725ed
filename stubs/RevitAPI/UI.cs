// Stand-in for Revit's application, UI, attribute and exception API (RevitAPI.dll, RevitAPIUI.dll):
// only what YARFU calls, plus what a host needs to create and drive it. No window is shown:
// TaskDialog.Show prints to standard output.
namespace Autodesk.Revit.ApplicationServices
{
    using System.Collections.Generic;

    using Autodesk.Revit.DB;

    /// <summary>
    /// Revit's Application has no public constructor; here the host builds one and gives it the
    /// release that VersionNumber returns.
    /// </summary>
    public class Application
    {
        internal readonly List<Document> OpenDocuments = new List<Document>();
        internal Document ActiveDocument;

        /// <summary>The host that creates the application gives its release, e.g. "2024".</summary>
        public Application(string versionNumber)
        {
            VersionNumber = versionNumber;
        }

        public string VersionNumber { get; }
        public DocumentSet Documents => new DocumentSet(OpenDocuments);
    }
}

namespace Autodesk.Revit.Attributes
{
    using System;

    public enum TransactionMode
    {
        /// <summary>
        /// Only Manual exists in this stub; Revit's TransactionMode also has ReadOnly.
        /// </summary>
        Manual
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class InvalidOperationException : System.Exception
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }

    public class ArgumentException : System.Exception
    {
        public ArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;

    using Autodesk.Revit.DB;
    using Application = Autodesk.Revit.ApplicationServices.Application;

    public enum Result
    {
        Succeeded,
        Failed,
        Cancelled
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIApplication(Application application)
        {
            Application = application;
        }

        public Application Application { get; }

        public UIDocument ActiveUIDocument
        {
            get { return Application.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument); }
        }

        /// <summary>Opens the file, or finds it open already, and makes it the active document.</summary>
        public UIDocument OpenAndActivateDocument(ModelPath modelPath, OpenOptions openOptions, bool detachAndPrompt)
        {
            // The open options and detachAndPrompt are ignored in this stub, while Revit applies
            // them.
            Document document = Application.OpenDocuments.FirstOrDefault(d => d.PathName == modelPath.FullPath)
                ?? Document.Open(Application, modelPath.FullPath);
            Application.ActiveDocument = document;
            return new UIDocument(document);
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Autodesk.Revit.UI.Selection.Selection Selection => new Autodesk.Revit.UI.Selection.Selection(Document);
        /// <summary>
        /// In this stub it is always the active view; in Revit it differs when the active view is
        /// not graphical, and it gives the last graphical one instead.
        /// </summary>
        public View ActiveGraphicalView => ActiveView;

        /// <summary>Making a view active opens it; the active view is saved with the document.</summary>
        public View ActiveView
        {
            get { return Document.ActiveView; }
            set
            {
                Document.Xml.Root.SetAttributeValue("ActiveView", value.Id.IntegerValue);
                if (!Document.OpenViewIds.Contains(value.Id))
                    Document.OpenViewIds.Add(value.Id);
            }
        }

        public IList<UIView> GetOpenUIViews()
        {
            return Document.OpenViewIds.Select(id => new UIView(Document, id)).ToList();
        }

        /// <summary>Showing an element brings its document to the front.</summary>
        public void ShowElements(Element element)
        {
            // The element is ignored in this stub; Revit zooms a view to show it.
            Document.Application.ActiveDocument = Document;
        }
    }

    public class UIView
    {
        private readonly Document document;

        internal UIView(Document document, ElementId viewId)
        {
            this.document = document;
            ViewId = viewId;
        }

        public ElementId ViewId { get; }

        public bool Close()
        {
            return document.OpenViewIds.Remove(ViewId);
        }
    }

    public static class TaskDialog
    {
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title);
            Console.WriteLine(mainInstruction);
        }
    }

    /// <summary>The ribbon that Revit gives an application at start-up. It keeps what is added.</summary>
    public class UIControlledApplication
    {
        /// <summary>How many tabs of its own Revit lets add-ins create.</summary>
        private const int tab_limit = 20;
        private readonly List<string> tabs = new List<string>();
        private readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.Contains(tabName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The tab " + tabName + " exists already.");
            if (tabs.Count >= tab_limit)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("No more tabs can be created.");
            tabs.Add(tabName);
        }

        /// <summary>The panels on the Add-Ins tab.</summary>
        public List<RibbonPanel> GetRibbonPanels()
        {
            return GetRibbonPanels("");
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return panels.Where(p => p.TabName == tabName).ToList();
        }

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            return CreateRibbonPanel("", panelName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            // Neither a repeated panel name nor an unknown tab is refused here, while Revit throws
            // ArgumentException for both.
            var panel = new RibbonPanel { TabName = tabName, Name = panelName };
            panels.Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();
        internal string TabName;

        public string Name { get; internal set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Only the name is kept, and a name already in the panel is accepted, while Revit
            // throws ArgumentException for it.
            var item = new RibbonItem { Name = itemData.Name };
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems()
        {
            return items.ToList();
        }
    }

    public class RibbonItem
    {
        public string Name { get; internal set; }
    }

    public class RibbonItemData
    {
        public string Name { get; protected set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public ImageSource LargeImage { get; set; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    using System.Collections.Generic;
    using System.Linq;

    using Autodesk.Revit.DB;

    /// <summary>The elements selected in a document.</summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        public ICollection<ElementId> GetElementIds()
        {
            return document.SelectedIds.ToList();
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            document.SelectedIds.Clear();
            document.SelectedIds.AddRange(elementIds);
        }
    }
}
