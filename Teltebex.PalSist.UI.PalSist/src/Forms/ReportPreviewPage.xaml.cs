/*
 * Shows a report in a browser control and applies the launcher's zoom setting each time the
 * control finishes a navigation. The zoom goes through COM: the loaded document is cast to a
 * service provider, asked for the hosting browser, and that browser is told to run its optical
 * zoom command without prompting.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Navigation;
using System.Windows.Threading;
using SHDocVw;
using Teltebex.PalSist.Business.Services;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
	/// <summary>
	/// Interaction logic for ReportPreviewPage.xaml
	/// </summary>
	public partial class ReportPreviewPage : Page
	{
		#region Attributes

		/// <summary>
		/// COM service provider interface; the HTML document object can be cast to it to reach
		/// services of the browser that hosts it.
		/// </summary>
		[ComImport, Guid("6d5140c1-7436-11ce-8034-00aa006009fa"),
		 InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal interface IServiceProvider
		{
			[return: MarshalAs(UnmanagedType.IUnknown)]
			object QueryService(ref Guid guidService, ref Guid riid);
		}

		/// <summary>
		/// Service ID used to ask the document's provider for its hosting browser.
		/// </summary>
		private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

		#endregion

		#region Constructor

		public ReportPreviewPage()
		{
			InitializeComponent();
			// Insert code required on object creation below this point.
		}

		#endregion

		#region Events

		#endregion

		#region Methods

		private void reportPreview_Navigated(object sender, NavigationEventArgs e)
		{
			MainLauncherForm mainLauncherForm = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
			if (mainLauncherForm != null)
			{
				ZoomReport((int)mainLauncherForm.resizeControl.uiIntegerUpDown.Value);
			}
		}

		public void ZoomReport(int scale)
		{
			try
			{
				// The scale is reduced to 83 percent with integer division, e.g. 100 gives 83 and
				// 120 gives 99; it is boxed because ExecWB takes the value by ref as an object.
				object percent = (scale * 83) / 100;

				IServiceProvider serviceProvider = null;

				// Before a document has loaded there is nothing to query, so the call does
				// nothing.
				if (reportPreview.Document != null && reportPreview.IsLoaded)
				{
					serviceProvider = (IServiceProvider)reportPreview.Document;
					Guid serviceGuid = SID_SWebBrowserApp;
					Guid iid = typeof(SHDocVw.IWebBrowser2).GUID;
					//get the service from provider
					IWebBrowser2 myWebBrowser = (IWebBrowser2)serviceProvider.QueryService(ref serviceGuid, ref iid);
					//call execwb of webbrowser interface to controll zoom
					myWebBrowser.ExecWB(SHDocVw.OLECMDID.OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref percent, IntPtr.Zero);
				}
			}
			catch (Exception ee)
			{
				// Any failure in the cast or COM calls is reported by error email and not
				// rethrown, leaving the zoom as it was.
				ErrorEmail.SendError(ee);
			}
		}

		#endregion
	}
}
