using System;
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
	/// <summary>
	/// Interaction logic for SplashForm.xaml
	/// </summary>
	public partial class SplashForm : Window
	{
		private static Version myVersion;
		public SplashForm()
		{
			this.InitializeComponent();
			// Insert code required on object creation below this point.
			progressBar.IsIndeterminate = true;
		}


		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Read from the executing assembly, so it shows this assembly's version.
			myVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			versionMessage.Text = String.Format("Version: v{0}.{1}.{2}.{3}", myVersion.Major, myVersion.Minor, myVersion.Build, myVersion.Revision);
		}
	}
}
