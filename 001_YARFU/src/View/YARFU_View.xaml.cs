/*
 * Code-behind for the WPF window that loads its XAML in the constructor; Dispose closes the
 * window, so disposing it ends the dialog.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using System.Windows;


namespace YARFU.View
{
    public partial class YARFU_View : Window, IDisposable
    {

        public YARFU_View()
        {
            this.InitializeComponent();
        }

        public void Dispose()
        {
            this.Close();
        }
    }

}
