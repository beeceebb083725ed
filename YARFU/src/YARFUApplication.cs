/*
 * Revit command that opens the YARFU window as a modal dialog. It loads the Material Design
 * libraries, builds the view model around a model created from the command data, and wires the
 * model's change and close events to the view model and the window. It then blocks in ShowDialog
 * until the window closes.
 */
namespace YARFU
{
    using System.Windows;
    using System.Windows.Controls;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.Attributes;
    using System.Windows.Interop;
    using System.Diagnostics;
    using MaterialDesignThemes.Wpf;
    using MaterialDesignColors;
    using System.Windows.Media;

    #region Script commands
    /// <summary>
    /// External command entry point invoked from the Revit interface
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class YARFUApplication : IExternalCommand

    {
        public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
        {
            // We need these to allow binding to almost any control

            InitializeMaterialDesign();
            ViewModel.YARFU_ViewModel YARFU_vm = new ViewModel.YARFU_ViewModel();
            YARFU_vm.YARFU_Model = new Model.YARFU_Model(commandData);
            // Subscribed before the window opens, so model changes made during the dialog reach
            // the bindings.
            YARFU_vm.YARFU_Model.PropertyChanged += YARFU_vm.Model_PropertyChanged;



            using (View.YARFU_View wpf_window = new View.YARFU_View())
            {
                WindowInteropHelper helper = new WindowInteropHelper(wpf_window);
                // Making Revit's main window the owner keeps the dialog above Revit and tied to
                // it.
                helper.Owner = Process.GetCurrentProcess().MainWindowHandle;

                // The bound view model already holds its model here, which its property getters
                // need.
                wpf_window.DataContext = YARFU_vm;

                // Declare the handler that will process Esc and Close Commands
                YARFU_vm.YARFU_Model.OnRequestClose += (s, e) => wpf_window.Dispose();
                // Open the dialog as modal window
                wpf_window.ShowDialog();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Creates throwaway objects from the Material Design themes and colors libraries. Touching
        /// these types makes the runtime load both assemblies before the window's XAML refers to
        /// them.
        /// </summary>
        private void InitializeMaterialDesign()
        {
            Card card = new Card();

            Hue hue = new Hue(
                "Dummy",
                Colors.Black,
                Colors.White);

            GroupBox gb = new GroupBox();
            ColorZoneAssist.SetMode(gb, ColorZoneMode.Standard);

            System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(1, 2, 3, 4);

            Hue h2 = new Hue("name", color, System.Windows.Media.Color.FromArgb(1, 5, 6, 7));
        }
    }
    #endregion
}
