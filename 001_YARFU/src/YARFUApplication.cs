/*
 * Opens the upgrade window as a modal dialog owned by Revit's main window, with a view model wired
 * to a model built from the command data. Model change notifications are routed to the view model.
 * The model's close request disposes the window, which closes it, ends ShowDialog and lets Execute
 * return Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Interop;
using System.Diagnostics;
using static YARFU.Model.YARFU_Model;
using MaterialDesignThemes.Wpf;
using MaterialDesignColors;
using System.Windows.Media;

namespace YARFU
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class YARFUApplication : IExternalCommand
    {



        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {


            InitializeMaterialDesign();



            var viewModel = new ViewModel.YARFU_ViewModel();
            viewModel.YARFU_Model = new Model.YARFU_Model(commandData);

            //Witness Change Notifications from Model to ViewModel
            viewModel.YARFU_Model.PropertyChanged += viewModel.Model_PropertyChanged;
            using (var wpfWindow = new View.YARFU_View())
            {

                // Setting Owner to the main window handle of the Revit process ties the WPF dialog
                // to the host window.
                var helper = new WindowInteropHelper(wpfWindow)
                {
                    Owner = Process.GetCurrentProcess().MainWindowHandle
                };




                wpfWindow.DataContext = viewModel;

                viewModel.YARFU_Model.OnRequestClose += (s, e) => wpfWindow.Dispose();

                wpfWindow.ShowDialog();



            }






            return Result.Succeeded;



        }

        /// <summary>
        /// Constructs MaterialDesign objects and discards them; only the act of creating them has
        /// any effect.
        /// </summary>
        private void InitializeMaterialDesign()
        {
            var card = new MaterialDesignThemes.Wpf.Card();

            var hue = new Hue("Dummy", Colors.Black, Colors.White);

            MaterialDesignThemes.Wpf.ColorZoneAssist.SetMode(new System.Windows.Controls.GroupBox(), MaterialDesignThemes.Wpf.ColorZoneMode.Standard);

            // Now create a Hue with a specified name. Works with Colors from MaterialDesignColors 
            var hue2 = new Hue("name", System.Windows.Media.Color.FromArgb(1, 2, 3, 4), System.Windows.Media.Color.FromArgb(1, 5, 6, 7));
        }
    }
}
