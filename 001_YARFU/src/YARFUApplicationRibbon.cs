/*
 * At Revit startup, adds one push button to a Family Management panel. The button launches the
 * YARFUApplication command from this same assembly and uses an icon file read from the assembly's
 * folder. It first tries to create a custom tab, then finds or creates the panel there, reusing an
 * existing panel of that name.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System;
using System.Linq;

using System.Reflection;
using System.IO;
using System.Windows.Media.Imaging;

namespace YARFU
{
    public class YARFUApplicationRibbon : IExternalApplication
    {
        private static string AddInPath = typeof(YARFUApplicationRibbon).Assembly.Location;
        private static string ButtonIconsFolder = Path.GetDirectoryName(AddInPath);

        public Result OnStartup(UIControlledApplication application)
        {

            // The last argument must match the command's full class name, or Revit cannot launch
            // the command from the button.
            PushButtonData pb1 = new PushButtonData("Y.A.R.F.U", "Y.A.R.F.U", AddInPath, "YARFU.YARFUApplication");

            // UpgradeFamilies.png must sit next to the add-in DLL, because the path is built from
            // the assembly location.
            pb1.LargeImage = new BitmapImage(new Uri(Path.Combine(ButtonIconsFolder, "UpgradeFamilies.png"), UriKind.Absolute));

            IList<PushButtonData> buttons = new List<PushButtonData>()
            {
                pb1
            };

            bool createTab = true;
            String panel_name = "Family Management";
            try
            {
                // On InvalidOperationException the panel falls back to the overloads without a tab
                // name; on ArgumentException the named tab is still used.
                application.CreateRibbonTab("Telsatra Labs");
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                createTab = false;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                createTab = true;
            }

            RibbonPanel ribbonPanel = null;

            if (createTab)
            {
                ribbonPanel = GetOrCreateRibbonPanel(application, "Telsatra Labs", panel_name);
            }
            else
            {
                ribbonPanel = GetOrCreateRibbonPanel(application, "", panel_name);
            }

            if (ribbonPanel != null)
            {
                foreach (PushButtonData button in buttons)
                {
                    ribbonPanel.AddItem(button);
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// An empty tab_name selects the overloads of GetRibbonPanels and CreateRibbonPanel that
        /// take no tab; otherwise the named tab is searched. An existing panel with the same name
        /// is returned, so repeated calls do not add duplicates.
        /// </summary>
        private RibbonPanel GetOrCreateRibbonPanel(UIControlledApplication uiapp, string tab_name, string panel_name)
        {
            RibbonPanel ribbonPanel = null;



            if (tab_name != "")
            {
                ribbonPanel = uiapp.GetRibbonPanels(tab_name).Where(t => t.Name == panel_name).FirstOrDefault();
                if (ribbonPanel == null)
                {
                    ribbonPanel = uiapp.CreateRibbonPanel(tab_name, panel_name);
                }

            }
            else
            {
                ribbonPanel = uiapp.GetRibbonPanels().Where(t => t.Name == panel_name).FirstOrDefault();
                if (ribbonPanel == null)
                {
                    ribbonPanel = uiapp.CreateRibbonPanel(panel_name);
                }
            }

            return ribbonPanel;

        }

        public Result OnShutdown(UIControlledApplication a)
        {
            return Result.Succeeded;
        }



    }
}
