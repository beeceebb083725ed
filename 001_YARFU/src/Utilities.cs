/*
 * Static helpers shared by the commands: category and class queries built on
 * FilteredElementCollector, lookup and creation of line-style subcategories under the Lines
 * category, selection of planar faces by their normal, and checks that the active view has the
 * expected type. CreateLineStyle uses get_line_style_by_name to skip creation when a style of that
 * name already exists. The view checks show their own dialog and return true on failure, so
 * callers only need to stop.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;

namespace YARFU
{
    class Utilities
    {
        /// <summary>
        /// Returns instances only: WhereElementIsNotElementType drops the types of the same
        /// category, and getElementTypes_of_category returns those instead.
        /// </summary>
        public static IList<Element> getElements_of_category(BuiltInCategory kategori, Document doc)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            IList<Element> elements = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .WhereElementIsNotElementType()
                .ToElements();

            return elements;
        }

        public static IList<Element> getElementTypes_of_category(BuiltInCategory kategori, Document doc)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            IList<Element> elements = new FilteredElementCollector(doc)
                .WherePasses(filter)
                .WhereElementIsElementType()
                .ToElements();

            return elements;
        }

        /// <summary>
        /// Scoping the collector to view.Id limits the results to elements visible in that view;
        /// passing a sheet returns the elements placed on it, such as its viewports.
        /// </summary>
        public static IList<Element> get_elements_of_category_in_view(BuiltInCategory kategori, Autodesk.Revit.DB.View view, Document doc)
        {
            ElementCategoryFilter filter = new ElementCategoryFilter(kategori);
            IList<Element> elements = new FilteredElementCollector(doc, view.Id)
                .WherePasses(filter)
                .WhereElementIsNotElementType()
                .ToElements();

            return elements;
        }

        public static IList<Element> get_elements_of_class(Type elementClass, Document doc)
        {



            IList<Element> elements = new FilteredElementCollector(doc)
               .OfClass(elementClass)
               .WhereElementIsNotElementType()
               .ToElements();

            return elements;
        }

        /// <summary>
        /// Scans every Lines subcategory without stopping, so when several share the name the last
        /// one's projection style is returned; the result is null when none match.
        /// </summary>
        public static Autodesk.Revit.DB.GraphicsStyle get_line_style_by_name(string style_name, Autodesk.Revit.DB.Document doc)
        {
            CategoryNameMap categorynamemap = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines).SubCategories;
            Autodesk.Revit.DB.GraphicsStyle gs = null;
            foreach (Category category in categorynamemap)
            {
                if (category.Name == style_name)
                {
                    gs = category.GetGraphicsStyle(Autodesk.Revit.DB.GraphicsStyleType.Projection);
                }
            }
            return gs;
        }

        /// <summary>
        /// Does nothing when the style already exists. Otherwise it starts its own Transaction, so
        /// it is called outside any transaction already open on doc, and it gives the new
        /// subcategory line weight 1 and black color.
        /// </summary>
        public static void CreateLineStyle(String linestylename, Document doc)
        {
            if (get_line_style_by_name(linestylename, doc) == null)
            {
                using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(doc))
                {
                    trans.Start("Create LineStyle " + linestylename);

                    Categories categories = doc.Settings.Categories;
                    Category parentLineStyleCat = categories.get_Item(
                        BuiltInCategory.OST_Lines);

                    Category newSubcat = categories.NewSubcategory(parentLineStyleCat,
                        linestylename);
                    doc.Regenerate();

                    newSubcat.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);

                    newSubcat.LineColor = new Autodesk.Revit.DB.Color(0, 0, 0);

                    trans.Commit();

                }

            }
        }

        /// <summary>
        /// Keeps planar faces whose normal is neither +Z nor -Z, so sloped faces count too: a
        /// normal of (0, 0.7, 0.7) is kept, while (0, 0, -1) is dropped; faces that are not planar
        /// are skipped.
        /// </summary>
        public static IList<PlanarFace> get_vertical_planefaces(FaceArray faces)
        {
            IList<PlanarFace> vertical_planarfaces = new List<PlanarFace>();

            foreach (Face face in faces)
            {
                if (face is PlanarFace)
                {
                    PlanarFace planar_face = face as PlanarFace;

                    if (planar_face != null && !planar_face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) && !planar_face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                    {
                        vertical_planarfaces.Add(planar_face);
                    }
                }
            }
            return vertical_planarfaces;
        }

        /// <summary>
        /// Returns the first planar face whose normal is almost +Z, or null when no face points
        /// straight up.
        /// </summary>
        public static PlanarFace get_top_planeface(FaceArray faces)
        {
            PlanarFace top_planarface = null;

            foreach (Face face in faces)
            {
                if (face is PlanarFace)
                {
                    PlanarFace planar_face = face as PlanarFace;

                    if (planar_face != null && planar_face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ))
                    {
                        return planar_face;
                    }
                }
            }
            return top_planarface;
        }

        /// <summary>
        /// True means the check failed: a section view yields true after the warning dialog, and a
        /// plan view yields false.
        /// </summary>
        public static bool check_plan_view(Autodesk.Revit.DB.View active_view)
        {

            bool check_error = false;

            if (!(active_view is ViewPlan))
            {
                check_error = true;
                TaskDialog.Show("Failure", "Please use this command in a Plan View!");
            }
            else
            {
                check_error = false;
            }
            return check_error;
        }

        public static bool check_section_view(Autodesk.Revit.DB.View active_view)
        {
            bool check_error = false;

            if (!(active_view is ViewSection))
            {
                check_error = true;
                TaskDialog.Show("Failure", "Please use this command in a Section View!");
            }
            else
            {
                check_error = false;
            }
            return check_error;
        }
    }
}
