using System.Windows;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
    /// <summary>
    /// Shows the help page for the screen in use (F1).
    /// </summary>
    public partial class HelpForm : Window
    {
        public HelpForm()
        {
            InitializeComponent();
        }
    }
}
