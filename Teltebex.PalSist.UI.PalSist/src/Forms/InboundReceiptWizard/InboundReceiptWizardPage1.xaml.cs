using System.Windows;
using System.Windows.Controls;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.Business.Model;
using System.Windows.Input;

namespace Teltebex.PalSist.UI.PalSist.Forms.InboundReceiptWizard
{
	/// <summary>
	/// Interaction logic for InboundReceiptWizardPage1.xaml
	/// </summary>
	public partial class InboundReceiptWizardPage1 : Page
	{
		public InboundReceiptWizardPage1()
		{
            this.InitializeComponent();
		}
		private void dataGridAccounts_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// ensures focus remains on grid on return key, but then move off it on tab or right arrow
			MainLauncherForm launcher = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
            // Assumes the page is hosted in a MainLauncherForm; with no such ancestor the launcher
            // is null and this throws.
            EnterKeyTraversal.MoveOffGrid(sender, e, launcher.wizardButtons);
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
            // Clears a wait cursor still set as an override once the page has loaded.
            Mouse.OverrideCursor = null;
		}
    }
}
