/*
 * Gathers the sheets in the current selection and, for each one, finds the first viewport whose
 * view is a ViewPlan. It records that viewport, its view and the grids visible in it in a
 * ViewPort2Align record. Sheets are read through Utilities.get_elements_of_category_in_view, once
 * for the viewports on the sheet and once for the grids in the chosen plan. The command ends by
 * showing the sheet count and each plan's grid count in a dialog, with no transaction and no
 * change to the model.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using System.Linq;

namespace YARFU
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class CopyLegend : IExternalCommand
    {
        private Document doc;
        private UIDocument uidoc;
        private Autodesk.Revit.ApplicationServices.Application app;
        private Autodesk.Revit.DB.View active_view;

        /// <summary>
        /// Per-sheet record; Viewport, View and Grids stay null when no viewport on the sheet shows
        /// a ViewPlan.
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

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            doc = commandData.Application.ActiveUIDocument.Document;
            uidoc = commandData.Application.ActiveUIDocument;
            active_view = uidoc.ActiveGraphicalView;

            IList<ViewSheet> sheets = new List<ViewSheet>();

            Selection selection = uidoc.Selection;
            if (selection != null)
            {

                foreach (ElementId id in selection.GetElementIds())
                {
                    var element = doc.GetElement(id);

                    // Elements in the selection that are not sheets are ignored, so a selection
                    // without sheets leaves the list empty and the dialog reports 0.
                    if (element is ViewSheet) { sheets.Add(element as ViewSheet); }

                }
            }
            else
            {
                TaskDialog.Show("Create Legend", "Selection was null. Which is very strange.");
            }

            string gridslist = "";
            IList<ViewPort2Align> view_port2_aligns = new List<ViewPort2Align>();
            foreach (ViewSheet sheet in sheets)
            {
                ViewPort2Align element2align = new ViewPort2Align();
                element2align.Sheet = sheet;

                foreach (Element viewport_element in Utilities.get_elements_of_category_in_view(BuiltInCategory.OST_Viewports, sheet, doc))
                {
                    Autodesk.Revit.DB.View viewplan = doc.GetElement((viewport_element as Viewport).ViewId) as Autodesk.Revit.DB.View;

                    if (viewplan is ViewPlan)
                    {
                        gridslist += viewplan.Name;
                        IList<Grid> grids = Utilities.get_elements_of_category_in_view(BuiltInCategory.OST_Grids, viewplan, doc).Cast<Grid>().ToList();
                        gridslist += " Grids: " + grids.Count.ToString() + "\n";

        
                        element2align.Viewport = viewport_element as Viewport;
                        element2align.View = viewplan;
                        element2align.Grids = grids;
                        // Stops at the first plan viewport the collector returns, so a sheet
                        // holding two plans contributes only the first one's grids.
                        break;

                    }
                }

                view_port2_aligns.Add(element2align);

            }
            // For two selected sheets where one shows plan Level 1 with 3 grids, the text is 2, a
            // newline, then "Level 1 Grids: 3" and a newline.
            TaskDialog.Show("R", sheets.Count.ToString() + "\n" + gridslist);

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
