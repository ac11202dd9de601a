/*
 * Code-behind for a wizard page whose constructor only loads the XAML-defined content, with no
 * handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.InboundReceiptWizard
{
    /// <summary>
    /// Interaction logic for InboundReceiptWizardPage6.xaml
    /// </summary>
    public partial class InboundReceiptWizardPage6 : Page
    {
        public InboundReceiptWizardPage6()
        {
            InitializeComponent();
        }
    }
}
