/*
 * Static helpers for querying and preparing a Revit document. They cover category and class
 * lookups built on FilteredElementCollector, finding and creating line styles under the Lines
 * category, picking planar faces out of a face array, and guards that check the active view type.
 * Element queries return either instances or types, never both. The in-view query is what the
 * legend command uses to find viewports on a sheet and grids in a plan.
 */
namespace  YARFU
{
    using System;
    using System.Collections.Generic;

    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    internal class Utilities {

        /// <summary>
        /// Returns every element instance of the category across the whole document; element types
        /// are excluded.
        /// </summary>
        public static IList<Element> getElements_of_category(BuiltInCategory kategori, Document doc)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            return new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsNotElementType().ToElements();
        }

        /// <summary>
        /// Same category filter as above, but returns only the element types of the category.
        /// </summary>
        public static IList<Element> getElementTypes_of_category(BuiltInCategory kategori, Document doc)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            return new FilteredElementCollector(doc).WherePasses(filter).WhereElementIsElementType().ToElements();
        }

        /// <summary>
        /// Scoping the collector to the view's id limits the result to elements visible in that
        /// view; type elements are excluded.
        /// </summary>
        public static IList<Element> get_elements_of_category_in_view(BuiltInCategory kategori, Autodesk.Revit.DB.View view, Document doc)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            return new FilteredElementCollector(doc,view.Id).WherePasses(filter).WhereElementIsNotElementType().ToElements();
        }
        public static IList<Element> get_elements_of_class(Type elementClass, Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(elementClass).WhereElementIsNotElementType().ToElements();
        }
        /// <summary>
        /// Searches the subcategories of the built-in Lines category by exact name and returns the
        /// projection graphics style. Returns null when no subcategory matches. The loop keeps
        /// scanning after a hit, so a later match would replace an earlier one.
        /// </summary>
        public static GraphicsStyle get_line_style_by_name(String style_name, Document doc)
        {
            CategoryNameMap subcats = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines).SubCategories;
            GraphicsStyle style = null;
            foreach (Category subcat in subcats)
            {
                if (subcat.Name == style_name)
                {
                    style = subcat.GetGraphicsStyle(GraphicsStyleType.Projection);
                }
            }
            return style;
        }

        /// <summary>
        /// Adds a Lines subcategory with weight 1 and black colour unless one with that name
        /// already exists, so calling it twice is harmless. It opens and commits its own
        /// transaction, so it has to be called while no other transaction is open on the document.
        /// </summary>
        public static void CreateLineStyle(String linestylename, Document doc)
        {
            if (get_line_style_by_name(linestylename, doc) == null)
            {
                using (Transaction t = new Transaction(doc))
                {
                    t.Start("Create LineStyle " + linestylename);
                    Categories categories = doc.Settings.Categories;
                    Category linesCategory = categories.get_Item(BuiltInCategory.OST_Lines);
                    Category myLineStyleCategory = categories.NewSubcategory(linesCategory, linestylename);
                    doc.Regenerate();
                    myLineStyleCategory.SetLineWeight(1, GraphicsStyleType.Projection);
                    myLineStyleCategory.LineColor = new Color(0, 0, 0);
                    t.Commit();
                }
            }
        }
        /// <summary>
        /// Keeps planar faces whose normal is not almost +Z or -Z and drops non-planar faces. Faces
        /// with a sloped normal pass as well as vertical ones.
        /// </summary>
        public static IList<PlanarFace> get_vertical_planefaces(FaceArray faces)
        {
            IList<PlanarFace> plane_faces = new List<PlanarFace>();
            foreach (Face face in faces)
            {
                if (face is PlanarFace)
                {
                    PlanarFace plane_face = face as PlanarFace;
                    if (plane_face != null && !plane_face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) && !plane_face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                    {
                        plane_faces.Add(plane_face);
                    }
                }

            }
            return plane_faces;
        }
        /// <summary>
        /// Returns the first planar face whose normal is almost +Z, or null when no face points
        /// straight up.
        /// </summary>
        public static  PlanarFace get_top_planeface(FaceArray faces)
        {
            PlanarFace plane_face = null;
            foreach (Face face in faces)
            {
                if (face is PlanarFace)
                {
                    PlanarFace plane_face_f = face as PlanarFace;
                    if (plane_face_f != null && plane_face_f.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ))
                    {
                        return plane_face_f;
                    }
                }
            }
            return plane_face;
        }
        /// <summary>
        /// Returns true after showing a failure dialog when the view is not a plan view, and false
        /// for a plan view, so callers should carry on only when it returns false.
        /// </summary>
        public static  bool check_plan_view(Autodesk.Revit.DB.View active_view)
        {
            bool check = false;
            if (active_view is ViewPlan)
            {
                check = false;
            }
            else {
                check = true;
                TaskDialog.Show("Failure","Please use this command in a Plan View!");
            }
            return check;
        }
        /// <summary>
        /// Works like check_plan_view but requires a section view.
        /// </summary>
        public static bool check_section_view(Autodesk.Revit.DB.View active_view)
        {
            bool check = false;
            if (active_view is ViewSection)
            {
                check = false;
            }
            else
            {
                check = true;
                TaskDialog.Show("Failure", "Please use this command in a Section View!");
            }
            return check;
        }
    }
}
