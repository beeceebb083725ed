/*
 * WPF dialog window whose Dispose simply closes it, so it can sit in a using block and be closed
 * on request.
 */
namespace YARFU.View
{
    using System;
    using System.Windows;

    public partial class YARFU_View : Window, IDisposable
    {
        public YARFU_View()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            this.Close();
        }
    }
}
