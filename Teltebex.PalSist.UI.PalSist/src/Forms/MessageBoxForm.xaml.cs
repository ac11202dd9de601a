/*
 * Shows a message window whose icon, buttons and system sound depend on the message type, and
 * which can close itself after a timeout given in milliseconds. A Yes or No click stores the
 * answer in a static field shared by every instance, so callers read HelperDialogueResult once the
 * box has closed. Every close path goes through close_Helper or Window_Closing: when the owner
 * window is hidden, the owner is closed instead of the box, and WPF then closes the box along with
 * it as an owned window.
 */
using Teltebex.PalSist.Business.Model;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
	/// <summary>
	/// Interaction logic for MessageBoxForm.xaml
	/// </summary>
	public partial class MessageBoxForm : Window
	{
		/// <summary>
		/// Milliseconds before the box closes itself; zero or less turns the auto close off.
		/// </summary>
		private int timeout;
		private DispatcherTimer dispatcherTimer;

		public MessageBoxForm(Window window, string _message, MessageBoxType messageType, int _timeout)
		{
			this.InitializeComponent();
			// Insert code required on object creation below this point.
			message.Text = _message;
			timeout = _timeout;
			// With no owner there is no window to centre on, so the box is centred on the screen.
			if (window != null)
			{
				Owner = window;
			}
			else
			{
				WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			}

			switch (messageType)
			{
				// Yes/No shows both answer buttons and hides OK, so the box only closes with an
				// answer, a timeout or the window's own close.
				case MessageBoxType.YesNo:
					info.Visibility = System.Windows.Visibility.Visible;
					btnOk.Visibility = System.Windows.Visibility.Hidden;
					btnNo.Visibility = System.Windows.Visibility.Visible;
					btnYes.Visibility = System.Windows.Visibility.Visible;
					this.Dispatcher.Invoke((Action)(() => System.Media.SystemSounds.Asterisk.Play()));
					break;
				// Wait hides OK and shows no other button, so only a timeout or a direct close
				// removes it.
				case MessageBoxType.Wait:
					info.Visibility = System.Windows.Visibility.Visible;
					btnOk.Visibility = System.Windows.Visibility.Hidden;
					this.Dispatcher.Invoke((Action)(() => System.Media.SystemSounds.Asterisk.Play()));
					break;
				case MessageBoxType.Information:
					info.Visibility = System.Windows.Visibility.Visible;
					this.Dispatcher.Invoke((Action)(() => System.Media.SystemSounds.Asterisk.Play()));
					break;
				case MessageBoxType.Warning:
					warning.Visibility = System.Windows.Visibility.Visible;
					this.Dispatcher.Invoke((Action)(() => System.Media.SystemSounds.Exclamation.Play()));
					break;
				// Any other type shows no icon.
				default:
					info.Visibility = System.Windows.Visibility.Hidden;
					warning.Visibility = System.Windows.Visibility.Hidden;
					break;
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The timer starts on load, not in the constructor, so the countdown runs from when
			// the box is actually shown.
			if (timeout > 0)
			{
				dispatcherTimer = new DispatcherTimer();
				dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
				// For example, a timeout of 3000 closes the box about three seconds after loading.
				dispatcherTimer.Interval = TimeSpan.FromMilliseconds(timeout);
				dispatcherTimer.Start();
			}
		}

		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped before closing so it fires only once.
			dispatcherTimer.Stop();
			close_Helper();
		}

		/// <summary>
		/// Static, so it holds the last Yes or No from any box; OK, a timeout or a plain close
		/// leave the earlier value in place.
		/// </summary>
		public static bool? HelperDialogueResult;

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			close_Helper();
		}

		private void btnYes_Click(object sender, RoutedEventArgs e)
		{
			HelperDialogueResult = true;
			close_Helper();
		}

		private void btnNo_Click(object sender, RoutedEventArgs e)
		{
			HelperDialogueResult = false;
			close_Helper();
		}

		private void close_Helper()
		{
			// A hidden owner is closed in place of the box, which closes the box as an owned
			// window.
			if (Owner != null && Owner.Visibility == Visibility.Hidden)
			{
				Owner.Close();
			}
			else
			{
				this.Close();
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A box closed before its timeout stops the timer, so it can't tick on a closed box.
			if (dispatcherTimer != null)
				dispatcherTimer.Stop();
			// The box's own close is cancelled and passed on to the hidden owner, so both windows
			// go together.
			if (Owner != null && Owner.Visibility == Visibility.Hidden)
			{
				e.Cancel = true;
				Owner.Close();
			}
		}
	}
}
