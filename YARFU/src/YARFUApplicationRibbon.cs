/*
 * Revit application that adds one push button to the ribbon at startup. The button launches the
 * YARFUApplication command from this add-in's assembly, with its icon read from the assembly's
 * folder. It tries to create its own ribbon tab and falls back to the shared add-ins area when a
 * new tab cannot be made. In either place it reuses an existing panel of the same name.
 */
namespace YARFU
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Imaging;

    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.Exceptions;

    public class YARFUApplicationRibbon : IExternalApplication
    {
        /// <summary>
        /// Path of this add-in's DLL. Revit loads the command from this assembly, and the icon
        /// folder is derived from it.
        /// </summary>
        private static string AddInPath = typeof(YARFUApplicationRibbon).Assembly.Location;
        private static string ButtonIconsFolder = System.IO.Path.GetDirectoryName(AddInPath);

        public Result OnStartup(UIControlledApplication application)
        {
            PushButtonData pb = new PushButtonData("Y.A.R.F.U", "Y.A.R.F.U", AddInPath, "YARFU.YARFUApplication");
            // The icon UpgradeFamilies.png has to sit beside the DLL, because its absolute URI is
            // built from the assembly's directory.
            pb.LargeImage = new BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "UpgradeFamilies.png"), UriKind.Absolute));

            IList<PushButtonData> buttons = new List<PushButtonData>() { pb };

            bool telsatra_tab_exists = true;
            string panel_name = "Family Management";

            try
            {
                // Revit throws ArgumentException when a tab of that name already exists, which
                // still leaves the tab usable. It throws InvalidOperationException when no more
                // custom tabs can be added, which sends the panel to the add-ins area instead.
                application.CreateRibbonTab("Telsatra Labs");
                // If previous line succeeds a new tab was created
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                telsatra_tab_exists = false;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                telsatra_tab_exists = true;
            }
            // Get the Ribbon Panel to add the button to
            RibbonPanel rp = null;
            if (telsatra_tab_exists)
            {
                rp = GetOrCreateRibbonPanel(application, "Telsatra Labs", panel_name);
            }
            else
            {
                // An empty tab name makes GetOrCreateRibbonPanel work in the add-ins area.
                rp = GetOrCreateRibbonPanel(application, "", panel_name);
            }

            // Add buttons to a Ribbon Panel
            if (rp != null)
            {
                foreach (PushButtonData pbd in buttons)
                {
                    rp.AddItem(pbd);
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Looks up a panel by name in the given tab, or in the add-ins area when tab_name is
        /// empty, and creates one only when none is found. Repeated calls therefore reuse the panel
        /// rather than adding another.
        /// </summary>
        private RibbonPanel GetOrCreateRibbonPanel(UIControlledApplication uiapp, string tab_name, string panel_name)
        {
            RibbonPanel rp = null;
            if (tab_name != "")
            {
                rp = uiapp.GetRibbonPanels(tab_name).Where(t => t.Name == panel_name).FirstOrDefault();
                // If there is no panel, create one.
                if (rp == null)
                {
                    rp = uiapp.CreateRibbonPanel(tab_name, panel_name);
                }
            }
            else
            {
                rp = uiapp.GetRibbonPanels().Where(t => t.Name == panel_name).FirstOrDefault();
                // If there is no panel, create one.
                if (rp == null)
                {
                    rp = uiapp.CreateRibbonPanel(panel_name);
                }
            }
            return rp;
        }
        public Result OnShutdown(UIControlledApplication a)
        {
            return Result.Succeeded;
        }
    }
}
