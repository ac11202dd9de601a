/*
 * Code-behind for a wizard page whose consignment filter shows only non-deleted Consignment items,
 * and none at all while the page has no DataContext.
 */
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms.InboundReceiptWizard
{
    /// <summary>
    /// Interaction logic for InboundReceiptWizardPage3.xaml
    /// </summary>
    public partial class InboundReceiptWizardPage3 : Page
    {
        public InboundReceiptWizardPage3()
        {
            InitializeComponent();
        }

        private void Consignment_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            Business.Model.Consignment consignment = e.Item as Business.Model.Consignment;

            // Items of any other type are rejected as well.
            if (consignment != null && this.DataContext != null && !consignment.IsDeleted)
                e.Accepted = true;
            else
                e.Accepted = false;
        }
    }
}
