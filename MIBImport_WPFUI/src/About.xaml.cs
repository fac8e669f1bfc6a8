/*
 * Fills the About window with the product name from App and the version of the assembly this
 * window belongs to; OK closes it.
 */
namespace MIBImport_WPFUI
{
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// Shows the product name and the program's version.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            Title = "About " + App.ProductName;
            txtProductName.Text = App.ProductName;
            txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
