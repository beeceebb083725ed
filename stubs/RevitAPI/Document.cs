// Stand-in for Revit's document API (RevitAPI.dll). Revit is a CAD host that can't be had here; this
// is no rebuild of it, only what YARFU calls. A document is a file, .rfa a family and .rvt a project:
// UTF-8 XML whose root <Document> holds the release (Format), the ActiveView and
// the PreviewViewId, with one <Element> child per element (Id, Class, Name, Category and properties)
// and a family's <FamilyType> children. SaveAs writes it, then a blank PNG preview image.
namespace Autodesk.Revit.DB
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    using Autodesk.Revit.ApplicationServices;

    public class Document
    {
        /// <summary>The properties whose values are ids of other elements.</summary>
        private static readonly string[] reference_keys = { "Type", "ViewId", "Views", "FAMILY_THUMBNAIL" };

        internal readonly XDocument Xml;
        internal readonly SortedDictionary<int, Element> Elements = new SortedDictionary<int, Element>();
        internal readonly List<ElementId> SelectedIds = new List<ElementId>();
        internal readonly List<ElementId> OpenViewIds = new List<ElementId>();
        internal bool InTransaction;

        private Document(Application application, string path, XDocument xml)
        {
            Application = application;
            PathName = path;
            Xml = xml;
            foreach (XElement x in xml.Root.Elements("Element"))
                Elements[(int)x.Attribute("Id")] = Element.Wrap(this, x);
            if (ActiveView != null)
                OpenViewIds.Add(ActiveView.Id);
        }

        public Application Application { get; }
        public string PathName { get; private set; }
        public string Title => Path.GetFileNameWithoutExtension(PathName);
        public bool IsFamilyDocument => PathName.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase);
        public bool IsModifiable => InTransaction;
        public Settings Settings { get; } = new Settings();
        public FamilyManager FamilyManager => IsFamilyDocument ? new FamilyManager(this) : null;
        public View ActiveView => GetElement(new ElementId((int?)Xml.Root.Attribute("ActiveView") ?? -1)) as View;

        public Element GetElement(ElementId id)
        {
            Element element;
            return Elements.TryGetValue(id.IntegerValue, out element) ? element : null;
        }

        public void Regenerate()
        {
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            CheckModifiable();
            var deleted = new List<ElementId>();
            foreach (ElementId id in elementIds)
            {
                Element element = GetElement(id);
                if (element == null) continue;
                Elements.Remove(id.IntegerValue);
                element.X.Remove();
                deleted.Add(id);
            }
            return deleted;
        }

        /// <summary>
        /// Revit 2024's purge query: the element types that no other element or family type refers
        /// to, of the given categories, or of any when the set is empty.
        /// </summary>
        public ISet<ElementId> GetUnusedElements(ISet<ElementId> categories)
        {
            var used = new HashSet<int>(Xml.Root.Elements().SelectMany(x => reference_keys.SelectMany(k => Element.Ids(x, k))));
            return new HashSet<ElementId>(Elements.Values
                .Where(e => e is ElementType && !used.Contains(e.Id.IntegerValue))
                .Where(e => categories.Count == 0 || (e.Category != null && categories.Contains(e.Category.Id)))
                .Select(e => e.Id));
        }

        /// <summary>Throws for the active document, which Revit never closes from the API.</summary>
        public bool Close(bool saveModified)
        {
            if (Application.ActiveDocument == this)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The active document can't be closed.");
            return Application.OpenDocuments.Remove(this);
        }

        /// <summary>
        /// Writes the document with the running host's release, then a blank preview image. A file
        /// that is replaced is kept as Name.0001.rfa when backups are asked for.
        /// </summary>
        public void SaveAs(ModelPath path, SaveAsOptions options)
        {
            string target = path.FullPath;
            if (File.Exists(target))
            {
                if (!options.OverwriteExistingFile)
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file exists already: " + target);
                if (options.MaximumBackups > 0)
                    File.Copy(target, Path.ChangeExtension(target, ".0001" + Path.GetExtension(target)), true);
            }
            Xml.Root.SetAttributeValue("Format", Application.VersionNumber);
            if (options.PreviewViewId != ElementId.InvalidElementId)
                Xml.Root.SetAttributeValue("PreviewViewId", options.PreviewViewId.IntegerValue);
            using (FileStream file = File.Create(target))
            using (var preview = new Bitmap(96, 96))
            {
                Xml.Save(file);
                preview.Save(file, ImageFormat.Png);
            }
            PathName = target;
        }

        internal static Document Open(Application application, string path)
        {
            var document = new Document(application, path, Read(path));
            if (int.Parse((string)document.Xml.Root.Attribute("Format")) > int.Parse(application.VersionNumber))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException(path + " was saved by a newer release.");
            application.OpenDocuments.Add(document);
            return document;
        }

        /// <summary>Reads the XML part of a document file, which ends where the preview image starts.</summary>
        internal static XDocument Read(string path)
        {
            byte[] data = File.ReadAllBytes(ModelPath.Full(path));
            int end = Encoding.GetEncoding(28591).GetString(data).IndexOf("\u0089PNG", StringComparison.Ordinal);
            try
            {
                return XDocument.Load(new MemoryStream(data, 0, end < 0 ? data.Length : end));
            }
            catch (XmlException e)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException(path + " is no Revit file: " + e.Message);
            }
        }

        internal void CheckModifiable()
        {
            if (!InTransaction)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can't be changed outside a transaction.");
        }

        internal Element NewElement(string element_class, params object[] content)
        {
            CheckModifiable();
            int id = Elements.Count == 0 ? 1 : Elements.Keys.Max() + 1;
            var x = new XElement("Element", new XAttribute("Id", id), new XAttribute("Class", element_class), content);
            Xml.Root.Add(x);
            return Elements[id] = Element.Wrap(this, x);
        }
    }

    /// <summary>A snapshot of the open documents, so that closing one while looping is safe.</summary>
    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> documents;

        internal DocumentSet(IEnumerable<Document> documents)
        {
            this.documents = documents.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return documents.GetEnumerator();
        }
    }

    public class ModelPath
    {
        internal ModelPath(string path)
        {
            FullPath = Full(path);
        }

        internal string FullPath { get; }

        /// <summary>Revit takes Windows paths: a backslash separates folders here too.</summary>
        internal static string Full(string path)
        {
            return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    public static class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string strPath)
        {
            return new ModelPath(strPath);
        }
    }

    public class BasicFileInfo
    {
        public string Format { get; private set; }

        /// <summary>Reads the release without opening the document.</summary>
        public static BasicFileInfo Extract(string file)
        {
            return new BasicFileInfo { Format = (string)Document.Read(file).Root.Attribute("Format") };
        }
    }

    public class OpenOptions
    {
        public bool Audit { get; set; }
    }

    public class SaveOptions
    {
        public bool Compact { get; set; }
        public ElementId PreviewViewId { get; set; } = ElementId.InvalidElementId;
    }

    public class SaveAsOptions : SaveOptions
    {
        public int MaximumBackups { get; set; }
        public bool OverwriteExistingFile { get; set; }
    }

    /// <summary>Changes to a document are allowed only while one of its transactions is started.</summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private bool started;

        public Transaction(Document document)
        {
            this.document = document;
        }

        public Transaction(Document document, string name) : this(document)
        {
        }

        public void Start()
        {
            if (document.InTransaction)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction is open already.");
            started = document.InTransaction = true;
        }

        public void Start(string name)
        {
            Start();
        }

        public void Commit()
        {
            if (!started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction was not started.");
            started = document.InTransaction = false;
        }

        /// <summary>Ends a transaction that was not committed; the stand-in keeps no undo.</summary>
        public void Dispose()
        {
            if (started)
                started = document.InTransaction = false;
        }
    }

    /// <summary>The family types of a family document, each a &lt;FamilyType&gt; with its parameter values.</summary>
    public class FamilyManager
    {
        private readonly Document document;

        internal FamilyManager(Document document)
        {
            this.document = document;
        }

        public FamilyType CurrentType
        {
            get
            {
                IEnumerable<XElement> types = document.Xml.Root.Elements("FamilyType");
                XElement current = types.FirstOrDefault(t => (string)t.Attribute("Name") == (string)document.Xml.Root.Attribute("CurrentType"));
                current = current ?? types.FirstOrDefault();
                return current == null ? null : new FamilyType { X = current };
            }
        }

        public FamilyType NewType(string typeName)
        {
            document.CheckModifiable();
            var type = new XElement("FamilyType", new XAttribute("Name", typeName));
            document.Xml.Root.Add(type);
            document.Xml.Root.SetAttributeValue("CurrentType", typeName);
            return new FamilyType { X = type };
        }

        public FamilyParameter get_Parameter(BuiltInParameter parameterId)
        {
            return new FamilyParameter { Key = parameterId.ToString() };
        }

        public void Set(FamilyParameter familyParameter, ElementId value)
        {
            document.CheckModifiable();
            CurrentType.X.SetAttributeValue(familyParameter.Key, value.IntegerValue);
        }
    }

    public class FamilyType
    {
        internal XElement X;
    }

    public class FamilyParameter
    {
        internal string Key;
    }
}
