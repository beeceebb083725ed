// Stand-in for Revit's element API (RevitAPI.dll): only what YARFU calls. Each element wraps its
// <Element> in the document's XML, so what the project sets is what a saved file shows.
namespace Autodesk.Revit.DB
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public enum BuiltInCategory
    {
        OST_CEdgeLines = -2000,
        OST_CLines,
        OST_Ceilings,
        OST_GenericModel,
        OST_Grids,
        OST_Lines,
        OST_ProjectionLines,
        OST_Roofs,
        OST_Sheets,
        OST_SketchLines,
        OST_Viewports,
        OST_Views,
        OST_Walls
    }

    public enum BuiltInParameter
    {
        FAMILY_THUMBNAIL,
        MODEL_GRAPHICS_STYLE_IOS
    }

    public enum ViewType
    {
        Undefined,
        FloorPlan,
        CeilingPlan
    }

    public enum ViewFamily
    {
        Invalid,
        ThreeDimensional
    }

    public enum ViewDetailLevel
    {
        Undefined,
        Fine
    }

    public enum ImageTypeSource
    {
        Import
    }

    public enum GraphicsStyleType
    {
        Projection
    }

    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory id) : this((int)id)
        {
        }

        public int IntegerValue { get; }

        public override bool Equals(object obj)
        {
            return obj is ElementId && ((ElementId)obj).IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public override string ToString()
        {
            return IntegerValue.ToString(CultureInfo.InvariantCulture);
        }

        public static bool operator ==(ElementId a, ElementId b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !Equals(a, b);
        }
    }

    public class ElementSet
    {
    }

    public class Element
    {
        internal Document Doc;
        internal XElement X;

        public ElementId Id => new ElementId((int?)X.Attribute("Id") ?? -1);

        public string Name
        {
            get { return Get("Name"); }
            set { Set("Name", value); }
        }

        public Category Category
        {
            get
            {
                BuiltInCategory category;
                return Enum.TryParse(Get("Category"), out category) ? Doc.Settings.Categories.get_Item(category) : null;
            }
        }

        /// <summary>
        /// Revit gives null for a parameter the element does not have, but this stub always returns
        /// one. Its value is stored as an attribute named after the parameter.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return new Parameter { Owner = this, Key = parameterId.ToString() };
        }

        /// <summary>Creates the element class that the Class property names, or a plain Element.</summary>
        internal static Element Wrap(Document document, XElement x)
        {
            Type type = typeof(Element).Assembly.GetType("Autodesk.Revit.DB." + (string)x.Attribute("Class"));
            var element = (Element)Activator.CreateInstance(type != null && type.IsSubclassOf(typeof(Element)) ? type : typeof(Element));
            element.Doc = document;
            element.X = x;
            return element;
        }

        /// <summary>The element ids that a property lists, separated by spaces.</summary>
        internal static IEnumerable<int> Ids(XElement x, string key)
        {
            return ((string)x.Attribute(key) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
        }

        internal string Get(string key)
        {
            return (string)X.Attribute(key);
        }

        internal void Set(string key, object value)
        {
            Doc.CheckModifiable();
            X.SetAttributeValue(key, value);
        }
    }

    public class Parameter
    {
        internal Element Owner;
        internal string Key;

        public bool Set(int value)
        {
            Owner.Set(Key, value);
            return true;
        }
    }

    public class ElementType : Element
    {
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily
        {
            get
            {
                ViewFamily family;
                return Enum.TryParse(Get("ViewFamily"), out family) ? family : ViewFamily.Invalid;
            }
        }
    }

    public class ImageTypeOptions
    {
        /// <summary>
        /// useRelativePath and sourceType are ignored in this stub, but Revit uses them.
        /// </summary>
        public ImageTypeOptions(string path, bool useRelativePath, ImageTypeSource sourceType)
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>An image imported into the document: its bytes are kept in the element.</summary>
    public class ImageType : ElementType
    {
        public static ImageType Create(Document document, ImageTypeOptions options)
        {
            string path = ModelPath.Full(options.Path);
            if (!File.Exists(path))
                throw new Autodesk.Revit.Exceptions.ArgumentException("There is no image at " + options.Path);
            return (ImageType)document.NewElement("ImageType", new XAttribute("Name", Path.GetFileName(path)),
                new XAttribute("Data", Convert.ToBase64String(File.ReadAllBytes(path))));
        }
    }

    public class Grid : Element
    {
    }

    public class Viewport : Element
    {
        public ElementId ViewId => new ElementId(int.Parse(Get("ViewId")));
    }

    public class View : Element
    {
        public ViewType ViewType
        {
            get
            {
                ViewType type;
                return Enum.TryParse(Get("ViewType"), out type) ? type : ViewType.Undefined;
            }
        }

        public int Scale
        {
            get { return (int?)X.Attribute("Scale") ?? 100; }
            set { Set("Scale", value); }
        }

        public ViewDetailLevel DetailLevel
        {
            get
            {
                ViewDetailLevel level;
                return Enum.TryParse(Get("DetailLevel"), out level) ? level : ViewDetailLevel.Undefined;
            }
            set { Set("DetailLevel", value); }
        }

        public bool HasDetailLevel()
        {
            return !(this is ViewSheet);
        }

        /// <summary>The hidden categories are kept as a list of category ids.</summary>
        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            List<int> hidden = Ids(X, "HiddenCategories").Where(id => id != categoryId.IntegerValue).ToList();
            if (hide)
                hidden.Add(categoryId.IntegerValue);
            Set("HiddenCategories", string.Join(" ", hidden));
        }

        /// <summary>Revit saves no temporary hiding, and the stand-in draws nothing, so nothing changes.</summary>
        public void HideElementsTemporary(ICollection<ElementId> elementIdSet)
        {
        }

        public ViewDisplayModel GetViewDisplayModel()
        {
            return new ViewDisplayModel { SmoothEdges = (bool?)X.Attribute("SmoothEdges") ?? false };
        }

        public void SetViewDisplayModel(ViewDisplayModel viewDisplayModel)
        {
            Set("SmoothEdges", viewDisplayModel.SmoothEdges);
        }
    }

    public class ViewPlan : View
    {
    }

    public class ViewSection : View
    {
    }

    public class ViewSheet : View
    {
    }

    public class View3D : View
    {
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            var view = (View3D)document.NewElement("View3D", new XAttribute("Category", BuiltInCategory.OST_Views),
                new XAttribute("Type", viewFamilyTypeId.IntegerValue));
            view.Name = "3D View " + view.Id;
            return view;
        }

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            Set("EyePosition", newViewOrientation3D.EyePosition);
            Set("UpDirection", newViewOrientation3D.UpDirection);
            Set("ForwardDirection", newViewOrientation3D.ForwardDirection);
        }

        public void SaveOrientation()
        {
            Set("OrientationSaved", true);
        }
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    public class ViewDisplayModel
    {
        public bool SmoothEdges { get; set; }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Negate()
        {
            return new XYZ(-X, -Y, -Z);
        }

        public bool IsAlmostEqualTo(XYZ source)
        {
            return Math.Abs(X - source.X) < 1e-9 && Math.Abs(Y - source.Y) < 1e-9 && Math.Abs(Z - source.Z) < 1e-9;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
        }
    }

    public class Face
    {
    }

    public class PlanarFace : Face
    {
        public XYZ FaceNormal { get; internal set; }
    }

    /// <summary>
    /// This stub has no way to add a face, so the array is always empty, unlike Revit's FaceArray.
    /// </summary>
    public class FaceArray : IEnumerable
    {
        private readonly List<Face> faces = new List<Face>();

        public IEnumerator GetEnumerator()
        {
            return faces.GetEnumerator();
        }
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    /// <summary>The document's categories, one object each, made when first asked for.</summary>
    public class Categories
    {
        private readonly Dictionary<BuiltInCategory, Category> categories = new Dictionary<BuiltInCategory, Category>();

        public Category get_Item(BuiltInCategory categoryId)
        {
            Category category;
            if (!categories.TryGetValue(categoryId, out category))
                categories[categoryId] = category = new Category { Id = new ElementId(categoryId), Name = categoryId.ToString().Substring(4) };
            return category;
        }

        /// <summary>
        /// In this stub every subcategory gets InvalidElementId and a duplicate name is accepted.
        /// Revit gives each subcategory its own id and throws for a name already in use.
        /// </summary>
        public Category NewSubcategory(Category parentCategory, string name)
        {
            var subcategory = new Category { Id = ElementId.InvalidElementId, Name = name };
            parentCategory.SubCategories.Add(subcategory);
            return subcategory;
        }
    }

    public class Category
    {
        public ElementId Id { get; internal set; }
        public string Name { get; internal set; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        public Color LineColor { get; set; }
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType type)
        {
            return new GraphicsStyle();
        }

        /// <summary>The stand-in draws no lines, so nothing reads a line weight.</summary>
        public void SetLineWeight(int lineWeight, GraphicsStyleType type)
        {
        }
    }

    public class CategoryNameMap : IEnumerable
    {
        private readonly List<Category> categories = new List<Category>();

        internal void Add(Category category)
        {
            categories.Add(category);
        }

        public IEnumerator GetEnumerator()
        {
            return categories.GetEnumerator();
        }
    }

    public class GraphicsStyle
    {
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            this.category = category;
        }

        internal override bool Passes(Element element)
        {
            return element.Get("Category") == category.ToString();
        }
    }

    /// <summary>
    /// Collects the elements of a document in id order, or those that one view shows: the elements
    /// whose Views property lists that view (on a sheet, its viewports).
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private List<Element> elements;

        /// <summary>
        /// Here a collector with no filter applied yields every element, whereas Revit throws when
        /// such a collector is iterated.
        /// </summary>
        public FilteredElementCollector(Document document)
        {
            elements = document.Elements.Values.ToList();
        }

        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            Keep(e => Element.Ids(e.X, "Views").Contains(viewId.IntegerValue));
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            return Keep(filter.Passes);
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            return WherePasses(new ElementCategoryFilter(category));
        }

        public FilteredElementCollector OfClass(Type type)
        {
            return Keep(type.IsInstanceOfType);
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            return Keep(e => e is ElementType);
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            return Keep(e => !(e is ElementType));
        }

        public IList<Element> ToElements()
        {
            return elements.ToList();
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private FilteredElementCollector Keep(Func<Element, bool> test)
        {
            elements = elements.Where(test).ToList();
            return this;
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>Nothing of this namespace is called; YARFU's files only import it.</summary>
    public enum StructuralType
    {
        NonStructural
    }
}
