/*
 * Lets the user edit FTP connection settings and check them by listing the remote directory. The
 * VerifyFTP command is enabled through saveHelper only when the host, user and password are filled
 * in and valid. Running the command checks for an Internet connection and starts the shared
 * BackgroundWorker. bw_DoWork reads the fields through the Dispatcher, tries the listing and sets
 * the fTPVerified box, and bw_RunWorkerCompleted then reports that box's state in a message. Any
 * user edit to the host, user, password, protocol or port clears fTPVerified again.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using System.Media;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.UI.PalSist.Commands;
using Teltebex.PalSist.UI.PalSist.Forms;
using Teltebex.PalSist.UI.PalSist.CustomClasses;


namespace Teltebex.PalSist.UI.PalSist.UserControls.PODSist
{
    /// <summary>
    /// Interaction logic for FTPEdit.xaml
    /// </summary>
    public partial class FTPEdit
    {
        /// <summary>
        /// Set just before the handler shortens the password itself, so the PasswordChanged event
        /// raised by that assignment skips the length check and only resets the flag.
        /// </summary>
        private bool charRemoved = false;
        /// <summary>
        /// Win32 call that reports whether the machine has an Internet connection; the out value
        /// receives connection flags that verifyFTP does not read.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// Static, so a single worker is shared by every FTPEdit and is reassigned, with fresh
        /// handlers, by each constructor.
        /// </summary>
        static BackgroundWorker bw = null;

        public FTPEdit()
        {
            InitializeComponent();

            // Binding the command here makes its CanExecute run saveHelper, which decides whether
            // btnVerifyFTP is enabled.
            var verifyFTPBinding = new CommandBinding(PalSistCommands.VerifyFTP);
            verifyFTPBinding.Executed += cmdVerifyFTP_Executed;
            verifyFTPBinding.CanExecute += cmdVerifyFTP_CanExecute;
            CommandBindings.Add(verifyFTPBinding);
            btnVerifyFTP.Command = PalSistCommands.VerifyFTP;

            // create a new instance of a background worker
            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
        }

        private void cmdVerifyFTP_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // saveHelper also sets fTPVerified.IsEnabled, so each time WPF re-evaluates the
            // command this query updates that box as a side effect.
            e.CanExecute = saveHelper();
        }

        private void cmdVerifyFTP_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            verifyFTP();
        }


        // handle password changed
        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox pBox = sender as PasswordBox;
            // Only an edit made while the box is loaded and focused counts as a user change;
            // values written by the binding do not clear the verified state.
            if(pBox.IsLoaded && pBox.IsFocused)
                fTPVerified.IsChecked = false;

            System.Windows.Data.BindingExpression binding = pBox.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
            if (!charRemoved)
            {
                // Caps the password at 20 characters: typing a 21st beeps, cuts the text back to
                // 20, uses reflection to call the box's non-public Select(start, length) so the
                // caret sits at index 20, and pushes the shortened value to the bound source.
                if (pBox.Password.Length > 20)
                {
                    SystemSounds.Beep.Play();
                    charRemoved = true;
                    pBox.Password = pBox.Password.Substring(0, 20);
                    pBox.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pBox, new object[] { 20, 0 });
                    binding.UpdateSource();
                }
            }
            else
            {
                charRemoved = false;
            }

            
            
        }

        // handle losing focus on password field.  Since the passsword field
        // is bound to passwordText field..update that field
        private void password_LostFocus(object sender, RoutedEventArgs e)
        {
            PasswordBox pBox = sender as PasswordBox;
            System.Windows.Data.BindingExpression binding = pBox.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
            // The binding can be absent, in which case no update is made.
            if (binding != null)
                binding.UpdateSource();
        }

        private void cboFTPFileProtocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboFTPFileProtocol.IsLoaded)
            {
                fTPVerified.IsChecked = false;

                // SFTP gets port 22, and any other protocol or no selection gets 21; setting the
                // port also fires portNumber_ValueChanged.
                if (cboFTPFileProtocol.SelectedIndex > -1 && cboFTPFileProtocol.SelectedItem != null && (FTPFileProtocol)cboFTPFileProtocol.SelectedItem == FTPFileProtocol.SFTP)
                {
                    portNumber.Value = 22;
                }
                else
                {
                    portNumber.Value = 21;
                }
            }
        }

        private void verifyFTP()
        {
            MainLauncherForm mainLauncherForm = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
            int desc;

            // Checks connectivity first so the worker is not started without a connection; a click
            // while a check is running is ignored.
            if (InternetGetConnectedState(out desc, 0))
            {
                // start the background worker, unless an earlier verification is still running
                if (!bw.IsBusy)
                    bw.RunWorkerAsync();
            }
            else
            {
                MessageBoxHelper.ShowOk(mainLauncherForm, "No Internet connection - " + System.Environment.NewLine + "FTP connection not verified.", MessageBoxType.Information);
                fTPVerified.IsChecked = false;
            }
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            FtpWebResponse response = null;
            FtpWebRequest request = null;

            string urlToUse = string.Empty;
            string user = string.Empty;
            string password = string.Empty;
            int port = -1;
                        
            try
            {
                // The worker thread may not touch WPF controls, so each read of their values is
                // marshalled to the UI thread with Dispatcher.Invoke.
                Action action = () =>
                {
                    urlToUse = ((cboFTPFileProtocol.SelectedItem == null || (FTPFileProtocol)cboFTPFileProtocol.SelectedItem != FTPFileProtocol.SFTP) ? @"ftp://" : @"ftps://") + fTPHostName.Text;
                    port = portNumber.Value ?? -1;
                };
                Dispatcher.Invoke(action);

                // The port box's number is tested; an empty box leaves the protocol's default.
                request = (FtpWebRequest)WebRequest.Create(new UriBuilder(urlToUse) { Port = port }.Uri);
                //set the userid and password

                Action userAction = () =>
                {
                    user = fTPUserName.Text;
                    password = fTPPassword.Password;
                };
                Dispatcher.Invoke(userAction);

                // Credentials come from the PasswordBox, which the handlers above keep at no more
                // than 20 characters.
                request.Credentials = new NetworkCredential(user, password);

                //set the connect to get list of files.
                request.Method = WebRequestMethods.Ftp.ListDirectory;
                // With KeepAlive false the control connection closes when the response is closed,
                // so a check leaves no open session.
                request.KeepAlive = false;

                //set timeout to 5 seconds
                request.Timeout = 5 * 1000;
                // The listing succeeds only if the host, port and credentials are all accepted;
                // any failure, including the 5 second timeout, throws into the catch below.
                response = (FtpWebResponse)request.GetResponse();

                Dispatcher.Invoke(new Action(() => fTPVerified.IsChecked = true));
            }
            catch
            {
                Dispatcher.Invoke(new Action(() => fTPVerified.IsChecked = false));
            }
            finally
            {
                // A failure while closing the response also marks the connection unverified, even
                // after a successful listing.
                if (response != null)
                {
                    try
                    {
                        response.Close();
                    }
                    catch (Exception)
                    {
                        Dispatcher.Invoke(new Action(() => fTPVerified.IsChecked = false));
                    }
                }
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, so the controls can be read
        /// here directly.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MainLauncherForm mainLauncherForm = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);

            // Built the same way as in bw_DoWork but without the port, and used only for display
            // in the message.
            string hostname = ((cboFTPFileProtocol.SelectedItem == null || (FTPFileProtocol)cboFTPFileProtocol.SelectedItem != FTPFileProtocol.SFTP) ? @"ftp://" : @"ftps://") + fTPHostName.Text;

            // The outcome is carried by the checkbox set in bw_DoWork, not by the event arguments.
            if (fTPVerified.IsChecked == true)
            {
                MessageBoxHelper.ShowOk(mainLauncherForm, string.Format("{0}\n\nFTP credentials verified.", hostname), MessageBoxType.Information, 3000);
            }
            else
            {
                MessageBoxHelper.ShowOk(mainLauncherForm, string.Format("{0}\n\nUnable to verify FTP connection.", hostname), MessageBoxType.Warning);
            }
        }

        // helper to determine verify button enabled state
        private bool saveHelper()
        {
            bool retVal = false;
            // The host and user must be non-empty and free of binding validation errors, while the
            // password only has to be non-empty.
            if (!string.IsNullOrEmpty(fTPHostName.Text) &&
                !fTPHostName.GetBindingExpression(TextBox.TextProperty).HasError &&
                !string.IsNullOrEmpty(fTPUserName.Text) &&
                !fTPUserName.GetBindingExpression(TextBox.TextProperty).HasError &&
                !string.IsNullOrEmpty(fTPPassword.Password))
            {
                retVal = true;
            }

            // The verified box is enabled only while the inputs are complete.
            fTPVerified.IsEnabled = retVal;

            return retVal;
        }

        private void fTPHostName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (fTPHostName.IsLoaded && fTPHostName.IsFocused)
                fTPVerified.IsChecked = false;
        }

        private void fTPUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (fTPUserName.IsLoaded && fTPUserName.IsFocused)
                fTPVerified.IsChecked = false;
        }

        #region bounded password
        // handle password text changed
        private void passwordTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            cTextBox tBox = sender as cTextBox;

            // Same rule as the PasswordBox handler: only focused user edits clear verification.
            if (tBox.IsLoaded && tBox.IsFocused)
                fTPVerified.IsChecked = false;

            System.Windows.Data.BindingExpression passwordTextBinding = tBox.GetBindingExpression(TextBox.TextProperty);
            // Mirrors password_PasswordChanged for the plain text box shown when the password is
            // revealed, but keeps the re-entry flag on the cTextBox itself and does not move the
            // caret.
            if (!tBox.CharRemoved)
            {
                if (tBox.Text.Length > 20)
                {
                    SystemSounds.Beep.Play();
                    tBox.CharRemoved = true;
                    tBox.Text = tBox.Text.Substring(0, 20);
                    passwordTextBinding.UpdateSource();
                }
            }
            else
            {
                tBox.CharRemoved = false;
            }
        }

        // handle losing focus on text field.  Since the text field is bound to textPassword
        // field..update that field
        private void passwordTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            cTextBox tBox = sender as cTextBox;
            System.Windows.Data.BindingExpression passwordTextBinding = tBox.GetBindingExpression(TextBox.TextProperty);
            if (passwordTextBinding != null)
                passwordTextBinding.UpdateSource();
        }

        // handle showing password box and hiding textbox and vice versa
        private void passwordChk_Checked(object sender, RoutedEventArgs e)
        {
            // Reveals the password by swapping which of the two bound boxes is visible.
            fTPPassword.Visibility = Visibility.Collapsed;
            passwordTxt.Visibility = Visibility.Visible;
        }

        private void passwordChk_Unchecked(object sender, RoutedEventArgs e)
        {
            fTPPassword.Visibility = Visibility.Visible;
            passwordTxt.Visibility = Visibility.Collapsed;
        }
#endregion

        private void portNumber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Unlike the text handlers, this one does not require focus, so a port set by the
            // protocol selection also clears verification.
            if (portNumber.IsLoaded)
            {
                fTPVerified.IsChecked = false;
            }
        }

    }
}
