/*
 * Shows the running assembly's version in the About window, as "Version: v" followed by the
 * assembly's four-part version number.
 */
using System.Reflection;
using System.Windows;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
    /// <summary>
    /// The program's name and version.
    /// </summary>
    public partial class AboutForm : Window
    {
        public AboutForm()
        {
            InitializeComponent();
            version.Text = "Version: v" + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
