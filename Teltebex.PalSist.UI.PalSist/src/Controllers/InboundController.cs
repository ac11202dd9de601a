/*
 * Drives a five-page inbound trailer receipt wizard hosted in the launcher's navigation frame:
 * pick an account, pick one of its completed manifests, import a CSV that fills in delivery data
 * for that manifest's consignments, enter report details, then preview and email a generated
 * receipt. pageLoad_Completed loads each page's data as it arrives, EnableNextPage and
 * EnableFinishPage gate the wizard buttons, and next_Helper moves forward. readFileImport is
 * reached from the auto-import scan, the file dialog or a file drop, and on success it moves to
 * the fourth page itself. Finishing disables the launcher and hands the manifest through static
 * fields to a BackgroundWorker that sends the email; the completion handler saves the manifest,
 * re-enables the window and either hides it or returns to the start page. ManifestFileSaved and
 * emailSent link the preview, the send and Window_Closing, so an unsent receipt file is deleted on
 * close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.UI.PalSist.Forms;
using Teltebex.PalSist.UI.PalSist.Forms.InboundReceiptWizard;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using SearchOption = Microsoft.VisualBasic.FileIO.SearchOption;


namespace Teltebex.PalSist.UI.PalSist.Controllers
{
    /// <summary>
    /// Holds one instance of each wizard page for its whole lifetime, so values entered on a page
    /// survive going back and forth. Each page's load reads the previous page's selection straight
    /// from that page's controls.
    /// </summary>
    public class InboundController
    {
        /// <summary>
        /// The Win32 close message. Window_Drop sends it to dismiss the open-file dialog after a
        /// dropped file has been imported.
        /// </summary>
        const uint WM_CLOSE = 0x0010;

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Binds the same user32 FindWindow entry point with a pointer as the first argument, so
        /// passing IntPtr.Zero matches a top-level window by its caption alone, whatever its class.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public InboundReceiptWizardPage1 inboundReceiptWizardPage1;
        private InboundReceiptWizardPage2 inboundReceiptWizardPage2;
        private InboundReceiptWizardPage3 inboundReceiptWizardPage3;
        private InboundReceiptWizardPage4 inboundReceiptWizardPage4;
        public ReportPreviewPage reportPreviewPage;
        /// <summary>
        /// Set only after a successful send. While it is false, Window_Closing deletes the
        /// generated receipt file.
        /// </summary>
        public bool emailSent = false;

        private MainLauncherForm _mainLauncherForm;
        private static OpenFileDialog dlg;
        /// <summary>
        /// Runs the email send off the UI thread. The constructor creates it and FinishPage starts
        /// it.
        /// </summary>
        private static BackgroundWorker _bw;
        /// <summary>
        /// Path of the CSV that imported successfully. After the email has been sent, this file is
        /// moved to the recycle bin.
        /// </summary>
        string importFile;


        /// <summary>
        /// Path of the receipt document built when the preview page loads. It is previewed, passed
        /// to the send, named in the success message, and deleted on close when no email went out.
        /// </summary>
        public string ManifestFileSaved;

        /// <summary>
        /// Help page for whichever wizard page is showing. pageLoad_Completed replaces it on every
        /// page load.
        /// </summary>
        public string HelpFileToDisplay;

        /// <summary>
        /// Static hand-off between FinishPage, bw_DoWork and bw_RunWorkerCompleted. It holds the
        /// manifest to send, the billing address looked up in the worker, and the path returned by
        /// SendInboundReceipt, which the completion handler requires to exist on disk.
        /// </summary>
        static string sentEmail;
        static Manifest sentManifest;
        static Address accountSentAddress;

        public InboundController(MainLauncherForm mainLauncherForm)
        {
            _mainLauncherForm = mainLauncherForm;

            inboundReceiptWizardPage1 = new InboundReceiptWizardPage1();
            inboundReceiptWizardPage2 = new InboundReceiptWizardPage2();
            inboundReceiptWizardPage3 = new InboundReceiptWizardPage3();
            inboundReceiptWizardPage4 = new InboundReceiptWizardPage4();
            reportPreviewPage = new ReportPreviewPage();
            // The preview page shows its email fields in this wizard. Its To and Subject boxes are
            // filled when that page loads.
            reportPreviewPage.grpEmail.Visibility = Visibility.Visible;

            AccountService accountService = new AccountService(true);
            // The first page offers only the accounts returned by
            // GetAccountsWithCompletedManifests.
            inboundReceiptWizardPage1.DataContext = accountService.GetAccountsWithCompletedManifests();

            // A CSV file dropped on the import page is imported; closing the launcher while
            // the receipt is mailed waits, and an unsent receipt is removed.
            inboundReceiptWizardPage3.AllowDrop = true;
            inboundReceiptWizardPage3.Drop += Window_Drop;
            _mainLauncherForm.Closing += Window_Closing;

            _bw = new BackgroundWorker();
            _bw.DoWork += bw_DoWork;
            _bw.RunWorkerCompleted += bw_RunWorkerCompleted;

            HelpFileToDisplay = @"http://www.vendor.example/help/PalSistHelp.html?Introduction.html";
        }


        /// <summary>
        /// Called after each wizard page finishes loading. The window title takes the page's Title,
        /// and the page's type name picks the branch that binds that page's data and sets its help
        /// page.
        /// </summary>
        public void pageLoad_Completed(Page loadedPage)
        {
            _mainLauncherForm.Title = "Inbound Trailer Receipt Wizard - " + loadedPage.Title;
            switch (loadedPage.GetType().Name)
            {
                case "InboundReceiptWizardPage1":
                    HelpFileToDisplay = @"http://www.vendor.example/help/PalSistHelp.html?SelectAccount2.html";
                    break;

                case "InboundReceiptWizardPage2":
                    HelpFileToDisplay = @"http://www.vendor.example/help/PalSistHelp.html?ManifestInformation1.html";
                    // The selection is captured before the manifest source is replaced and is
                    // written back afterwards. Returning with index 2 selected restores index 2; a
                    // first visit with nothing selected (-1) selects the first row.
                    int selectedIndex = inboundReceiptWizardPage2.dataGridManifests.SelectedIndex;
                    CollectionViewSource cvsManifests = (CollectionViewSource)inboundReceiptWizardPage2.Resources["cvsManifests"];
                    ManifestService manifestService = new ManifestService(true);
                    // Manifests are reloaded from the service on every visit, for the account
                    // currently selected on the first page.
                    cvsManifests.Source = manifestService.GetCompletedManifests((Account)inboundReceiptWizardPage1.dataGridAccounts.SelectedItem);
                    inboundReceiptWizardPage2.DataContext = (Account)inboundReceiptWizardPage1.dataGridAccounts.SelectedItem;
                    if (selectedIndex == -1)
                        inboundReceiptWizardPage2.dataGridManifests.SelectedIndex = 0;
                    else
                        inboundReceiptWizardPage2.dataGridManifests.SelectedIndex = selectedIndex;

                    break;

                case "InboundReceiptWizardPage3":
                    HelpFileToDisplay = @"http://www.vendor.example/help/PalSistHelp.html?CSVFileimport.html";
                    CompanyService companyService = new CompanyService(true);
                    Company company = companyService.GetCompany();

                    // This page works on the manifest chosen on the second page. Its consignments
                    // fill the grid, and the manifest itself becomes the DataContext that
                    // readFileImport and EnableNextPage read.
                    Manifest manifest = (Manifest)inboundReceiptWizardPage2.dataGridManifests.SelectedItem;
                    CollectionViewSource cvsConsignments = (CollectionViewSource)inboundReceiptWizardPage3.Resources["cvsConsignments"];
                    cvsConsignments.Source = manifest.Consignments;
                    inboundReceiptWizardPage3.DataContext = manifest;

                    // A manifest already imported skips both import paths, so coming back to this
                    // page does not ask for the file again.
                    if (!manifest.ImportSuccessful)
                    {
                        // If the company's configured import folder does not exist, PalSist\Import
                        // under the common application data folder is used for both the scan and
                        // the dialog's start folder.
                        string importDirectory = company.ImportFileLocate;
                        if (!Directory.Exists(company.ImportFileLocate))
                            importDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PalSist\\Import");

                        //Try to autoimport CSV file
                        if (Properties.Settings.Default.AutoImportCSV)
                        {
                            try
                            {
                                // Each CSV in the folder is tried in turn, silently, until one
                                // matches the manifest. A matching file moves the wizard on to the
                                // fourth page from inside readFileImport.
                                List<string> filesList = Directory.GetFiles(Path.GetFullPath(importDirectory), "*.csv").ToList();
                                foreach (string fileToImport in filesList)
                                {
                                    if (readFileImport(Path.GetFullPath(fileToImport), 1, true))
                                        break;
                                }
                            }
                            catch
                            {
                                // Only a failure to list the folder lands here. Errors in
                                // individual files are caught inside readFileImport and stay
                                // silent during the scan.
                                _mainLauncherForm.Dispatcher.BeginInvoke(new Action(delegate()
                                {
                                    MessageBoxHelper.ShowOk(_mainLauncherForm, "Auto Import CSV Error - " + importDirectory, MessageBoxType.Warning);
                                }));
                            }
                        }

                        //manual import
                        if (!manifest.ImportSuccessful)
                        {
                            // Reached when auto-import is off or no file in the folder matched.
                            // The dialog's title is the caption Window_Drop searches for, so
                            // dropping a file can close this dialog.
                            dlg = new Microsoft.Win32.OpenFileDialog();
                            dlg.CheckFileExists = true;
                            dlg.DefaultExt = ".csv";
                            dlg.Filter = "Sirius Files (*.csv)|*.csv|All Files (*.*)|*.*";
                            dlg.Title = "Sirius CSV File Select";
                            dlg.InitialDirectory = Path.GetFullPath(importDirectory);
                            dlg.Multiselect = false;

                            // If the chosen file fails to import, the third page is navigated to
                            // again. If the dialog is cancelled, the page stays as it is with Next
                            // disabled, because ImportSuccessful is still false.
                            if (dlg.ShowDialog() == true)
                                if (readFileImport(dlg.FileName, 1, false) == false)
                                    _mainLauncherForm.FrmManifest.Navigate(inboundReceiptWizardPage3);
                        }
                    }

                    break;

                case "InboundReceiptWizardPage4":
                    HelpFileToDisplay = @"http://www.vendor.example/help/PalSistHelp.html?ReportInformationEntry.html";

                    // Clearing the preview here keeps an earlier receipt from staying in the
                    // preview after the details are edited.
                    reportPreviewPage.reportPreview.Source = null;
                    inboundReceiptWizardPage4.DataContext = (Manifest)inboundReceiptWizardPage2.dataGridManifests.SelectedItem;
                    break;

                case "ReportPreviewPage":
                    HelpFileToDisplay = @"http://www.vendor.example/help/PalSistHelp.html?ReportPreviewPage.html";

                    EmailService emailService = new EmailService();
                    // The manifest comes from the fourth page's DataContext, which holds the
                    // report details just entered.
                    Manifest manifestToSend = (Manifest)inboundReceiptWizardPage4.DataContext;

                    AddressService accountAddressService = new AddressService(true);
                    Address accountAddress = accountAddressService.GetAddress(manifestToSend.AccountID, AddressType.Billing);

                    try
                    {
                        // Builds the receipt document and returns its path. The preview and the
                        // email fields are filled only when that path is non-empty and the file
                        // exists.
                        ManifestFileSaved = emailService.CreateInboundReceipt(manifestToSend, true, Properties.Settings.Default.LogoEmail, Properties.Settings.Default.TrailerReceiptText);
                        if (!string.IsNullOrEmpty(ManifestFileSaved) && File.Exists(ManifestFileSaved))
                        {
                            Uri theUri = new Uri(ManifestFileSaved);
                            reportPreviewPage.reportPreview.Navigate(theUri);

                            // The billing address's Email may hold several comma-separated
                            // addresses. updateEmail keeps only the first unless the
                            // multiple-address setting is on.
                            reportPreviewPage.emailTo.Text = updateEmail(accountAddress.Email);
                            reportPreviewPage.emailSubject.Text = "Manifest - Trailer ID " + manifestToSend.TrailerID + " - Automated Email";

                            // Deleted consignments are ignored: a live consignment priced 0
                            // triggers the warning, but a deleted one does not. The warning is
                            // queued on the dispatcher rather than shown inline.
                            if (manifestToSend.Consignments.Any(p => p.CustPrice == 0 && !p.IsDeleted))
                                _mainLauncherForm.Dispatcher.BeginInvoke(new Action(delegate()
                                {
                                    MessageBoxHelper.ShowOk(_mainLauncherForm, "One or more consignments are zero priced!", MessageBoxType.Warning);
                                }));
                        }
                        else
                            MessageBoxHelper.ShowOk(_mainLauncherForm, "Document error." + Environment.NewLine + "file not saved", MessageBoxType.Warning);
                    }
                    catch
                    {
                        MessageBoxHelper.ShowOk(_mainLauncherForm, "Document error." + Environment.NewLine + "file not saved", MessageBoxType.Warning);
                    }
                    break;
            }
        }
        /// <summary>
        /// Finish is shown and enabled only while the preview page is loaded.
        /// </summary>
        public void EnableFinishPage(CanExecuteRoutedEventArgs e)
        {
            if (reportPreviewPage.IsLoaded)
            {
                _mainLauncherForm.wizardButtons.finish.Visibility = System.Windows.Visibility.Visible;
                e.CanExecute = true;
            }
            else
            {
                _mainLauncherForm.wizardButtons.finish.Visibility = System.Windows.Visibility.Hidden;
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Disabling the launcher blocks input during the send and makes Window_Closing cancel any
        /// close until the completion handler re-enables it. The manifest is copied into the static
        /// field before the worker starts, because bw_DoWork reads it from there.
        /// </summary>
        public void FinishPage()
        {
            _mainLauncherForm.IsEnabled = false;

            sentManifest = (Manifest)inboundReceiptWizardPage4.DataContext;
            _bw.RunWorkerAsync();
        }


        /// <summary>
        /// Next is always refused on the preview page and when no wizard page is loaded. On the
        /// other pages, each page's own rule below decides.
        /// </summary>
        public void EnableNextPage(CanExecuteRoutedEventArgs e)
        {
            if (!reportPreviewPage.IsLoaded)
            {
                if (inboundReceiptWizardPage1.IsLoaded)
                {
                    // An account must be selected from a non-empty list.
                    if (inboundReceiptWizardPage1.dataGridAccounts.Items.Count > 0 && inboundReceiptWizardPage1.dataGridAccounts.SelectedIndex != -1)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                }
                else if (inboundReceiptWizardPage2.IsLoaded)
                {
                    if (inboundReceiptWizardPage2.dataGridManifests.SelectedIndex != -1)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                }
                else if (inboundReceiptWizardPage3.IsLoaded)
                {
                    // Next stays off until readFileImport marks this manifest as imported.
                    Manifest manifest = (Manifest)inboundReceiptWizardPage3.DataContext;
                    if (manifest.ImportSuccessful)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                }
                else if (inboundReceiptWizardPage4.IsLoaded)
                {
                    // Arrival time needs at least four characters ("0930" passes, "930" does not),
                    // and the arrival date's binding must show no validation error.
                    if (inboundReceiptWizardPage4.arrivalTime.Text.Length > 3)
                    {
                        if (!inboundReceiptWizardPage4.arrivalDate.GetBindingExpression(DatePicker.SelectedDateProperty).HasError)
                        {
                            e.CanExecute = true;
                        }
                        else
                            e.CanExecute = false;
                    }
                    else
                        e.CanExecute = false;
                }
                else
                    e.CanExecute = false;
            }
            else
                e.CanExecute = false;

        }

        /// <summary>
        /// When the frame's journal already has a forward entry, it is reused. Otherwise the page
        /// after the loaded one is navigated to, ending at the preview page.
        /// </summary>
        public void next_Helper(bool _canGoForward)
        {
            if (_canGoForward)
                _mainLauncherForm.FrmManifest.GoForward();
            else
            {
                if (inboundReceiptWizardPage1.IsLoaded)
                    _mainLauncherForm.FrmManifest.Navigate(inboundReceiptWizardPage2);
                else if (inboundReceiptWizardPage2.IsLoaded)
                    _mainLauncherForm.FrmManifest.Navigate(inboundReceiptWizardPage3);
                else if (inboundReceiptWizardPage3.IsLoaded)
                    _mainLauncherForm.FrmManifest.Navigate(inboundReceiptWizardPage4);
                else if (inboundReceiptWizardPage4.IsLoaded)
                    _mainLauncherForm.FrmManifest.Navigate(reportPreviewPage);
            }
        }

        /// <summary>
        /// Handles files dropped on the third page. Only the first path is imported, but the total
        /// count is passed along, so a drop of two or more files is refused with the one-file
        /// warning.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) == true) 
            {
                String[] itemPaths = e.Data.GetData(DataFormats.FileDrop, true) as String[];
                FileInfo fileInfo = new FileInfo(itemPaths[0]);
                
                bool importSuccess = readFileImport(fileInfo.FullName, itemPaths.Count(), false);

                if (importSuccess)
                {
                    // If the drop happens while the manual file dialog is open, this finds the
                    // dialog by the caption set in pageLoad_Completed and closes it, which ends
                    // that pending ShowDialog call.
                    IntPtr hWnd = FindWindowByCaption(IntPtr.Zero, "Sirius CSV File Select");
                    
                    if (hWnd == IntPtr.Zero)
                    {
                        MessageBoxHelper.ShowOk(_mainLauncherForm, "Sirius CSV File Select Window not found", MessageBoxType.Information);
                    }
                    SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Attached to the launcher's Closing event. A disabled launcher means an email send is
        /// running, so the close is cancelled.
        /// </summary>
        public void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_mainLauncherForm.IsEnabled == false)
                e.Cancel = true;

            // On a close that goes ahead while idle and before an email was sent, the generated
            // receipt is removed. A sent receipt is kept.
            if (!emailSent && _mainLauncherForm.IsEnabled && !e.Cancel)
            {
                if (!string.IsNullOrEmpty(ManifestFileSaved) && File.Exists(ManifestFileSaved))
                {
                    try
                    {
                        File.Delete(ManifestFileSaved);
                        // Clearing the path and the preview source means a later close finds
                        // nothing to delete.
                        ManifestFileSaved = string.Empty;
                        reportPreviewPage.reportPreview.Source = null;
                    }
                    catch (Exception ex)
                    {
                        throw new NotImplementedException(ex.Message, ex.InnerException);
                    }
                }
            }
        }

        /// <summary>
        /// Reads every line into rows of the configured distributor format, then applies them only
        /// when the count of non-deleted consignments equals the line count and only one file was
        /// given. For example, a manifest with five consignments, one of them deleted, needs a
        /// four-line file, and any header line counts too. Returns true only after the manifest is
        /// marked imported and the wizard has moved on; silentImport suppresses the failure
        /// messages.
        /// </summary>
        private bool readFileImport(string fullFileName, int fileCount, bool silentImport)
        {
            bool okImport = false;
            ServiceSurchargeService serviceSurchargeService = new ServiceSurchargeService(true);
            // Surcharge list used to look up each row's service code. It is loaded again on every
            // call.
            ObservableCollection<ServiceSurcharge> serviceSurchargeList = serviceSurchargeService.GetServiceSurcharges(false);

            List<SiriusCSV> siriusCsvList = null;
            List<Pall_ExCSV> palletExchangeCsvList = null;

            // PalletDistributor 0 selects the SiriusCSV row format; any other value selects
            // Pall_ExCSV. Only the matching list is created, and the same test picks the branch at
            // each later step.
            if (Properties.Settings.Default.PalletDistributor==0)
                siriusCsvList = new List<SiriusCSV>();
            else
                palletExchangeCsvList = new List<Pall_ExCSV>();

            try
            {
                using (StreamReader reader = new StreamReader(System.IO.File.OpenRead(fullFileName)))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (Properties.Settings.Default.PalletDistributor == 0)
                        {
                            // Splits on the quote-comma-quote sequence, so commas inside quoted
                            // fields survive, and strips quotes from the first field only. For
                            // example, "A","B","C" yields A, B and C", with the last quote left
                            // on.
                            String[] values = line.Split(new string[] { "\",\"" }, StringSplitOptions.None);
                            values[0] = values[0].Replace("\"", string.Empty);
                            siriusCsvList.Add(new SiriusCSV(values));
                        }
                        else
                        {
                            
                            // Plain comma split. Quotes are stripped from the first field only.
                            string[] values = line.Split(new string[] { "," }, StringSplitOptions.None);
                            values[0] = values[0].Replace("\"", string.Empty);
                            palletExchangeCsvList.Add(new Pall_ExCSV(values));
                        }
                    }
                }

                Manifest manifest = (Manifest)inboundReceiptWizardPage3.DataContext;

                int csvCount = 0;
                if (Properties.Settings.Default.PalletDistributor == 0)
                    csvCount = siriusCsvList.Count();
                else
                    csvCount = palletExchangeCsvList.Count();

                if ((manifest.Consignments.Count(c => !c.IsDeleted) == csvCount) && fileCount<2)
                {
                    #region Sirius Import
                    if (Properties.Settings.Default.PalletDistributor == 0)
                    {
                        foreach (SiriusCSV siriusCSV in siriusCsvList)
                        {
                            // Rows are matched to consignments by number. A row whose number
                            // matches no consignment throws, and a number shared by two
                            // consignments makes SingleOrDefault throw. Both cases end in the
                            // catch below as an invalid file, without the success flag being set.
                            Consignment consignment = manifest.Consignments.Where(c => c.Number == (siriusCSV.Number)).SingleOrDefault();

                            if (consignment != null)
                            {
                                consignment.DelDate = siriusCSV.Delivery_Duedate;
                                consignment.DelTime = siriusCSV.Delivery_Duetime;
                                // The row's surcharge code selects the service surcharge, and that
                                // surcharge's ServiceStatus sets the consignment's Service text.
                                ServiceSurcharge serviceSurcharge = serviceSurchargeList.Where(s => s.SurchargeCode == siriusCSV.Delivery_Surcharge_Code).SingleOrDefault();
                                consignment.ServiceSurcharge = serviceSurcharge;
                                consignment.ServiceSurchargeID = serviceSurcharge.ServiceSurchargeID;
                                consignment.Service = ((ServiceStatus)serviceSurcharge.ServiceStatus).ToString();
                                consignment.CustPrice = siriusCSV.Customer_Price;
                                consignment.UniqueConID = siriusCSV.UniqueConID;
                            }
                            else
                                throw new NullReferenceException();
                        }
                    }
                    else
                    #endregion
                    #region PalletExchange Import
                    {
                        //PallEx All consignments have 82 marked as code without any from csv bunging it back
                        foreach (var c in manifest.Consignments)
                        {
                            c.Service = "82";
                        }

                        foreach (Pall_ExCSV pall_ExCSV in palletExchangeCsvList)
                        {
                            // Matching works as in the other format, but by order number, and the
                            // surcharge is found by ServiceCode using the row's delivery type.
                            Consignment consignment = manifest.Consignments.Where(c => c.Number == (pall_ExCSV.OrderNo)).SingleOrDefault();

                            if (consignment != null)
                            {
                                consignment.DelDate = pall_ExCSV.DelDate;
                                consignment.DelTime = pall_ExCSV.DelTime;
                                ServiceSurcharge serviceSurcharge = serviceSurchargeList.Where(s => s.ServiceCode == pall_ExCSV.DelType).SingleOrDefault();
                                consignment.ServiceSurcharge = serviceSurcharge;
                                consignment.ServiceSurchargeID = serviceSurcharge.ServiceSurchargeID;
                                consignment.Service = ((ServiceStatus)serviceSurcharge.ServiceStatus).ToString();
                                consignment.CustPrice = pall_ExCSV.TotalRate;
                                consignment.UniqueConID = pall_ExCSV.MP3JobNo;
                            }
                            else
                                throw new NullReferenceException();
                        }
                    }
                    #endregion
                    // Remembered so the file can be sent to the recycle bin once the receipt email
                    // has gone.
                    importFile = fullFileName;
                    manifest.ImportSuccessful = true;
                    inboundReceiptWizardPage3.userControl.dataGridConsignments.Focus();

                    // The success note is queued on the dispatcher and shows only the drive root
                    // and file name, for example C:\...\trailer.csv.
                    _mainLauncherForm.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        string drive = Path.GetPathRoot(fullFileName);
                        string fileName = Path.GetFileName(fullFileName);
                        MessageBoxHelper.ShowOk(_mainLauncherForm, "CSV file" + Environment.NewLine +
                                                drive + @"...\" + fileName + Environment.NewLine +
                                                "correctly imported.", MessageBoxType.Information, 2000);
                    }));

                    // Moves on to the fourth page, reusing the forward journal entry when there is
                    // one.
                    if (_mainLauncherForm.FrmManifest.CanGoForward)
                        _mainLauncherForm.FrmManifest.GoForward();
                    else
                        _mainLauncherForm.FrmManifest.Navigate(inboundReceiptWizardPage4);

                    okImport = true;
                }
                else
                {
                    // A count mismatch or a multi-file drop clears the flag, so Next stays
                    // disabled.
                    manifest.ImportSuccessful = false;
                    if (!silentImport)
                    {
                        if (fileCount > 1)
                            _mainLauncherForm.Dispatcher.BeginInvoke(new Action(delegate()
                            {
                                MessageBoxHelper.ShowOk(_mainLauncherForm, "CSV file." + Environment.NewLine +
                                                        fullFileName + Environment.NewLine +
                                                        "Only one file allowed!.", MessageBoxType.Warning);
                            }));
                        else
                            _mainLauncherForm.Dispatcher.BeginInvoke(new Action(delegate()
                            {
                                MessageBoxHelper.ShowOk(_mainLauncherForm, "CSV file." + Environment.NewLine +
                                                        fullFileName + Environment.NewLine +
                                                        "Consignment count different!.", MessageBoxType.Warning);
                            }));
                    }
                }
            }
            catch
            {
                // Read and parse errors, and rows that match no consignment, all end here, so
                // okImport stays false.
                if (!silentImport)
                {
                    _mainLauncherForm.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        MessageBoxHelper.ShowOk(_mainLauncherForm, "CSV file" + Environment.NewLine +
                                                fullFileName + Environment.NewLine +
                                                "not valid.", MessageBoxType.Warning);
                    }));
                }
            }
            return okImport;
        }

        /// <summary>
        /// Runs on the worker thread. Message boxes go through Dispatcher.Invoke, which waits for
        /// the call to return, so the send starts only after the wait notice call returns.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            EmailService emailService = new EmailService();

            try
            {
                AddressService accountAddressService = new AddressService(true);
                accountSentAddress = accountAddressService.GetAddress(sentManifest.AccountID, AddressType.Billing);

                _mainLauncherForm.Dispatcher.Invoke(new System.Action(() => { MessageBoxHelper.ShowOk(_mainLauncherForm, "Please wait - sending email.", MessageBoxType.Information, 2000); }));

                // bw_RunWorkerCompleted checks the returned path to decide whether the send
                // succeeded.
                sentEmail = emailService.SendInboundReceipt(sentManifest, true, ManifestFileSaved, Properties.Settings.Default.LogoEmail, Properties.Settings.Default.TrailerReceiptText);
            }
            catch (Exception ex)
            {
                _mainLauncherForm.Dispatcher.Invoke(new System.Action(() =>
                {
                    // Setting Cancel inside the synchronous Invoke marks the run as cancelled
                    // before DoWork returns, so the completion handler takes its failure branch.
                    e.Cancel = true;
                    MessageBoxHelper.ShowOk(_mainLauncherForm, "Email not sent." + Environment.NewLine + ex.Message, MessageBoxType.Warning);
                }));
            }
        }

        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Success needs a non-empty returned path that exists on disk and no cancellation.
                // A failed look-up or send cancels the work, so a path left in the static
                // sentEmail by an earlier send does not count.
                if (!string.IsNullOrEmpty(sentEmail) && File.Exists(sentEmail) && !e.Cancelled)
                {
                    _mainLauncherForm.Dispatcher.Invoke(new System.Action(() =>
                    {
                        string drive = Path.GetPathRoot(ManifestFileSaved);
                        string fileName = Path.GetFileName(ManifestFileSaved);
                        MessageBoxHelper.ShowOk(_mainLauncherForm, "Automated Email sent." + Environment.NewLine + 
                                                "Sent To: " + updateEmail(accountSentAddress.Email) + Environment.NewLine + 
                                                "Subject: Manifest - Trailer ID " + sentManifest.TrailerID + " - Automated Email." + Environment.NewLine +
                                                "Document" + Environment.NewLine +
                                                drive + @"...\" + fileName + Environment.NewLine +
                                                "saved.",
                                                MessageBoxType.Information, 5000);
                    }));


                    ManifestService manifestService = new ManifestService(true);
                    // The manifest is flagged as emailed and saved. Setting emailSent stops
                    // Window_Closing from deleting the receipt that was sent.
                    sentManifest.EmailSent = true;
                    emailSent = true;
                    manifestService.Save(sentManifest);

                    // The imported CSV goes to the recycle bin, and only error dialogs are shown.
                    if (!string.IsNullOrEmpty(importFile) && File.Exists(importFile))
                        FileSystem.DeleteFile(importFile, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);

                    // Re-enabling lets the launcher close again. With the close-when-finished
                    // setting on, the launcher is hidden instead of returning to the start page.
                    _mainLauncherForm.IsEnabled = true;

                    if (Properties.Settings.Default.Wiz3ClosePalSistWhenFinished)
                        _mainLauncherForm.Visibility = System.Windows.Visibility.Hidden;
                    else
                        _mainLauncherForm.FrmManifest.Navigate(_mainLauncherForm.startPage);
                }
                else
                {
                    // On failure the window is re-enabled so the user can retry Finish or close
                    // the launcher. emailSent stays false, so the unsent receipt is still deleted
                    // on close.
                    emailSent = false;
                    _mainLauncherForm.Dispatcher.Invoke(new System.Action(() =>
                    {
                        MessageBoxHelper.ShowOk(_mainLauncherForm, "Error." + Environment.NewLine +
                                                "Data not saved.", MessageBoxType.Warning);
                    }));

                    _mainLauncherForm.Dispatcher.Invoke(new System.Action(() => { _mainLauncherForm.IsEnabled = true; }));
                }
            }
            catch (Exception ex)
            {
                // Any exception while saving or reporting takes the same failure path and
                // re-enables the window.
                emailSent = false;
                _mainLauncherForm.Dispatcher.Invoke(new System.Action(() =>
                {
                    MessageBoxHelper.ShowOk(_mainLauncherForm, "Error." + Environment.NewLine +
                                            "Data not saved." + Environment.NewLine + ex.Message, MessageBoxType.Warning);
                }));

                _mainLauncherForm.Dispatcher.Invoke(new System.Action(() => { _mainLauncherForm.IsEnabled = true; }));
            }
        }

        /// <summary>
        /// Returns the address string unchanged unless it contains a comma and multiple addresses
        /// are turned off; in that case only the first is kept, so "one,two" gives "one".
        /// </summary>
        private string updateEmail(string email)
        {
            if (email.Contains(","))
            {
                String[] emails = email.Split(',');

                if (!Properties.Settings.Default.Wiz3MultipleEmailAddresses)
                    return emails[0];
                else
                    return email;
            }
            else
                return email;
        }
    }
}
