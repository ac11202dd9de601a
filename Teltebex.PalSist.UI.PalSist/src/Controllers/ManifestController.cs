/*
 * Runs a multi-page WPF wizard that builds a Manifest of Consignments and saves it. It creates
 * every page once and keeps one manifest and one consignment in progress as shared state. When a
 * page finishes loading, pageLoad_Completed fills in that page. next_Helper picks the next page,
 * and the Enable* methods answer command CanExecute queries. The choice in each case depends on
 * which page reports IsLoaded. Reaching the review page adds the current consignment to the
 * manifest, and Add Consignment then starts a new one. Finishing writes a receipt document, saves
 * the manifest and writes a CSV export, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.UI.PalSist.Forms;
using Teltebex.PalSist.Data;
using Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard;
using Teltebex.PalSist.UI.PalSist.Properties;
using System.IO;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.Primitives;
using Xceed.Wpf.Toolkit;

namespace Teltebex.PalSist.UI.PalSist.Controllers
{
    /// <summary>
    /// Holds one instance of each wizard page for the life of the controller, so values entered on
    /// a page stay there when the user moves back and forth. The public methods that take
    /// CanExecuteRoutedEventArgs only ever raise or lower e.CanExecute; they never execute
    /// anything. Most of them only set it to true, so any case they skip keeps whatever value the
    /// argument already had (false by default in WPF).
    /// </summary>
    public class ManifestController
    {

        #region private fields
        ///<summary>
        /// Stores form reference
        ///</summary>
        public ManifestWizardPage1 manifestWizardPage1;
        /// <summary>
        /// Page instances are reused across consignments, so anything a page displays must be reset
        /// or rebound when a new consignment starts (see addConsignment).
        /// </summary>
        ManifestWizardPage2 manifestWizardPage2;
        /// <summary>
        /// Two instances of the same page type serve the two collection-address routes.
        /// pageLoad_Completed switches on the type name, so both share the
        /// "CollectionAddressWizardPage" case, while next_Helper tells them apart by which instance
        /// is loaded.
        /// </summary>
        CollectionAddressWizardPage manifestWizardPage4_UseSearchFacility;
        CollectionAddressWizardPage manifestWizardPage4_UseAccountAddress;
        ManifestWizardPage5 manifestWizardPage5;
        ManifestWizardPage6 manifestWizardPage6;
        ManifestWizardPage7 manifestWizardPage7;
        ManifestWizardPage7a manifestWizardPage7a;
        SpecifyDeliveryDatePage specifyDeliveryDatePage;
        ManifestWizardPage8 manifestWizardPage8;
        PalletDetailsPage palletDetailsPage;
        /// <summary>
        /// Shown only when Settings.Default.PreviewReports is on; its loading is what creates the
        /// receipt document in that mode.
        /// </summary>
        public ReportPreviewPage reportPreviewPage;

        /// <summary>
        /// The manifest under construction. Consignments join its Consignments collection only when
        /// the review page (ManifestWizardPage8) loads with a valid, not-yet-added consignment.
        /// </summary>
        public Manifest newManifest;

        //store consignment
        Consignment newConsignment;

        //stores the current saved document location
        string fileSaved;

        //stores form reference        
        MainLauncherForm _mainLauncherForm;

        /// <summary>
        /// Changes on every page load in pageLoad_Completed, so it always matches the page
        /// currently shown.
        /// </summary>
        public string HelpFileToDisplay;

        /// <summary>
        /// Loaded once at construction and bound to the page 6 surcharge view; pageLoad_Completed
        /// also scans it to apply an account's default service.
        /// </summary>
        ObservableCollection<ServiceSurcharge> allServiceSurcharges;

        #endregion

        #region Default constructor
        /// <summary>
        /// Builds all pages up front and binds their lookup lists (accounts, countries, surcharges)
        /// once, so later page loads only need to set data contexts.
        /// </summary>
        public ManifestController(MainLauncherForm mainLauncherForm)
        {
            //initialise form and variables
            _mainLauncherForm = mainLauncherForm;

            // Creating the pages here, rather than on navigation, means each Navigate call returns
            // to the same object with its control state intact.
            manifestWizardPage1 = new ManifestWizardPage1();
            manifestWizardPage2 = new ManifestWizardPage2();
            manifestWizardPage4_UseSearchFacility = new CollectionAddressWizardPage();
            manifestWizardPage4_UseAccountAddress = new CollectionAddressWizardPage();
            manifestWizardPage5 = new ManifestWizardPage5();
            manifestWizardPage6 = new ManifestWizardPage6();
            manifestWizardPage7 = new ManifestWizardPage7();
            manifestWizardPage7a = new ManifestWizardPage7a();
            specifyDeliveryDatePage = new SpecifyDeliveryDatePage();
            manifestWizardPage8 = new ManifestWizardPage8();
            palletDetailsPage = new PalletDetailsPage();                
            reportPreviewPage = new ReportPreviewPage();

            // With the setting on, Receipt starts null. EnableNextPage then keeps Next off on page
            // 2 until the user picks a receipt date, because it requires Receipt.HasValue.
            if(Settings.Default.Wiz1RecieptDateInitiallyBlank)
            {   newManifest = new Manifest { Receipt = null }; }
            else
            {    newManifest = new Manifest(); }
            
            // Collection and Delivery are created non-null because later steps write straight into
            // them. Page 5, for example, sets Delivery.AccountID before binding to it.
            newConsignment = new Consignment { HideInitialErrors = Settings.Default.HideInitialErrors };
            newConsignment.Collection = new Address();
            newConsignment.Delivery = new Address();

            AccountService acs = new AccountService(true);             
            // The cast and the resource key must match the page's resources; a missing key or a
            // different resource type throws here, during construction.
            CollectionViewSource src = (CollectionViewSource)manifestWizardPage1.Resources["AccountViewSource"];
            src.Source = acs.GetAccounts();

            CountryService country = new CountryService(true);

            // Each address page gets its own list from a separate GetCountry call, so selecting a
            // country on one combo does not move the selection on another.
            manifestWizardPage4_UseSearchFacility.addresses.cboCountryList.ItemsSource = country.GetCountry();
            manifestWizardPage4_UseAccountAddress.addresses.cboCountryList.ItemsSource = country.GetCountry();
            
            // Both collection-address instances share one page type, so the title is the only
            // visible difference set here for the account-address route.
            manifestWizardPage4_UseAccountAddress.Title = " Account Address Used As Collection Address";
            manifestWizardPage5.addresses.cboCountryList.ItemsSource = country.GetCountry();

            // The surcharge view lives in the consignment details control on page 6.
            // pageLoad_Completed refreshes this same view after it selects a default service.
            CollectionViewSource cvs = ((CollectionViewSource)manifestWizardPage6.consignmentDetails.Resources["cvsSurcharge"]);

            ServiceSurchargeService sc = new ServiceSurchargeService(true);
            // This list is kept in the field so the default-service lookup on page 6 can search it
            // without another service call.
            allServiceSurcharges = sc.GetServiceSurcharges(false);
            cvs.Source = allServiceSurcharges;  

            // Runs each time the search-facility instance is loaded, not just the first time.
            manifestWizardPage4_UseSearchFacility.Loaded += manifestWizardPage4_UseSearchFacility_Loaded;

            // testMode is static, so this assignment affects every controller instance. Every
            // "testing" region below is skipped while it is false.
            testMode = false;

            // Whether the launcher's partial-save control can be used comes straight from
            // settings. Its visibility is switched separately per page in pageLoad_Completed.
            _mainLauncherForm.savePartialManifests.IsEnabled = Settings.Default.Wiz1EnablePartialManifestSaving;
            HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?Introduction.html";

        }        

        /// <summary>
        /// Hides the launcher's collection-address option panel whenever the search-facility page
        /// instance loads.
        /// </summary>
        void manifestWizardPage4_UseSearchFacility_Loaded(object sender, RoutedEventArgs e)
        {
            _mainLauncherForm.collectionAddress.Visibility = Visibility.Collapsed;
        } 
        #endregion               

       # region Manifest Collection Address
        /// <summary>
        /// sets a flag for use search facility so next page have correct inital value
        /// </summary>
        public void UseSearchFacility()
        {
            // Sets local-data mode on both collection-address instances but only reconfigures the
            // search-facility one. Only the postcode key box and its button are left usable; the
            // search-type choice and the postcode list button are turned off.
            manifestWizardPage4_UseAccountAddress.addresses.localdata.IsChecked = true;
            manifestWizardPage4_UseSearchFacility.addresses.localdata.IsChecked = true;
            manifestWizardPage4_UseSearchFacility.addresses.searchDataType.IsEnabled = false;
            manifestWizardPage4_UseSearchFacility.addresses.postcodeKey.IsEnabled = true;
            manifestWizardPage4_UseSearchFacility.addresses.btnPostcodeList.IsEnabled = false;
            manifestWizardPage4_UseSearchFacility.addresses.btnPostcodeKey.IsEnabled = true;

            manifestWizardPage4_UseSearchFacility.addresses.addressError.Visibility = Visibility.Collapsed;
            // localdata is checked again here together with postcodeSearch, so both instances
            // start on local postcode search.
            manifestWizardPage4_UseSearchFacility.addresses.localdata.IsChecked = true;
            manifestWizardPage4_UseSearchFacility.addresses.postcodeSearch.IsChecked = true;
        }

        //enable use search facility option
        public void EnableUseSearchFacility(CanExecuteRoutedEventArgs e)
        {
            // Either collection-address instance being loaded is enough to let the user switch to
            // the search facility; on any other page the command stays disabled.
            if (manifestWizardPage4_UseSearchFacility.IsLoaded || manifestWizardPage4_UseAccountAddress.IsLoaded)
            {
                e.CanExecute = true;
            }
        }

        //whether we're using the account or typing in a new collection address
        //set due to checkbox state
        /// <summary>
        /// sets a flag for use account address so next page have correct inital value
        /// </summary>
        public void UseAccountAddress()
        {
            // Unlike UseSearchFacility, this turns off all four search controls, because an
            // account address needs no postcode lookup.
            manifestWizardPage4_UseSearchFacility.addresses.searchDataType.IsEnabled = false;
            manifestWizardPage4_UseSearchFacility.addresses.postcodeKey.IsEnabled = false;
            manifestWizardPage4_UseSearchFacility.addresses.btnPostcodeList.IsEnabled = false;
            manifestWizardPage4_UseSearchFacility.addresses.btnPostcodeKey.IsEnabled = false;

            // The address error is hidden and the search options are reset to their default
            // selection, ready in case the user switches back to searching.
            manifestWizardPage4_UseSearchFacility.addresses.addressError.Visibility = Visibility.Collapsed;
            manifestWizardPage4_UseSearchFacility.addresses.localdata.IsChecked = true;
            manifestWizardPage4_UseSearchFacility.addresses.postcodeSearch.IsChecked = true;
        }

        //enables the use account address
        public void EnableUseAccountAddress(CanExecuteRoutedEventArgs e)
        {
            // Same rule as EnableUseSearchFacility: the choice can be changed only while a
            // collection-address page is showing.
            if (manifestWizardPage4_UseSearchFacility.IsLoaded || manifestWizardPage4_UseAccountAddress.IsLoaded)
            {
                e.CanExecute = true;
            }
        }
        #endregion       

        #region Manifest FinishPage

        //helper to handle report preview and setting consignment surcharge.
        private void reportPreviewHelper()
        {
            // Surcharges are fetched again here rather than taken from allServiceSurcharges. This
            // gives each consignment's ServiceSurcharge object from this fresh list before
            // validation.
            ServiceSurchargeService sc = new ServiceSurchargeService(true);
            List<ServiceSurcharge> ser = sc.GetServiceSurcharges(false).ToList();

            // Iterates over a copy because invalid consignments are removed from
            // newManifest.Consignments inside the loop; removing from the live collection while
            // enumerating it would throw.
            foreach (var con in newManifest.Consignments.ToList())
            {
                // SingleOrDefault gives null when no surcharge matches the ID, and throws if two
                // surcharges share the same ID.
                con.ServiceSurcharge = ser.Where(s => s.ServiceSurchargeID == con.ServiceSurchargeID).SingleOrDefault();

                // Invalid consignments are removed from the manifest itself, not just left out of
                // the document, so they are also missing from the save and the CSV that FinishPage
                // writes afterwards.
                if (!Consignment.ValidConsignment(newManifest, con, false, false))
                {
                    newManifest.Consignments.Remove(con);
                }
            }

            // When no consignment is left, no document is created and fileSaved is not touched by
            // this method.
            if (newManifest.Consignments.Count > 0)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                EmailService ems = new EmailService();

                // The returned path becomes fileSaved. FinishPage saves the manifest only when it
                // is non-empty, and the preview page opens it.
                fileSaved = ems.CreateInboundReceipt(newManifest, false, Settings.Default.LogoEmail, Settings.Default.TrailerReceiptText);

                // The wait cursor is cleared before any message box, so the warning below does not
                // appear under an hourglass.
                Mouse.OverrideCursor = null;

                if (!string.IsNullOrEmpty(fileSaved))
                {
                }
                else
                {
                    // On failure fileSaved stays empty, which also stops FinishPage from saving
                    // the manifest.
                    MessageBoxHelper.ShowOk(_mainLauncherForm, "Document error." + Environment.NewLine + " file not saved",MessageBoxType.Warning);
                    return;
                }
            }
        }

        /// <summary>
        /// FinishPage has been hit, create the receipt document and save manifest in PalSist.
        /// </summary>
        public void FinishPage()
        {
            // With preview off the document is created here. With preview on it was already
            // created when ReportPreviewPage loaded, and fileSaved still holds that path.
            if (!Settings.Default.PreviewReports)
            {  reportPreviewHelper(); }

            // A manifest whose consignments were all removed as invalid ends here silently:
            // nothing is saved and no message is shown.
            if (newManifest.Consignments.Count > 0)
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                ManifestService svc = new ManifestService(true);

                // The manifest is saved only after a receipt document exists. A failed document
                // therefore means no database save and no CSV.
                if (!string.IsNullOrEmpty(fileSaved))
                {
                    // The save result is kept in the launcher's static saveCount field.
                    MainLauncherForm.saveCount = svc.Save(newManifest);
                    // The CSV is written after the save, so its contents reflect the manifest as
                    // it was just saved.
                    writeCSVHelper();

                    // Queued on the dispatcher so the message appears after the navigation below
                    // has been processed. Only the drive root and file name are shown: for
                    // C:\Reports\Out\r1.htm the text reads "Document: C:\...\r1.htm saved."
                    _mainLauncherForm.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        string root = System.IO.Path.GetPathRoot(fileSaved);
                        string filename = System.IO.Path.GetFileName(fileSaved);
                        MessageBoxHelper.ShowOk(_mainLauncherForm, "Document: " + root + "...\\" + filename + Environment.NewLine + "saved.", MessageBoxType.Information, 5000);
                    }));

                    //close main form
                    if (Settings.Default.Wiz1ClosePalSistWhenFinished)
                        _mainLauncherForm.Visibility = Visibility.Hidden;
                    else //go back to start page
                        _mainLauncherForm.FrmManifest.Navigate(_mainLauncherForm.startPage);

                    // Reached only on the success path; the failure branch clears the cursor
                    // itself before its warning.
                    Mouse.OverrideCursor = null;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    MessageBoxHelper.ShowOk(_mainLauncherForm, "Document error." + Environment.NewLine + " file not saved", MessageBoxType.Warning);
                }
            }

        }

        /// <summary>
        /// Writes the manifest's CSV for the pallet network into the company's export folder (the
        /// common application data PalSist\Export folder when that does not exist).
        /// </summary>
        private void writeCSVHelper()
        {
            // Uses the application's cached company when there is one and loads it otherwise.
            // Either way, a null result would fail at ExportFileLocate.
            Company company = App.Company ?? new CompanyService(true).GetCompany();
            // When the company's folder does not exist, PalSist\Export under the common
            // application data folder (typically C:\ProgramData on Windows) is used instead.
            string exportDirectory = Directory.Exists(company.ExportFileLocate) ? company.ExportFileLocate :
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PalSist\\Export");
            // CreateDirectory does nothing if the folder already exists, so this is needed only
            // for the fallback path.
            Directory.CreateDirectory(exportDirectory);

            // The CSV names the countries of the addresses, which the address pages set by ID only.
            List<Country> countries = new CountryService(true).GetCountry().ToList();
            // Goes through both the collection and the delivery address of every consignment. Null
            // addresses are skipped, and an address whose Country is already set is left alone.
            foreach (Address address in newManifest.Consignments.SelectMany(c => new[] { c.Collection, c.Delivery }))
            {
                if (address != null && address.Country == null)
                    address.Country = countries.FirstOrDefault(country => country.CountryID == address.CountryID);
            }

            // The file name is the trailer ID, an underscore and a 14-digit local timestamp. For
            // trailer TRL123 this gives TRL123_ followed by yyyyMMddHHmmss and .csv.
            new ManifestCSVReport().Generate(Path.Combine(exportDirectory, newManifest.TrailerID + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv"), newManifest);
        }

        /// <summary>
        /// handles checking whether we should enable the Finish button
        /// </summary>
        /// <param name="e"></param>
        public void EnableFinishPage(CanExecuteRoutedEventArgs e)
        {
            // On the review page with Add Consignment off, Finish is offered only when preview is
            // off; with preview on, Finish moves to the preview page instead. Besides answering
            // CanExecute, this method also shows or collapses the Finish button itself.
            if (manifestWizardPage8.IsLoaded && _mainLauncherForm.consignmentAdminButtons.addConsignment.IsChecked == false)
            {
                if (!Settings.Default.PreviewReports)
                {
                    e.CanExecute = true;
                    _mainLauncherForm.wizardButtons.finish.Visibility = Visibility.Visible;
                }
                else
                {
                    e.CanExecute = false;
                    _mainLauncherForm.wizardButtons.finish.Visibility = Visibility.Collapsed;
                }
            }
            else if (reportPreviewPage.IsLoaded)
            {
                // On the preview page Finish is always available; the document was already created
                // when this page loaded.
                e.CanExecute = true;
                _mainLauncherForm.wizardButtons.finish.Visibility = Visibility.Visible;
            }
            else
            {
                e.CanExecute = false;
                _mainLauncherForm.wizardButtons.finish.Visibility = Visibility.Collapsed;
            }
        } 
        #endregion

        #region Manifest all pages

        /// <summary>
        /// Special processing when we load pages, setting display fields based on Settings, default values etc
        /// </summary>
        /// <param name="loadedPage"></param>
        public void pageLoad_Completed(Page loadedPage)
        {          
            // Every page gets its own window title, whatever page type it is.
            _mainLauncherForm.Title = "Manifest Wizard - " + loadedPage.Title;           
          
            // Switches on the runtime type name, so the two CollectionAddressWizardPage instances
            // share one case, and a page type with no case only gets the title update.
            switch (loadedPage.GetType().Name)
            {                 
                case "ManifestWizardPage1":                     
                    // Page 1 only sets help here; its account list was bound in the constructor.
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?SelectAccount.html";

                    #region testing
                    // Test runs pick the account-address route and skip straight to page 2 without
                    // user input.
                    if (testMode)
                    {
                        _mainLauncherForm.collectionAddress.useAccountAddress.IsChecked = true;

                        if (_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked == false)
                        {                    
                            _mainLauncherForm.collectionAddress.useSearchFacility.IsChecked = true;
                        }

                        _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage2);
                    } 
                    #endregion

                    break;
                
                case "ManifestWizardPage2":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?EnterReceiptInformation.html";

                    // The collection-address option panel is hidden on this page and shown again
                    // only on the collection-address pages.
                    _mainLauncherForm.collectionAddress.Visibility = Visibility.Hidden;
                    
                    AccountService accountService = new AccountService(true);
                    // The cast expects an account row to be selected on page 1; next_Helper makes
                    // the same assumption when leaving page 1.
                    Account selectedAccount = (Account)manifestWizardPage1.dataGridAccounts.SelectedItem;

                    if (testMode)
                    {
                        newManifest.Account = accountService.GetAccount(29);

                        if (newManifest.Account == null)
                            newManifest.Account = accountService.GetAccount(1);
                    }
                    else
                    {
                        // The account is reloaded by ID from the service, so newManifest.Account
                        // is a fresh object rather than the grid's row.
                        newManifest.Account = accountService.GetAccount(selectedAccount.AccountID);
                    }
                                        

                    // AccountID is copied next to Account, and the comparison below relies on it.
                    newManifest.AccountID = newManifest.Account.AccountID;

                    //if account changes clear binding otherwise drop down doesn't refresh
                    int tmpAccount = 0;
                    // The first time through, DataContext is null and tmpAccount stays 0. Since
                    // that differs from any real account ID, the page is bound.
                    if (manifestWizardPage2.DataContext != null)                       
                        tmpAccount = (manifestWizardPage2.DataContext as Manifest).AccountID;

                    // Rebinding is done by setting DataContext to null first, so the bound
                    // dropdowns re-read their data for a different account. With the same account,
                    // the existing binding and entered values are kept.
                    if (newManifest.AccountID != tmpAccount)
                    {
                        manifestWizardPage2.DataContext = null;
                        manifestWizardPage2.DataContext = newManifest;
                    }
                    
                    //show receiptdate error, if option selected
                    if (!Settings.Default.HideInitialErrors)
                        manifestWizardPage2.receiptDate.GetBindingExpression(DatePicker.SelectedDateProperty).UpdateSource();                      
                    
                    #region testing
                    if (testMode)
                    {
                        // Test runs fill in a trailer ID and push it to the manifest before
                        // jumping to the account-address page.
                        manifestWizardPage2.trailerID.Text = "TestTrailer";
                        manifestWizardPage2.trailerID.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                        //if user wants to enter their own collections address do that.
                        bool? useAccountAddress = _mainLauncherForm.collectionAddress.useAccountAddress.IsChecked;
                        CollectionAddressWizardPage.manifestWizardPage4_CheckBox(useAccountAddress.Value, manifestWizardPage4_UseAccountAddress, newManifest, newConsignment);
                                                
                        _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage4_UseAccountAddress);
                    }
                    else if(newManifest.Account.AutoGenTrailerID)
                    {
                        // A trailer ID is generated only when the manifest has none, so going back
                        // to page 2 keeps the ID already issued instead of taking another.
                        if(string.IsNullOrEmpty(newManifest.TrailerID))
                        {
                            // With no prefix on the account, the trailer ID sequence is created
                            // first if it does not exist, before the next ID is asked for.
                            if (string.IsNullOrEmpty(newManifest.Account.TrailerIDPrefix))
                            {
                                AccountService acs = new AccountService(true);
                                acs.AddTrailerIDSequenceIfNotExists(newManifest.Account);                                
                            }

                            ManifestService msvc = new ManifestService(true);
                            // The generated ID is written to the text box instead of the model so
                            // it passes through the binding's validation.
                            manifestWizardPage2.trailerID.Text = msvc.GetCurrentTrailerIDPlus(newManifest.Account);
                            // A TextBox Text binding normally writes back only on lost focus.
                            // UpdateSource pushes the generated ID into Manifest.TrailerID now, so
                            // validation and the Next check see it.
                            manifestWizardPage2.trailerID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        }

                        manifestWizardPage2.trailerID.IsEnabled = false;
                    }
                    else //not autogen trailer id so enable in case coming backwards
                    {
                        manifestWizardPage2.trailerID.IsEnabled = true;
                    }
                    #endregion

                    #region show manifest dossier if required
                    // The dossier number field and its label are hidden rather than collapsed, so
                    // the page layout does not move when the setting changes.
                    if (Settings.Default.Wiz1RollKarteDossierNumber)
                    {
                        manifestWizardPage2.rollKarteDossierNumber.Visibility = Visibility.Visible;
                        manifestWizardPage2.lblRollKarteDossierNumber.Visibility = Visibility.Visible;                        
                    }
                    else
                    {
                        manifestWizardPage2.rollKarteDossierNumber.Visibility = Visibility.Hidden;
                        manifestWizardPage2.lblRollKarteDossierNumber.Visibility = Visibility.Hidden;
                    }
                    #endregion

                    // The consignment's hub number comes from the selected account. addConsignment
                    // copies it again for each new consignment.
                    newConsignment.HubNumber = newManifest.Account.HubNumber;
                    break;
                
                case "CollectionAddressWizardPage":
                    // Partial saving and Add Consignment are hidden while a collection address is
                    // being entered; page 8 shows them again.
                    _mainLauncherForm.savePartialManifests.Visibility = Visibility.Hidden;
                    _mainLauncherForm.consignmentAdminButtons.addConsignment.Visibility = Visibility.Hidden;

                    // The help topic follows the chosen route: entering the account's address or
                    // changing the collection address.
                    if (_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked.Value)
                        HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?EntertheCollectionAddress.html";
                    else
                        HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ChangingtheCollectionAddress.html";

                    // The panel is shown here to let the user switch route.
                    _mainLauncherForm.collectionAddress.Visibility = Visibility.Visible;

                    if (testMode)
                    {
                        _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage5);               
                    }
                    break;
                
                case "ManifestWizardPage5":
                    // The delivery address page is set up again on every load, so it always edits
                    // newConsignment.Delivery, which addConsignment replaces for each new
                    // consignment.
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?EnteraDeliveryAddress.html";

                    // The collection-route panel belongs only to the collection-address pages, so
                    // it is hidden here.
                    _mainLauncherForm.collectionAddress.Visibility = Visibility.Hidden;

                    // The address control is told its account and address type so that searches
                    // and saves apply to delivery addresses of this account.
                    manifestWizardPage5.addresses.Account = newManifest.Account;
                    manifestWizardPage5.addresses.AddressType = AddressType.Delivery;

                    // The delivery address is tied to the account before binding, so a save from
                    // next_Helper stores it against that account.
                    newConsignment.Delivery.AccountID = newManifest.Account.AccountID;
                    newConsignment.Delivery.AddressType = (short)AddressType.Delivery;

                    manifestWizardPage5.addresses.cboCountryList.Tag = "NoChange"; //setting a tag to label so we can skip part of processing on Country dropdown when this page loaded
                    // This is done between setting and clearing the Tag, so that the country combo
                    // change this rebinding causes is treated as a page load rather than a user
                    // choice.
                    manifestWizardPage5.addresses.DataContext = newConsignment.Delivery;                                        
                    
                    manifestWizardPage5.addresses.cboCountryList.Tag = null; //clearing out the tag now we're finished
                    // Pushes the postcode text into the newly bound address so its validation runs
                    // now. EnableNextPage on this page checks that postcode binding's error state.
                    manifestWizardPage5.addresses.postcodeKey.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    // Search and country controls are re-enabled because other code may have
                    // disabled them.
                    manifestWizardPage5.addresses.postcodeKey.IsEnabled = true;
                    manifestWizardPage5.addresses.postcodeSearch.IsEnabled = true;
                    manifestWizardPage5.addresses.streetSearch.IsEnabled = true;
                    manifestWizardPage5.addresses.cboCountryList.IsEnabled = true;

                    #region testing
                    if (testMode)
                    {
                        manifestWizardPage5.addresses.cboCountryList.Tag = "NoChange";                        
                        // UpdateLayout forces the pending binding work to happen while the Tag is
                        // still set, so the country handler skips its usual processing.
                        manifestWizardPage5.UpdateLayout();
                        manifestWizardPage5.addresses.cboCountryList.Tag = null;

                        //enter default post code when page displayed first time so we can test searching.
                        if(string.IsNullOrEmpty(manifestWizardPage5.addresses.postcodeKey.Text))
                        {
                            // A one-letter postcode is entered so that the search returns several
                            // matches.
                            manifestWizardPage5.addresses.postcodeKey.Text = "W"; //so we test the popup search results form
                            manifestWizardPage5.addresses.postcodeKey.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        }
                    }
                    #endregion
                    break;
                
                case "PalletDetailsPage":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?PalletDetails.html";
                    // The pallet grid is fed through this view source, and EnableNextPage and
                    // next_Helper read the same grid's default view.
                    CollectionViewSource cvpd = (CollectionViewSource)palletDetailsPage.Resources["PalletsViewSource"];

                    // Pallets left with IsNew by an unfinished entry are dropped before binding.
                    // This also guarantees the Pallets collection exists, since the view source
                    // below needs it.
                    removePalletHelper();
                    cvpd.Source = newConsignment.Pallets;
                    palletDetailsPage.DataContext = newConsignment;
                    // In Add Mode the entry boxes take the consignment's new pallet, started here.
                    if (palletDetailsPage.rbAddMode.IsChecked == true)
                        palletDetailsPage.palletDetailsUserControl.AddPallet(newConsignment);
                    
                    // InsCover and InsCurrency are set here and again on page 6, so they are
                    // filled in whichever of the two pages the route passes through.
                    newConsignment.Manifest = newManifest; //for cheque fee calculation
                    newConsignment.InsCover = newManifest.Account.Insurance;
                    newConsignment.InsCurrency = 1;
                    break;

                case "ManifestWizardPage6":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ConsignmentDetails.html";
                    _mainLauncherForm.savePartialManifests.Visibility = Visibility.Hidden;
                    _mainLauncherForm.consignmentAdminButtons.addConsignment.Visibility = Visibility.Hidden;

                    // When pallet definitions are off this is the first consignment page, so the
                    // manifest link and insurance values are set here too.
                    newConsignment.Manifest = newManifest; //for cheque fee calculation
                    newConsignment.InsCover = newManifest.Account.Insurance;
                    newConsignment.InsCurrency = 1;
                    // The consignment is bound after its manifest and insurance values are set, so
                    // the bindings see those values.
                    manifestWizardPage6.DataContext = newConsignment;

                    // Consignment numbers are generated only for accounts with auto numbering, and
                    // only when the consignment has no number yet, so revisiting the page keeps
                    // the number it already has.
                    if(newManifest.Account.AutoGenNumber)
                    {
                        //set initial number if nothing set and we autogen the number
                        if (string.IsNullOrEmpty(newConsignment.Number))
                        {
                            // With no account prefix, the number sequence is created if missing
                            // before asking for the next number.
                            if (string.IsNullOrEmpty(newManifest.Account.NumberPrefix))
                            {
                                AccountService acs = new AccountService(true);
                                acs.AddNumberSequenceIfNotExists(newManifest.Account);
                            }
                    
                            ManifestService serv = new ManifestService(true);                            
                            // The offset passed is the number of consignments already on the
                            // manifest (not yet saved). With two added, the third consignment's
                            // number is computed with offset 2, so numbers within one manifest do
                            // not repeat.
                            manifestWizardPage6.consignmentDetails.number.Text = serv.GetCurrentNumberPlus(newManifest.Account,newManifest.Consignments.Count);
                            // Pushes the generated number into newConsignment.Number at once,
                            // because programmatic Text changes are not written back until focus
                            // leaves the box.
                            manifestWizardPage6.consignmentDetails.number.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        }
                    
                        // An auto number cannot be edited, so focus moves to the lifts spinner;
                        // the else branch re-enables the box for accounts without auto numbering.
                        manifestWizardPage6.consignmentDetails.number.IsEnabled = false;
                        manifestWizardPage6.consignmentDetails.spinLifts.Focus();
                    }
                    else //not autogen number so enable in case coming backwards
                    {
                        manifestWizardPage6.consignmentDetails.number.IsEnabled = true;
                        manifestWizardPage6.consignmentDetails.number.Focus();
                    }

                    // The account's default service is applied only while the consignment has no
                    // service (ID 0), so a choice the user made earlier is not overwritten on
                    // return.
                    if (newManifest.Account.DefaultServiceSurchargeID > 0 && newConsignment.ServiceSurchargeID == 0) //if account has a default service set, and consignment doesn't
                    {
                        foreach (ServiceSurcharge ss in allServiceSurcharges)
                        {
                            if (ss.ServiceSurchargeID == newManifest.Account.DefaultServiceSurchargeID)
                            {                            
                                // The service combo is matched by the surcharge's ServiceStatus
                                // value, and the surcharge view is then refreshed so it lists the
                                // entries for that service.
                                manifestWizardPage6.consignmentDetails.cboService.SelectedIndex = manifestWizardPage6.consignmentDetails.cboService.Items.IndexOf((ServiceStatus)ss.ServiceStatus);
                                CollectionViewSource cvs = ((CollectionViewSource)manifestWizardPage6.consignmentDetails.Resources["cvsSurcharge"]);
                                cvs.View.Refresh();

                                // Setting the ID makes the Next check pass (it needs a non-zero
                                // ServiceSurchargeID), and the object is stored for later use.
                                newConsignment.ServiceSurchargeID = ss.ServiceSurchargeID;
                                newConsignment.ServiceSurcharge = ss;
                                manifestWizardPage6.consignmentDetails.cboSurcharge.IsEnabled = true;
                                // Stops at the first surcharge whose ID matches the account's
                                // default.
                                break;
                            }
                        }
                    }
                    break;
                
                case "ManifestWizardPage7":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ConsignmentDetails.html";
                    // Page 7 binds to the same consignment object, so delivery time details are
                    // stored directly on it.
                    manifestWizardPage7.DataContext = newConsignment;
                    //set focus to spinner, otherwise dropdown next button is disabled because maybe delTime is valid    
                    manifestWizardPage7.timedDelivery.delDate.IsDropDownOpen = true;
                    break;

                case "SpecifyDeliveryDatePage":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ConsignmentDetails.html";
                    // Same pattern as page 7 for day-specific services whose delivery date must be
                    // chosen.
                    specifyDeliveryDatePage.DataContext = newConsignment;
                    specifyDeliveryDatePage.timedDelivery.delDate.IsDropDownOpen = true;
                    break;

                case "ManifestWizardPage7a":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ConsignmentDetails.html";

                    // The BIN contact defaults to the delivery contact only when it is still
                    // empty, so an edited BIN contact survives going back and forth.
                    if (string.IsNullOrEmpty(newConsignment.BINContact) && !string.IsNullOrEmpty(newConsignment.Delivery.Contact))
                        newConsignment.BINContact = newConsignment.Delivery.Contact;

                    manifestWizardPage7a.DataContext = newConsignment;
                    break;

                case "ManifestWizardPage8":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ReviewandaddConsignments.html";
                    
                     //now allow partial loading
                    _mainLauncherForm.savePartialManifests.Visibility = Visibility.Visible;
                    
                    // The review header copies the account and trailer values shown on pages 1 and
                    // 2.
                    manifestWizardPage8.accountCode.Text = manifestWizardPage1.accountCode.Text;
                    manifestWizardPage8.accountName.Text = manifestWizardPage1.accountName.Text;

                    // SelectedDate.Value expects a receipt date. EnableNextPage does not let page
                    // 2 be left without Receipt set, so this holds on the normal route.
                    manifestWizardPage8.receiptDate.Text = manifestWizardPage2.receiptDate.SelectedDate.Value.ToShortDateString();
                    manifestWizardPage8.trailerID.Text = manifestWizardPage2.trailerID.Text;

                    // Both branches below bind this view source to the manifest's consignments;
                    // the first one adds the current consignment first.
                    CollectionViewSource cvsManifest = ((CollectionViewSource) manifestWizardPage8.Resources["ManifestViewSource"]);
                    _mainLauncherForm.collectionAddress.Visibility = Visibility.Hidden;

                    //if new consignment is valid, and not already added, add to manifest
                    if (!newConsignment.IsAdded && Consignment.ValidConsignment(newManifest,newConsignment,true,true))
                    {
                        // IsAdded stops the same consignment from being added twice when the
                        // review page is loaded again, for example after coming back from the
                        // preview page.
                        newConsignment.IsAdded = true;
                        newManifest.Consignments.Add(newConsignment);
                        cvsManifest.Source = newManifest.Consignments;
                    }
                    else
                        cvsManifest.Source = newManifest.Consignments;


                    // Refresh is needed because the grid may not pick up changes to consignments
                    // it already displays.
                    manifestWizardPage8.userControl.dataGridConsignments.Items.Refresh();

                    if (manifestWizardPage8.userControl.dataGridConsignments.Items.Count > 0)
                    {
                        // The last row is selected and scrolled into view so the consignment just
                        // added is visible. With 3 rows, SelectedIndex becomes 2, and the current
                        // cell moves to column 0 of that row.
                        manifestWizardPage8.userControl.dataGridConsignments.SelectedIndex = manifestWizardPage8.userControl.dataGridConsignments.Items.Count - 1;
                        object selectedConsignment = manifestWizardPage8.userControl.dataGridConsignments.Items[manifestWizardPage8.userControl.dataGridConsignments.SelectedIndex];
                        DataGridColumn column = manifestWizardPage8.userControl.dataGridConsignments.Columns[0];

                        manifestWizardPage8.userControl.dataGridConsignments.ScrollIntoView(selectedConsignment, column);
                        manifestWizardPage8.userControl.dataGridConsignments.CurrentCell = new DataGridCellInfo(selectedConsignment, column);
                    }

                    // Add Consignment is shown only on the review page; EnableAddConsignment
                    // enables it only while this page is loaded.
                    _mainLauncherForm.consignmentAdminButtons.addConsignment.Visibility = Visibility.Visible;
                    // Any earlier preview document is deleted on returning here. The preview or
                    // finish step then creates a new one that includes changes made on this page.
                    CleanUpReportHelper();
                    break;
               
                case "ReportPreviewPage":
                    //now disable partial loading for finish step
                    _mainLauncherForm.savePartialManifests.Visibility = Visibility.Hidden;
                    // Both controls are hidden so the manifest cannot be changed while its preview
                    // is shown.
                    _mainLauncherForm.consignmentAdminButtons.addConsignment.Visibility = Visibility.Hidden;
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ReportPreview.html";      

                    // Creates the document for the preview. Invalid consignments are removed from
                    // the manifest at this point, before the user sees it.
                    reportPreviewHelper();
                    // If reportPreviewHelper removed every consignment or the document failed, no
                    // file was written and fileSaved is empty after CleanUpReportHelper, so there
                    // is nothing to show.
                    if (!string.IsNullOrEmpty(fileSaved))
                    {
                        // fileSaved holds a full file path, so it forms an absolute file URI that
                        // the preview control can open.
                        Uri toOpen = new Uri(fileSaved); 
                        reportPreviewPage.reportPreview.Navigate(toOpen);
                    }

                    break;
            }
        }       

        /// <summary>
        /// handles checking whether we should enable the Next button
        /// </summary>
        /// <param name="e"></param>
        public void EnableNextPage(CanExecuteRoutedEventArgs e)
        {
            // Each page has its own rules while the review page is not loaded. On the review page,
            // Next is allowed only when it would add a consignment or open the preview.
            if (!manifestWizardPage8.IsLoaded)
            {
                if (manifestWizardPage1.IsLoaded)
                {
                    // Next is allowed once an account has been picked; the code text box gets its
                    // value from the selected account.
                    if (!string.IsNullOrEmpty(manifestWizardPage1.accountCode.Text))
                    {
                        e.CanExecute = true;
                    }

                }
                else if (manifestWizardPage2.IsLoaded)
                {
                    //find out how many characters in receipt
                    if (manifestWizardPage2.trailerID.Text.Length < 6)
                    {
                        // Trailer IDs shorter than 6 characters block Next: "ABC12" has 5
                        // characters and fails, "ABC123" goes on to the checks below.
                        e.CanExecute = false;
                    }
                    else if (manifestWizardPage2.trailerID.Text.Length > 5)
                    {
                        // Only the "Manifest already exists." and "20 characters max." errors on
                        // the trailer ID block Next; other messages on that binding do not. The
                        // receipt date must also have no binding error and Receipt must have a
                        // value.
                        if ((manifestWizardPage2.trailerID.GetBindingExpression(TextBox.TextProperty).ValidationErrors == null ||
                                    (!manifestWizardPage2.trailerID.GetBindingExpression(TextBox.TextProperty).ValidationErrors.Any(er => er.ErrorContent.ToString().Contains("Manifest already exists.")) &&
                                   !manifestWizardPage2.trailerID.GetBindingExpression(TextBox.TextProperty).ValidationErrors.Any(er => er.ErrorContent.ToString() == "20 characters max."))) &&
                                   !manifestWizardPage2.receiptDate.GetBindingExpression(DatePicker.SelectedDateProperty).HasError && ((Manifest)manifestWizardPage2.DataContext).Receipt.HasValue)
                        {
                            e.CanExecute = true;
                        }
                        else
                        { e.CanExecute = false; }
                    }
                }
                else if (manifestWizardPage4_UseSearchFacility.IsLoaded)
                {
                    //if not with error, or using account address
                    if (!manifestWizardPage4_UseSearchFacility.addresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError || _mainLauncherForm.collectionAddress.useAccountAddress.IsChecked == true)
                    {
                        // Next is allowed when the postcode is valid, or whenever the account
                        // address route is chosen, whatever the postcode shows.
                        e.CanExecute = true;
                    }
                }
                else if (manifestWizardPage4_UseAccountAddress.IsLoaded)
                {
                    //if not with error, or using account address
                    if (!manifestWizardPage4_UseAccountAddress.addresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError || _mainLauncherForm.collectionAddress.useAccountAddress.IsChecked == true)
                    {
                        e.CanExecute = true;
                    }
                }
                else if (manifestWizardPage5.IsLoaded)
                {
                    // The delivery page needs only a postcode without a validation error; other
                    // address fields are not checked here.
                    if (!manifestWizardPage5.addresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError)
                    {
                        e.CanExecute = true;
                    }
                }
                else if (palletDetailsPage.IsLoaded)
                {
                    // Reads the grid's default view, which is the same view next_Helper uses to
                    // commit a new pallet.
                    var view = System.Windows.Data.CollectionViewSource.GetDefaultView(palletDetailsPage.palletDetailsUserControl.dataGridPalletDetails.ItemsSource) as ListCollectionView;
                    // True when all six pallet entry fields are free of validation errors; this
                    // matters only in Add Mode.
                    bool addToConsignment = !palletDetailsPage.quantity.GetBindingExpression(UpDownBase<int?>.ValueProperty).HasError &&
                                            !palletDetailsPage.weight.GetBindingExpression(UpDownBase<int?>.ValueProperty).HasError &&
                                            !palletDetailsPage.loadingMetre.GetBindingExpression(UpDownBase<decimal?>.ValueProperty).HasError &&
                                            !palletDetailsPage.height.GetBindingExpression(UpDownBase<decimal?>.ValueProperty).HasError &&
                                            !palletDetailsPage.length.GetBindingExpression(UpDownBase<decimal?>.ValueProperty).HasError &&
                                            !palletDetailsPage.width.GetBindingExpression(UpDownBase<decimal?>.ValueProperty).HasError;

                    // In consignment-entry mode at least one pallet must exist and the totals must
                    // be valid.
                    if (!palletDetailsPage.lblTotalPalletLifts.GetBindingExpression(ContentControl.ContentProperty).HasError && !palletDetailsPage.lblTotalWeight.GetBindingExpression(ContentControl.ContentProperty).HasError && view.Count > 0 && palletDetailsPage.rbAddMode.IsChecked != true)
                    {
                        // Next also waits while a grid row is being edited, so an uncommitted edit
                        // cannot be taken forward.
                        e.CanExecute = palletCanExecute(view) && palletDetailsPage.palletDetailsUserControl.IsEditingRow == false;
                    }
                    else if (addToConsignment && palletDetailsPage.rbAddMode.IsChecked == true && palletDetailsPage.rbAddMode.IsEnabled)
                    {
                        // In Add Mode an empty grid can pass: palletCanExecute returns true for no
                        // pallets, so Next then means "add this pallet" and needs only valid entry
                        // fields.
                        e.CanExecute = palletCanExecute(view) && palletDetailsPage.palletDetailsUserControl.IsEditingRow == false;
                    }
                }
                else if (manifestWizardPage6.IsLoaded)
                {
                    // Starts false so every error check below has to pass; the final e.CanExecute
                    // is set in both branches.
                    bool canExec = false;

                    // With distributor setting 0 the consignment's lifts count is entered on the
                    // spinner and must be non-zero.
                    if (Settings.Default.PalletDistributor == 0) //spinLifts for consignment
                    {
                        canExec = !manifestWizardPage6.consignmentDetails.number.GetBindingExpression(TextBox.TextProperty).HasError &&
                                    !manifestWizardPage6.consignmentDetails.spinLifts.GetBindingExpression(UpDownBase<int?>.ValueProperty).HasError &&
                                    !manifestWizardPage6.consignmentDetails.spinWeight.GetBindingExpression(UpDownBase<int?>.ValueProperty).HasError &&
                                    !manifestWizardPage6.consignmentDetails.total.GetBindingExpression(TextBlock.TextProperty).HasError && newConsignment.ServiceSurchargeID != 0;


                        // The total must parse as a non-zero integer; for example "0" blocks Next,
                        // as does an empty number box or a lifts or weight value of 0.
                        if (canExec && !string.IsNullOrEmpty(manifestWizardPage6.consignmentDetails.number.Text) && ((manifestWizardPage6.consignmentDetails.spinLifts).Value != 0 && manifestWizardPage6.consignmentDetails.spinWeight.Value != 0) && int.Parse(manifestWizardPage6.consignmentDetails.total.Text) != 0)
                        {
                            e.CanExecute = true;
                        }
                        else
                        {
                            e.CanExecute = false;
                        }
                    }
                    else
                    {
                        // Other distributor settings have no lifts check and instead require a
                        // pallet type selection (SelectedIndex above -1).
                        canExec = !manifestWizardPage6.consignmentDetails.number.GetBindingExpression(TextBox.TextProperty).HasError &&
                                    !manifestWizardPage6.consignmentDetails.spinWeight.GetBindingExpression(UpDownBase<int?>.ValueProperty).HasError &&
                                    !manifestWizardPage6.consignmentDetails.total.GetBindingExpression(TextBlock.TextProperty).HasError && newConsignment.ServiceSurchargeID != 0;


                        // The same number, weight and total rules as the other branch apply, with
                        // the pallet type in place of lifts.
                        if (canExec && !string.IsNullOrEmpty(manifestWizardPage6.consignmentDetails.number.Text) && (manifestWizardPage6.consignmentDetails.cboPalletType.SelectedIndex > -1) && manifestWizardPage6.consignmentDetails.spinWeight.Value != 0 && int.Parse(manifestWizardPage6.consignmentDetails.total.Text) != 0)
                        {
                            e.CanExecute = true;
                        }
                        else
                        {
                            e.CanExecute = false;
                        }
                    }

                }
                else if (manifestWizardPage7.IsLoaded)
                {
                    // The delivery time must have more than 3 characters, so "9:30" passes and
                    // "930" does not; a customer reference is also required.
                    if (manifestWizardPage7.timedDelivery.errorProvider.Validate() &&
                        !manifestWizardPage7.timedDelivery.delDate.GetBindingExpression(DatePicker.SelectedDateProperty).HasError &&
                        manifestWizardPage7.timedDelivery.delTime.Text.Length > 3 &&
                        !string.IsNullOrEmpty(manifestWizardPage7.timedDelivery.custReference.Text))
                        
                    {
                        e.CanExecute = true;
                    }
                }
                else if (manifestWizardPage7a.IsLoaded)
                {
                    // BIN requests need both a reference and a contact, besides passing the
                    // control's own validation.
                    if( manifestWizardPage7a.binRequest.errorProvider.Validate() &&
                        !string.IsNullOrEmpty(manifestWizardPage7a.binRequest.bINReference.Text) &&
                        !string.IsNullOrEmpty(manifestWizardPage7a.binRequest.bINContact.Text))                        
                    {
                        e.CanExecute = true;
                    }
                }
                else if (specifyDeliveryDatePage.IsLoaded)
                {                    
                    // The delivery date page needs only a valid date; no time or reference is
                    // needed.
                    if (specifyDeliveryDatePage.timedDelivery.errorProvider.Validate() &&
                        !specifyDeliveryDatePage.timedDelivery.delDate.GetBindingExpression(DatePicker.SelectedDateProperty).HasError)
                    {
                        e.CanExecute = true;
                    }
                }
            }
            else if (_mainLauncherForm.consignmentAdminButtons.addConsignment.IsChecked == true || Settings.Default.PreviewReports)
            {
                // On the review page, Next stays enabled when it will add a consignment (Add
                // Consignment checked) or open the preview (preview on).
                e.CanExecute = true;
            }
            else
            {
                // Otherwise the review page has no next step; Finish takes over.
                e.CanExecute = false;
            }

        }

        //determine where to navigate to
        public void next_Helper(bool _canGoForward)
        {
            // The checks run in order and the first loaded page wins. Pages 7 and 7a have no
            // branch of their own, so from them control reaches GoForward or the final navigation
            // to the review page.
            if (manifestWizardPage1.IsLoaded)
            {
                // The collection route starts from the account's UseAsCollectionAddress flag. When
                // that is false, the search facility option is checked instead.
                _mainLauncherForm.collectionAddress.useAccountAddress.IsChecked = ((Account)manifestWizardPage1.dataGridAccounts.SelectedItem).UseAsCollectionAddress;

                if (_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked == false)
                {
                    _mainLauncherForm.collectionAddress.useSearchFacility.IsChecked = true;
                }

                _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage2);               
            }
            else if (manifestWizardPage2.IsLoaded)
            {
                // Page 2 hands off to the helper that sets up and opens the collection-address
                // page for the chosen route.
                collection_AddressHelper();
            }
            else if (manifestWizardPage4_UseSearchFacility.IsLoaded)
            {
                // Leaving the search page with the search route chosen and a valid postcode makes
                // the bound address the consignment's collection address.
                if (_mainLauncherForm.collectionAddress.useSearchFacility.IsChecked == true && !manifestWizardPage4_UseSearchFacility.addresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError)
                {
                    Address tmpAddress = manifestWizardPage4_UseSearchFacility.addresses.DataContext as Address;

                    // Only addresses with changes are saved, so moving on with an unchanged
                    // address makes no database call.
                    if(tmpAddress.HasChanges)
                    {
                        AddressService addr = new AddressService(true);
                        addr.Save(tmpAddress);
                    }

                    //we are on local data in order to move forward        
                    newConsignment.Collection = tmpAddress;
                    // Page 5 sets up newConsignment.Delivery when it loads, so nothing else needs
                    // passing here.
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage5);
                }
                else if (_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked == true)
                {
                    //if accountAddress was wrong and we've chosen to go back and use the search facility
                    //reset the checkbox to false so we load the account search facility
                    CollectionAddressWizardPage.manifestWizardPage4_CheckBox(_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked.Value, manifestWizardPage4_UseAccountAddress, newManifest, newConsignment);
                    // The user switched to the account route while on the search page: the
                    // account-address instance is set up again from the checked option and shown.
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage4_UseAccountAddress);
                }
            }
            else if (manifestWizardPage4_UseAccountAddress.IsLoaded && _mainLauncherForm.collectionAddress.useSearchFacility.IsChecked == true)
            {
                //if accountAddress was wrong and we've chosen to go back and use the search facility
                //reset the checkbox to false so we load the account search facility
                CollectionAddressWizardPage.manifestWizardPage4_CheckBox(_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked.Value, manifestWizardPage4_UseSearchFacility, newManifest, newConsignment);
                // The opposite switch: from the account-address page to the search facility, the
                // search instance is set up and shown instead.
                _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage4_UseSearchFacility);
            }
            else if (manifestWizardPage4_UseAccountAddress.IsLoaded && _mainLauncherForm.collectionAddress.useSearchFacility.IsChecked != true)
            {
                // The account route: the bound address, saved first if it changed, becomes the
                // consignment's collection address.
                Address tmpAddress = manifestWizardPage4_UseAccountAddress.addresses.DataContext as Address;

                if (tmpAddress.HasChanges)
                {
                    AddressService addr = new AddressService(true);
                    addr.Save(tmpAddress);
                }
                    //we are on account data in order to move forward
                    newConsignment.Collection = tmpAddress;
                    // This assignment follows the save, so the consignment keeps the saved address
                    // object.
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage5);              
            }
            else if (manifestWizardPage5.IsLoaded)
            {
                // The delivery address is already newConsignment.Delivery, bound when page 5
                // loaded, so only saving is needed.
                Address tmpAddress = manifestWizardPage5.addresses.DataContext as Address;

                if (tmpAddress.HasChanges)
                {
                    AddressService addr = new AddressService(true);
                    addr.Save(tmpAddress);
                }
                    

                // With pallet definitions the route goes through the pallet page before page 6;
                // without them pallet data is entered on page 6.
                if (Settings.Default.UsePalletDefinitions)
                {
                    _mainLauncherForm.FrmManifest.Navigate(palletDetailsPage);
                }
                else
                {
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage6);
                }
            }
            else if (palletDetailsPage.IsLoaded)
            {
                // In consignment-entry mode any pallet left half-entered is dropped before moving
                // to page 6.
                if (palletDetailsPage.rbAddMode.IsChecked == false)
                {
                    removePalletHelper();
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage6);
                }
                else
                {
                    // In Add Mode, Next adds a pallet and stays on this page instead of
                    // navigating.
                    var view = System.Windows.Data.CollectionViewSource.GetDefaultView(palletDetailsPage.palletDetailsUserControl.dataGridPalletDetails.ItemsSource) as ListCollectionView;
                    // The pending row's HasChanges and IsNew flags are cleared before CommitNew.
                    // Without this, the next removePalletHelper call would discard it as an
                    // unfinished pallet.
                    if(view.IsAddingNew)
                    {
                        Pallet p = (Pallet)view.CurrentAddItem;
                        p.HasChanges = false;
                        p.IsNew = false;
                        view.CommitNew();
                        // The view is refreshed after the commit so the grid shows the committed
                        // row, and the current item's HasChanges is cleared too.
                        view.Refresh();

                        if (view.CurrentItem != null && ((Pallet)view.CurrentItem).HasChanges)
                        {
                            ((Pallet)view.CurrentItem).HasChanges = false;
                        }

                        // A new empty pallet is then started for the next entry, the same call
                        // used when Add Mode starts on page load.
                        palletDetailsPage.palletDetailsUserControl.AddPallet((Consignment)palletDetailsPage.DataContext);
                    }
                    else
                    {
                        // With no pending row in the view, a new pallet is simply started.
                        palletDetailsPage.palletDetailsUserControl.AddPallet((Consignment)palletDetailsPage.DataContext);
                    }
                    
                    // Consignment entry becomes selectable once a pallet has been added.
                    palletDetailsPage.rbConsignmentEntry.IsEnabled = true;
                    // Totals are recalculated after every added pallet, and the Next check in
                    // consignment-entry mode depends on them.
                    palletDetailsPage.updateConsignmentTotals();
                }
            }
            else if (manifestWizardPage6.IsLoaded)
            {
                // The selected surcharge may mark a service as time- or day-specific even when its
                // ID is not one of the fixed ServiceType values.
                ServiceSurcharge ss = null;
                ss = manifestWizardPage6.consignmentDetails.cboSurcharge.SelectedItem as ServiceSurcharge;
                
                // The order of checks sets priority: time-specific first, then day-specific with
                // SpecifyDelDate on, then a BIN request under distributor setting 0, else straight
                // to review. A time-specific service therefore never reaches the BIN page from
                // here.
                if ((newConsignment.ServiceSurchargeID == (int)ServiceType.TimeSpecific) || (newConsignment.ServiceSurchargeID == (int)ServiceType.TimeSpecificGuaranteed) || (ss != null && ss.TimeSpecific))
                {                   
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage7);                  
                }
                else if((newConsignment.ServiceSurchargeID == (int)ServiceType.DaySpecific || newConsignment.ServiceSurchargeID == (int)ServiceType.DaySpecificGuaranteed || (ss != null && ss.DaySpecific)) && newConsignment.SpecifyDelDate == true)
                {
                    // Day-specific services go to the date page only when the consignment asks for
                    // a specific delivery date.
                    _mainLauncherForm.FrmManifest.Navigate(specifyDeliveryDatePage);
                }
                else if (manifestWizardPage6.consignmentDetails.bINRequest.IsChecked == true && Settings.Default.PalletDistributor == 0)
                {
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage7a);
                }
                else
                {
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage8);
                }
            }
            else if (specifyDeliveryDatePage.IsLoaded)
            {
                // After the delivery date page the same BIN rule applies as on page 6.
                if (manifestWizardPage6.consignmentDetails.bINRequest.IsChecked == true && Settings.Default.PalletDistributor == 0)
                {
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage7a);
                }
                else
                {
                    _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage8);
                }                
            }
            else if (manifestWizardPage8.IsLoaded && _mainLauncherForm.consignmentAdminButtons.addConsignment.IsChecked == true)
            {
                // On the review page with Add Consignment checked, Next starts another consignment
                // instead of moving forward.
                addConsignment();
            }
            else if (manifestWizardPage8.IsLoaded && Settings.Default.PreviewReports == true)
            {
                // With preview on, Next from the review page opens the preview; loading it creates
                // the document.
                _mainLauncherForm.FrmManifest.Navigate(reportPreviewPage);                
            }
            else if (_canGoForward)
            {
                // GoForward returns to a page the user went back from, keeping the history in
                // order.
                _mainLauncherForm.FrmManifest.GoForward();
            }
            else
            {
                // Any other case, including pages 7 and 7a, ends on the review page, where loading
                // adds the consignment.
                _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage8);
            }
        }
     
        //helper to do correct movement based on collection address option checked
        private void collection_AddressHelper()
        {
            // Both routes set up and show the account-address page instance. The bool passed to
            // manifestWizardPage4_CheckBox comes from whichever option is checked; Value expects
            // that option to be set, as page 1's Next and addConsignment ensure.
            if (_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked.Value)
            {
                CollectionAddressWizardPage.manifestWizardPage4_CheckBox(_mainLauncherForm.collectionAddress.useAccountAddress.IsChecked.Value, manifestWizardPage4_UseAccountAddress, newManifest, newConsignment);
                _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage4_UseAccountAddress);
            }
            else
            {
                CollectionAddressWizardPage.manifestWizardPage4_CheckBox(_mainLauncherForm.collectionAddress.useSearchFacility.IsChecked.Value, manifestWizardPage4_UseAccountAddress, newManifest, newConsignment);
                _mainLauncherForm.FrmManifest.Navigate(manifestWizardPage4_UseAccountAddress);
            }
        }

        //handles adding a new consignment
        private void addConsignment()
        {
            // The address controls are unbound first, so they drop the previous consignment's
            // addresses before the next route binds fresh ones.
            manifestWizardPage4_UseSearchFacility.addresses.DataContext = null;
            manifestWizardPage5.addresses.DataContext = null;
            // The previous consignment stays in newManifest.Consignments, since page 8 added it;
            // only the controller's working reference is replaced.
            newConsignment = new Consignment { HideInitialErrors = Settings.Default.HideInitialErrors };

            newConsignment.Collection = new Address();
            newConsignment.Delivery = new Address();
            // The hub number is copied from the account again, because page 2, which normally sets
            // it, is not revisited.
            newConsignment.HubNumber = newManifest.Account.HubNumber;

            // With pallet definitions the new consignment's pallet entry starts in Add Mode.
            if (Settings.Default.UsePalletDefinitions)
            {
                palletDetailsPage.rbAddMode.IsChecked = true;
            }            

            // All back entries are removed, so Back cannot return to pages showing the previous
            // consignment's data. The loop runs until CanGoBack is false.
            while (_mainLauncherForm.FrmManifest.NavigationService.CanGoBack)
            {
                _mainLauncherForm.FrmManifest.NavigationService.RemoveBackEntry();
            }

            //setting use account button based on what the account defaults are.
            // setting via the dropdown doesn't fire checkchanged event in wizard main form so
            if (((Account)manifestWizardPage1.dataGridAccounts.SelectedItem).UseAsCollectionAddress)
                _mainLauncherForm.collectionAddress.useAccountAddress.IsChecked = true;
            else
                _mainLauncherForm.collectionAddress.useSearchFacility.IsChecked = true;
            

            // All three address pages go back to local postcode search for the new consignment.
            manifestWizardPage4_UseSearchFacility.addresses.postcodeSearch.IsChecked = true;
            manifestWizardPage4_UseSearchFacility.addresses.localdata.IsChecked = true;

            manifestWizardPage4_UseAccountAddress.addresses.postcodeSearch.IsChecked = true;
            manifestWizardPage4_UseAccountAddress.addresses.localdata.IsChecked = true;

            manifestWizardPage5.addresses.postcodeSearch.IsChecked = true;
            manifestWizardPage5.addresses.localdata.IsChecked = true;

            // The new consignment begins at the collection-address page, skipping the account and
            // receipt pages.
            collection_AddressHelper();
        }

        #region addConsignment
        //handles enabling the add consignment button in Page 8 when on collection address, releases control when process is done.
        public void EnableAddConsignment(CanExecuteRoutedEventArgs e)
        {
            // Add Consignment is enabled only on the review page. Elsewhere CanExecute is left as
            // it is and the button is dimmed to 0.3 opacity.
            if (manifestWizardPage8.IsLoaded)
            {
                e.CanExecute = true;
                _mainLauncherForm.consignmentAdminButtons.addConsignment.Opacity = 1;
            }
            else
            {
                _mainLauncherForm.consignmentAdminButtons.addConsignment.Opacity = 0.3;
            }
        }
        #endregion

        #region report printing

        /// <summary>
        /// cleans up the html file created for Report preview.
        /// </summary>
        public void CleanUpReportHelper()
        {
            // The path is cleared only when the file existed and was deleted; if the file is
            // already gone, fileSaved keeps its old value.
            if (!string.IsNullOrEmpty(fileSaved))
            {
                if (File.Exists(fileSaved))
                {
                    try
                    {
                        File.Delete(fileSaved);
                        fileSaved = string.Empty;
                        // Clearing the preview source stops the preview control from pointing at
                        // the deleted file.
                        reportPreviewPage.reportPreview.Source = null;
                    }
                    catch(Exception ex)
                    {
                        throw new NotImplementedException(ex.Message, ex.InnerException);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Palletdetails Page

        //helper to control the Next button
        private bool palletCanExecute(ListCollectionView view)
        {
            // An empty view returns true, which lets Add Mode go ahead before any pallet exists.
            bool toReturn = true;

            foreach (Pallet p in view)
            {
                // A pallet fails if its quantity, weight, length or width is 0, if WeightError
                // returns a message, or if its length is less than its width. For example Length
                // 80 with Width 120 fails, and Length 120 with Width 80 passes.
                if (p.Quantity == 0 || p.Weight == 0 || p.Length == 0 || p.Width == 0 || !string.IsNullOrEmpty(Consignment.WeightError(Convert.ToInt32(p.Weight), p.Quantity, p.Full, p.Half, p.Quarter, Settings.Default.HideInitialErrors)) || (p.Length < p.Width))
                {
                    toReturn = false;
                    // The first failing pallet ends the scan; one bad pallet is enough to disable
                    // Next.
                    break;
                }
            }

            return toReturn;
        }


        //helper to remove new pallet
        private void removePalletHelper()
        {
            // Creating the collection here lets callers bind to Pallets right after this call
            // without a null check.
            if (newConsignment.Pallets == null)
                newConsignment.Pallets = new ObservableCollection<Pallet>();

            //remove existing in progress
            foreach (Pallet pp in newConsignment.Pallets.ToList())
            {
                // Only pallets still marked IsNew are removed. Pallets committed in next_Helper
                // had IsNew cleared, so they survive; the loop runs over a copy because it removes
                // items.
                if (pp.IsNew)
                {
                    newConsignment.Pallets.Remove(pp);
                }
            }
        }  
        #endregion

        #region testing
        //testing switch.  target each individual wizardpage for controller setup code
        private static bool testMode;

        #endregion
    }
}
