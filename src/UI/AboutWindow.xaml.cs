using System.Windows;

namespace Vitesse.UI
{
    public partial class AboutWindow : Window
    {
        //==========================================================================
        public AboutWindow()
        //==========================================================================
        {
            InitializeComponent();

            AppTitle.Text = "Vitesse - Competition Manager";
            Company.Text = "BraveTia.com";
            Copyright.Text = "Copyright © 2024 - John SelviTra";

            Version.Text = "Version " + Vitesse.Version.Current().ToString();
        }

        //--------------------------------------------------------------------------
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        //--------------------------------------------------------------------------
        {
            // OK only closes the dialog; no DialogResult is set, so the caller gets nothing back
            // from it.
            Close();
        }
    }
}
