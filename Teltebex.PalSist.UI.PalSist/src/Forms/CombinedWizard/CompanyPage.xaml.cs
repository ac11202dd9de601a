/*
 * Shows and edits the single company record on this wizard page. On load it fetches the company
 * and the country list from services, binds the company as the page's DataContext, and sets up the
 * embedded address control for a web postcode search. The add, edit, revert and save commands are
 * bound in the constructor. Their CanExecute handlers read the DataContext, its HasChanges flag
 * and the static editMode flag, and their Executed handlers reload or save through CompanyService
 * and reset the address control. The SMTP test button resets valid and starts a background worker,
 * which copies the form values on the UI thread, checks the server greeting and sends a test
 * message; the completion handler reports success only when valid was set.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Teltebex.PalSist.UI.PalSist.CustomClasses;
using Teltebex.PalSist.UI.PalSist.Commands;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.Business.Model;
using System.Windows.Threading;
using System.ComponentModel;
using Teltebex.PalSist.UI.PalSist.UserControls;
using Teltebex.PalSist.UI.PalSist.Validation;
using System.Data;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Net.Mail;

#endregion

namespace Teltebex.PalSist.UI.PalSist.Forms.CombinedWizard
{
    /// <summary>
    /// Interaction logic for CompanyPage.xaml
    /// </summary>
    public partial class CompanyPage : Page
    {
        #region Variables

        /// <summary>
        /// Static, so it is shared by every page instance; each constructor call replaces it with a
        /// worker wired to the newest page, and btnSMTPTest_Click's IsBusy check and RunWorkerAsync
        /// act on that latest worker.
        /// </summary>
        public static BackgroundWorker bw = null;   // Background worker object
        /// <summary>
        /// Set in Page_Loaded and again before each SMTP test; it owns every message box shown here
        /// and supplies the main window's button panels and title.
        /// </summary>
        private static MainLauncherForm mainWindow = null;
        /// <summary>
        /// Reset to false on each test click and set true in DoWork only after SmtpClient.Send
        /// returns, so RunWorkerCompleted shows the success message only for a fully sent test
        /// email.
        /// </summary>
        private bool valid = false;

        /// <summary>
        /// True after Edit runs and false after Save, Revert or Add. It disables Edit, and while it
        /// is true Revert stays enabled even with no pending changes.
        /// </summary>
        private static bool editMode;

        #endregion

        #region Constructors

        public CompanyPage()
        {
            InitializeComponent();

            // Background worker creation and assignment.
            bw = new BackgroundWorker();
            // RunWorkerCompleted is raised through the synchronization context captured by
            // RunWorkerAsync, so when started from the button click it can touch controls
            // directly. DoWork runs on a pool thread and must reach controls through the
            // Dispatcher.
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

            CommandBinding commandBind = null;

            // Each binding attaches an Executed and a CanExecute handler, and WPF requeries
            // CanExecute, so the command buttons follow changes to DataContext, HasChanges and
            // editMode without explicit refresh calls.
            commandBind = new CommandBinding(PalSistCommands.Add);
            commandBind.Executed += new ExecutedRoutedEventHandler(cmdAdd_Executed);
            commandBind.CanExecute += new CanExecuteRoutedEventHandler(cmdAdd_CanExecute);
            this.CommandBindings.Add(commandBind);

            commandBind = new CommandBinding(PalSistCommands.Edit);
            commandBind.Executed += new ExecutedRoutedEventHandler(cmdEdit_Executed);
            commandBind.CanExecute += new CanExecuteRoutedEventHandler(cmdEdit_CanExecute);
            this.CommandBindings.Add(commandBind);

            commandBind = new CommandBinding(PalSistCommands.Revert);
            commandBind.Executed += new ExecutedRoutedEventHandler(cmdRevert_Executed);
            commandBind.CanExecute += new CanExecuteRoutedEventHandler(cmdRevert_CanExecute);
            this.CommandBindings.Add(commandBind);

            commandBind = new CommandBinding(PalSistCommands.Save);
            commandBind.Executed += new ExecutedRoutedEventHandler(cmdSave_Executed);
            commandBind.CanExecute += new CanExecuteRoutedEventHandler(cmdSave_CanExecute);
            this.CommandBindings.Add(commandBind);

            // disable search controls
            addresses.DisableSearch();
        }

        #endregion

        #region Events

        /// <summary>
        /// Function to run when the page has been loaded
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The lines below dereference the result with no null check, so the page must already
            // sit inside a MainLauncherForm when it loads.
            mainWindow = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
            FocusManager.SetIsFocusScope(mainWindow.wizardButtons.LayoutRoot, true);

            mainWindow.Title = this.Title;

            mainWindow.saveButtons.Visibility = Visibility.Visible;
            mainWindow.helpButtons.Visibility = Visibility.Visible;
            mainWindow.navigationButtons.Visibility = Visibility.Visible;
            mainWindow.resizeControl.Visibility = Visibility.Visible;

            // The combo's Tag is set to marker strings before and after its ItemsSource assignment
            // and the layout pass below; keep these assignments in the same order relative to
            // those steps.
            addresses.cboCountryList.Tag = "NoChange";

            CompanyService companyService = new CompanyService(true);
            // May be null when no company exists; in that case only Add is enabled, and
            // cmdSave_CanExecute disables the address search controls.
            this.DataContext = companyService.GetCompany();

            CountryService countryService = new CountryService(true);
            addresses.cboCountryList.ItemsSource = countryService.GetCountry();

            addresses.cboCountryList.Tag = null;

            btnDOCFileLocate.IsEnabled = true;
            btnExportFileLocate.IsEnabled = true;
            btnImportFileLocate.IsEnabled = true;

            addresses.postcodeKey.IsEnabled = true;
            addresses.dgPostcodeList.ItemsSource = null;
            addresses.cboCountryList.IsEnabled = true;
            addresses.postcodeSearch.IsEnabled = true;
            addresses.streetSearch.IsEnabled = true;
            addresses.localdata.IsEnabled = false;

            addresses.searchWeb.IsChecked = true;
            addresses.btnPostcodeKey.IsEnabled = false;
            addresses.cboCountryList.Tag = "NoChange";

            // Forces a synchronous measure and arrange of the address tab, so its controls are
            // laid out before the Tag change, EditContact and the focus calls that follow.
            addressTab.UpdateLayout();

            addresses.cboCountryList.Tag = "Null";
            addresses.EditContact(true);
            addresses.postcodeKey.Focus();
            addresses.addressType.Visibility = Visibility.Collapsed;

            Keyboard.Focus(addresses.postcodeKey);

            // to ensure the wait cursor is led to normal on entering the edit screen
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Run once the background worker has completed
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When the test fails, DoWork's catch has already shown a warning, so this handler
            // shows nothing extra and only restores focus and the cursor.
            if (valid == true)
            {
                MessageBoxHelper.ShowOk(mainWindow, this.sMTPAddress.Text + System.Environment.NewLine + System.Environment.NewLine + "SMTP address verified." + System.Environment.NewLine + System.Environment.NewLine + "Test email sent." + System.Environment.NewLine + System.Environment.NewLine + "To: " + addresses.email.Text + System.Environment.NewLine + System.Environment.NewLine + "Subject: Test Email: " + addresses.companyName.Text, MessageBoxType.Information, 4000);
            }

            // Focus returns to the SMTP address box whether the test passed or failed, ready for a
            // correction and another try.
            this.sMTPAddress.Focus();
            Keyboard.Focus(sMTPAddress);

            // return the cursor to normal
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Verifies the SMTP server and sends a test email
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // display the wait cursor
            this.Dispatcher.BeginInvoke(new Action(() => { Mouse.OverrideCursor = Cursors.Wait; }), null);
                        
            // These locals hold copies of control values because controls can only be read on the
            // UI thread, and the rest of DoWork runs on a worker thread.
            string sMTPAddressMemory = string.Empty;
            int port = 0;
            string addressesEmailMemory = string.Empty;
            string addressesCompanyNameMemory = string.Empty;
            string emailDisclaimerMemory = string.Empty;
            string username = string.Empty;
            string password = string.Empty;
            bool ssl = false;

            try
            {

                // Invoke is synchronous, so every copy is filled before the connection starts. An
                // empty or non-numeric port (for example "smtp" instead of "25") makes
                // Convert.ToInt32 throw; the exception comes out of Invoke into the catch below
                // and is reported as an SMTP failure.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    sMTPAddressMemory = sMTPAddress.Text;
                    port = Convert.ToInt32(this.sMTPPort.Text);
                    addressesEmailMemory = addresses.email.Text;
                    addressesCompanyNameMemory = addresses.companyName.Text;
                    emailDisclaimerMemory = this.emailDisclaimer.Text;
                    username = sMTPUsername.Text;
                    password = sMTPPassword.Password;
                    ssl = sMTPSsl.IsChecked.Value;
                }));

                // A raw TCP probe reads the server greeting before any mail is attempted. The
                // probe stays open while SmtpClient makes its own connection to the same host and
                // port.
                using (var tcpclient = new TcpClient())
                {

                    // Throws on an unknown host or a refused port, which sends control to the
                    // catch with the socket error text.
                    tcpclient.Connect(sMTPAddressMemory, port);

                    if (tcpclient.Connected)
                    {
                        // A server that accepts the connection but sends no greeting fails the
                        // read after 10 seconds instead of holding the worker.
                        tcpclient.ReceiveTimeout = 10000;

                        using (NetworkStream networkStream = tcpclient.GetStream())
                        using (var reader = new StreamReader(networkStream))
                        {

                            // ReadLine returns null if the server closes without a greeting, so
                            // Contains then throws into the catch. A reply lacking "220" is
                            // reported through the catch with the server's reply.
                            string line = reader.ReadLine();

                            // The match is on a substring, so a greeting such as "220 mail ready"
                            // passes, and so does any line that contains "220" anywhere.
                            if (line.Contains("220"))
                            {
                                using (MailMessage mail = new MailMessage())
                                {
                                    // The sender and recipient are both the company's own address,
                                    // so the test arrives in the company's mailbox. An empty or
                                    // malformed address makes MailAddress throw into the catch.
                                    mail.From = new MailAddress(addressesEmailMemory, addressesCompanyNameMemory);
                                    mail.To.Add(new MailAddress(addressesEmailMemory, addressesCompanyNameMemory));
                                    mail.Subject = "Test Email: " + addressesCompanyNameMemory;
                                    mail.IsBodyHtml = false;
                                    mail.Body = emailDisclaimerMemory;

                                    using (SmtpClient smtp = new SmtpClient())
                                    {
                                        smtp.Host = sMTPAddressMemory;
                                        smtp.Port = port;
                                        // Credentials are always attached, even when the username
                                        // and password boxes are empty.
                                        smtp.Credentials = new NetworkCredential(username, password);
                                        smtp.EnableSsl = ssl;
                                        smtp.Send(mail);
                                    }
                                }

                                // Written on the worker thread; RunWorkerCompleted reads it only
                                // after DoWork has returned.
                                valid = true;
                            }
                            else
                                throw new InvalidOperationException(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The warning quotes the address box, read again here on the UI thread, and the
                // exception message, which for a non-220 greeting is the server's own reply line.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxHelper.ShowOk(mainWindow, this.sMTPAddress.Text + System.Environment.NewLine + System.Environment.NewLine + ex.Message + System.Environment.NewLine + System.Environment.NewLine + "SMTP address failure." , MessageBoxType.Warning, 0);
                }));
            }
            finally
            {
                // The cursor is cleared here on both paths; RunWorkerCompleted clears it again.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Mouse.OverrideCursor = null;
                }));
            }
        }

        #endregion

        #region Command Functions
        
        /// <summary>
        /// Determines whether the edit command can be executed or not
        /// </summary>
        private void cmdEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit is allowed only outside edit mode and while the second tab (index 1) is
            // selected.
            e.CanExecute = !(editMode) && companyTabs.SelectedIndex == 1;
        }

        /// <summary>
        /// Handles the logic of the edit command when it is executed
        /// </summary>
        private void cmdEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            companyTabs.SelectedIndex = 1;
            // Puts the address control into its full edit state, and editMode then keeps Revert
            // available until Save or Revert clears it.
            addresses.addressFullEdit();
            editMode = true;
        }

        /// <summary>
        /// Handles the logic of the locate import button when it is executed
        /// </summary>
        private void btnImportFileLocate_Click(object sender, RoutedEventArgs e)
        {
            // The three locate handlers differ only in the dialog description and the target text
            // box. Cancelling leaves the box unchanged, and using disposes the dialog.
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = true;
                dialog.Description = "Import CSV File Location From Sirius";
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                System.Windows.Forms.DialogResult _dialogResult = dialog.ShowDialog();
                if (_dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.importFileLocate.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Handles the logic of the locate export button when it is executed
        /// </summary>
        private void btnExportFileLocate_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = true;
                dialog.Description = "Export CSV File Location";
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                System.Windows.Forms.DialogResult _dialogResult = dialog.ShowDialog();
                if (_dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.exportFileLocate.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Handles the logic of the locate manifest button when it is executed
        /// </summary>
        private void btnDOCFileLocate_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = true;
                dialog.Description = "Completed Manifests File Location";
                dialog.RootFolder = Environment.SpecialFolder.MyComputer;
                System.Windows.Forms.DialogResult _dialogResult = dialog.ShowDialog();
                if (_dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    this.dOCFileLocate.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Handles sending a test email once the test email button has been clicked
        /// </summary>
        private void btnSMTPTest_Click(object sender, RoutedEventArgs e)
        {
            // A click while an earlier test is still running is ignored.
            if (bw.IsBusy)
                return;
            // Cleared so a success from an earlier run cannot be reported for this one.
            valid = false;
            mainWindow = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
            // Shows the wait notice before the worker starts; the result arrives later through the
            // worker handlers.
            MessageBoxHelper.ShowOk(mainWindow, "Please wait while the SMTP information is verified.", MessageBoxType.Wait, 2000);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Determines whether the save command can be executed or not
        /// </summary>
        private void cmdSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // Save needs both unsaved changes and a passing errorProvider.Validate(), and
                // validation runs on every CanExecute requery.
                e.CanExecute = ((Company)this.DataContext).HasChanges && errorProvider.Validate();
            }
            else
            {
                // With no company loaded, the address search controls are also switched off;
                // cmdAdd_Executed turns the country list and postcode key back on.
                e.CanExecute = false;
                addresses.cboCountryList.IsEnabled = false;
                addresses.postcodeKey.IsEnabled = false;
                addresses.dgPostcodeList.ItemsSource = null;
                addresses.btnPostcodeList.IsEnabled = false;
            }
        }

        /// <summary>
        /// Handles the logic of the save command when it is executed
        /// </summary>
        private void cmdSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            save_Helper();
        }

        public void save_Helper()
        {
            CompanyService companyService = new CompanyService(true);
            Company company = (Company)this.DataContext;
            
            // display the wait cursor
            Mouse.OverrideCursor = Cursors.Wait;

            // Save returns an integer id, which is shown in the saved text box.
            int id = companyService.Save((Company)company);

            saved.Text = id.ToString();

            // Clearing HasChanges, together with editMode becoming false below, disables both Save
            // and Revert until the next edit.
            company.HasChanges = false;
            addresses.EditContact(true);

            addresses.addressCancelEdit();
            editMode = false;

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Determines whether the revert command can be executed or not
        /// </summary>
        private void cmdRevert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                e.CanExecute = ((Company)this.DataContext).HasChanges || editMode == true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Handles the logic of the revert command when it is executed
        /// </summary>
        private void cmdRevert_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CompanyService companyService = new CompanyService(true);
            // Revert discards edits by loading the company again and replacing the DataContext,
            // which rebinds every field to the stored values.
            this.DataContext = companyService.GetCompany();
           
           
            addresses.EditContact(true);
            addresses.addressCancelEdit();
            editMode = false;
            
            
        }
        #endregion

        private void cmdAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Add is offered only when no company is loaded, so it can never replace an existing
            // record.
            if (this.DataContext == null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Handles the logic of the add command when it is executed
        /// </summary>
        private void cmdAdd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A blank Company becomes the DataContext; Save stays disabled until its HasChanges
            // flag is set and validation passes.
            this.DataContext = new Company();
            addresses.cboCountryList.IsEnabled = true;
            addresses.postcodeKey.IsEnabled = true;
            addresses.addressCancelEdit();
            editMode = false;
        }
    }
}
