/*
 * Revit command that collects the sheets in the current selection and, for each one, finds the
 * first viewport showing a plan view and the grid lines visible in that plan. Each sheet's
 * findings go into a ViewPort2Align record. A text summary of view names and grid counts is built
 * up along the way and shown in a dialog at the end. Nothing in the model is changed.
 */
namespace YARFU
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;

    [TransactionAttribute(TransactionMode.Manual)]
    public class CopyLegend : IExternalCommand {
        private Document doc;
        private UIDocument uidoc;
        private Autodesk.Revit.ApplicationServices.Application app;
        private Autodesk.Revit.DB.View active_view;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Setup context
            doc = commandData.Application.ActiveUIDocument.Document;
            uidoc = commandData.Application.ActiveUIDocument;
            active_view = uidoc.ActiveGraphicalView;

            IList<ViewSheet> sheets = new List<ViewSheet>();

            Selection selection = uidoc.Selection;
            if(selection != null)
            {
                foreach(ElementId eid in selection.GetElementIds())
                {
                    Element element = doc.GetElement(eid);
                    // Non-sheet elements in the selection are ignored, so selecting no sheets
                    // leaves the list empty and the dialog reports 0.
                    if(element is ViewSheet) { sheets.Add(element as ViewSheet); }

                }
            }
            else { TaskDialog.Show("Create Legend", "Selection was null. Which is very strange."); }


            string gridslist = "";
            IList<ViewPort2Align> viewports2align = new List<ViewPort2Align>();
            foreach(ViewSheet sheet in sheets)
            {
                ViewPort2Align viewport2align = new ViewPort2Align() { Sheet = sheet };
                // Only viewports placed on this sheet are searched, because the collector is
                // scoped to the sheet's id.
                foreach(Element viewport in Utilities.get_elements_of_category_in_view(BuiltInCategory.OST_Viewports, sheet, doc))
                {
                    Autodesk.Revit.DB.View theview = doc.GetElement((viewport as Viewport).ViewId) as Autodesk.Revit.DB.View;
                    if(theview is ViewPlan)
                    {
                        gridslist += theview.Name;
                        IList<Grid> gridlines = Utilities.get_elements_of_category_in_view(BuiltInCategory.OST_Grids, theview, doc).Cast<Grid>().ToList();

                        gridslist += " Grids: " + gridlines.Count + "\n";
                        viewport2align.Viewport = viewport as Viewport;
                        viewport2align.View = theview;
                        viewport2align.Grids = gridlines;
                        // Stops at the first plan viewport, so a sheet with several plans records
                        // only one. A sheet with none keeps Viewport, View and Grids null but is
                        // still added to the list below.
                        break;
                    }
                }
                viewports2align.Add(viewport2align);
            }
            // For two sheets whose first plans are Level 1 with 12 grids and Level 2 with 8, the
            // dialog shows 2 on the first line, then Level 1 Grids: 12 and Level 2 Grids: 8 on
            // their own lines.
            TaskDialog.Show("R", sheets.Count + "\n" + gridslist);

            return Result.Succeeded;
        }

        /// <summary>
        /// Holds what was found for one sheet; Sheet is set for every sheet, while Intersections
        /// and Selected are not filled by Execute.
        /// </summary>
        public class ViewPort2Align
        {
            public Viewport Viewport { get; set; }
            public Autodesk.Revit.DB.View View { get; set; }
            public ViewSheet Sheet { get; set; }
            public IList<XYZ> Intersections { get; set; }
            public IList<Grid> Grids { get; set; }
            public bool Selected { get; set; }
        }
    }
}
