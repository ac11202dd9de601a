/*
 * Edits the TMS API key and the server root directory for POD files. The key box keeps only
 * letters, digits and percent, is trimmed on LostFocus, and clears the Verified box whenever the
 * user edits it while focused. The verify button first asks wininet whether a connection exists,
 * then requests the version endpoint with the key and treats a reply longer than 20 characters as
 * a rejection. The directory button opens a folder dialog that starts at the current path or at
 * the company default.
 */
using System;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.UI.PalSist.CustomClasses;
using Teltebex.PalSist.UI.PalSist.Forms;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Media;

namespace Teltebex.PalSist.UI.PalSist.UserControls.PODSist
{
    /// <summary>
    /// Interaction logic for TMSAPIKeyEdit.xaml
    /// </summary>
    public partial class TMSAPIKeyEdit : System.Windows.Controls.UserControl
    {

        public TMSAPIKeyEdit()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void tMSAPIKey_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            cTextBox _textBox = sender as cTextBox;
            // IsTextAllowed is true when the key holds a character outside letters, digits and
            // percent, which selects the stripping branch; for example, "ab-12%" becomes "ab12%".
            bool IsTextAllowed = !Regex.IsMatch(_textBox.Text, "^[A-Za-z\\d\\%]*$");
            BindingExpression _bindingExpression = _textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);

            // CharRemoved skips the TextChanged echo caused by assigning Text below and then
            // resets itself.
            if (_textBox.CharRemoved == false)
            {
                if (IsTextAllowed)
                {
                    _textBox.CharRemoved = true;
                    _textBox.Text = Regex.Replace(_textBox.Text, @"[^A-Za-z\d\%]", "");
                    _textBox.Select(_textBox.Text.Length, 0);
                    SystemSounds.Beep.Play();
                }
                else
                {
                    _bindingExpression.UpdateSource();
                }
            }
            else
            {
                _textBox.CharRemoved = false;
            }


            // Only edits made while the key box has focus clear Verified, so text set by the
            // binding while another control has focus keeps the stored verification.
            if (tMSAPIKeyVerified.IsLoaded && tMSAPIKey.IsFocused) tMSAPIKeyVerified.IsChecked = false;
        }

        private void tMSAPIKey_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            cTextBox _textBox = sender as cTextBox;
            _textBox.Text = _textBox.Text.Trim();
            BindingExpression _bindingExpression = _textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            _bindingExpression.UpdateSource();
        }

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        private async void verifyTMSAPIKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // mainWindow is looked up from the visual tree and passed to every message box shown
            // below.
            MainLauncherForm mainWindow = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);

            int Desc;
            if (InternetGetConnectedState(out Desc, 0))
            {

                try
                {
                    WebRequest _request = WebRequest.Create("https://portal.palletways.com/api/version?apikey=" + this.tMSAPIKey.Text);
                    _request.Timeout = 5000;
                    string _responseText = string.Empty;

                    using (WebResponse _response = await _request.GetResponseAsync())
                    {
                        using (System.IO.StreamReader _streamReader = new System.IO.StreamReader(_response.GetResponseStream()))
                        {
                            _responseText = _streamReader.ReadToEnd();
                        }
                    }

                    // Invalid API Key - indicated by length
                    if (_responseText.Length > 20)
                    {
                        // A reply of 21 or more characters lands here; a reply of 20 or fewer,
                        // including an empty body, counts as a valid key.
                        MessageBoxHelper.ShowOk(mainWindow, "API Key not valid" + Environment.NewLine + Environment.NewLine + "Server Message: '" + _responseText + "'", MessageBoxType.Warning);
                        this.tMSAPIKeyVerified.IsChecked = false;
                    }
                    else // Valid API Key
                    {
                        // Verified is set before the message box opens, so it is already checked
                        // while the user reads the reply.
                        this.tMSAPIKeyVerified.IsChecked = true;
                        MessageBoxHelper.ShowOk(mainWindow, "API Key is valid" + Environment.NewLine + Environment.NewLine + "Server Message: '" + _responseText + "'", MessageBoxType.Information);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure lands here, including a timeout or a non-success HTTP status,
                    // which GetResponseAsync raises as an exception. Its message is shown,
                    // Verified is cleared and the key stays open for another try.
                    MessageBoxHelper.ShowOk(mainWindow, "API Key not valid" + Environment.NewLine + Environment.NewLine + ex.Message, MessageBoxType.Information);
                    this.tMSAPIKeyVerified.IsChecked = false;
                }

            }
            else
            {
                // Without a connection no request is made and Verified keeps its current state.
                MessageBoxHelper.ShowOk(mainWindow, "No Internet connection - " + Environment.NewLine + "API Key not verified.", MessageBoxType.Information);
            }
        }

        private void btnServerDirectory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            fbd.Description = "Select server root directory for POD files";
            fbd.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // When the box is empty, the dialog starts at Company.DefaultServerDirectory, and
            // otherwise at the path already entered.
            fbd.SelectedPath = string.IsNullOrEmpty(serverDirectory.Text) ? Company.DefaultServerDirectory : serverDirectory.Text;

            System.Windows.Forms.DialogResult result = fbd.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Only OK writes the path, so cancelling leaves the box unchanged.
                serverDirectory.Text = fbd.SelectedPath;
            }
        }
   }
}
