/*
 * Code-behind for a wizard page that only loads its XAML-defined content and has no other logic.
 */
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.InboundReceiptWizard
{
    /// <summary>
    /// Interaction logic for InboundReceiptWizardPage5.xaml
    /// </summary>
    public partial class InboundReceiptWizardPage5 : Page
    {
        public InboundReceiptWizardPage5()
        {
            InitializeComponent();
        }
    }
}
