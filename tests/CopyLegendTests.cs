/*
 * Runs the CopyLegend command on the sample project in the Revit stub with four elements selected,
 * and checks that it succeeds and the exact text it writes to the console.
 */
namespace YARFU.Tests
{
    using System;
    using System.IO;
    using System.Linq;

    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Xunit;

    public class CopyLegendTests
    {
        [Fact]
        public void Reports_each_selected_sheets_plan_view_with_its_grids()
        {
            var uiapp = new UIApplication(new Application("2024"));
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.rvt");
            UIDocument uidoc = uiapp.OpenAndActivateDocument(ModelPathUtils.ConvertUserVisiblePathToModelPath(sample), new OpenOptions(), false);
            // Two sheets with a plan viewport, a sheet with only a section, and a grid.
            uidoc.Selection.SetElementIds(new[] { 20, 22, 1, 21 }.Select(id => new ElementId(id)).ToList());
            var output = new StringWriter();
            Console.SetOut(output);

            string message = "";
            Result result = new CopyLegend().Execute(new ExternalCommandData { Application = uiapp }, ref message, new ElementSet());

            Assert.Equal(Result.Succeeded, result);
            // Carriage returns are removed and trailing newlines cut to exactly one, so either
            // line ending and any count of final newlines compare equal.
            Assert.Equal("R\n3\nLevel 1 Grids: 3\nLevel 2 Grids: 2\n", output.ToString().Replace("\r", "").TrimEnd('\n') + "\n");
        }
    }
}
