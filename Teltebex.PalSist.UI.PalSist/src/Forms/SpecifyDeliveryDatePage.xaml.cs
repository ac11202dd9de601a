/*
 * Page for choosing a delivery date; on load it hides the embedded timed delivery control's time
 * field and its labels, so only the date part of that control stays visible.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
	/// <summary>
	/// Interaction logic for SpecifyDeliveryDatePage.xaml
	/// </summary>
	public partial class SpecifyDeliveryDatePage : Page
	{
		#region Constructor

		public SpecifyDeliveryDatePage()
		{
			InitializeComponent();
			// Insert code required on object creation below this point.
		}
		#endregion

		#region Events

		/// <summary>
		/// Loaded can run each time the page is shown again, so the fields are hidden again on
		/// every load.
		/// </summary>
		private void page_Loaded(object sender, RoutedEventArgs e)
		{
			timedDelivery.delTime.Visibility = System.Windows.Visibility.Hidden;
			timedDelivery.lblTimedDelivery.Visibility = System.Windows.Visibility.Hidden;
			timedDelivery.lblTimedDeliveryRed.Visibility = System.Windows.Visibility.Hidden;
			timedDelivery.lblDeliveryReferenceRed.Visibility = System.Windows.Visibility.Hidden;
		}
		#endregion
	}
}
