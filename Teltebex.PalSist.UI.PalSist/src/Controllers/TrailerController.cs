/*
 * Records a trailer's arrival against a manifest that is not yet completed. An account is chosen,
 * then its manifest, whose consignments are added, edited or deleted before the trailer is marked
 * complete; a receipt document is then made and the manifest is saved. The main form's frame moves
 * between pages built once in the constructor: pageLoad_Completed rebinds each page as it loads,
 * and the Enable methods answer CanExecute for the routed commands. The manifest is read from page
 * 3's DataContext, so anything that uses it needs page 3 loaded first. The consignment field links
 * page 3's commands to page 4, and fileSaved links the preview, the finish and the clean up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.UI.PalSist.Forms;
using Teltebex.PalSist.UI.PalSist.Forms.TrailerArrivesWizard;
using Teltebex.PalSist.UI.PalSist.Properties;
using Xceed.Wpf.Toolkit.Primitives;

namespace Teltebex.PalSist.UI.PalSist.Controllers
{
    /// <summary>
    /// The trailer arrives wizard: the account (page 1) and the manifest (page 2) of the trailer
    /// that arrived, its consignments (page 3), each added or edited on page 4, the totals when
    /// the trailer is completed (page 5), then the report preview and the save.
    /// </summary>
    public class TrailerController
    {
        //stores form reference        
        MainLauncherForm _mainLauncherForm;

        public ReportPreviewPage reportPreviewPage;

        //stores the current saved document location
        string fileSaved;

        /// <summary>
        /// The constructor sets the help page for the whole wizard, and each page load then
        /// replaces it with that page's help.
        /// </summary>
        public string HelpFileToDisplay;

        /// <summary>
        /// The pages are built once and reused, so a page keeps its bindings and grid selection
        /// when the user goes back to it.
        /// </summary>
        public TrailerArrivesWizardPage1 trailerArrivesWizardPage1;
        public TrailerArrivesWizardPage2 trailerArrivesWizardPage2;
        public TrailerArrivesWizardPage3 trailerArrivesWizardPage3;
        public TrailerArrivesWizardPage4 trailerArrivesWizardPage4;
        public TrailerArrivesWizardPage5 trailerArrivesWizardPage5;

        // The consignment on page 4: a new one, or the one chosen on page 3.
        private Consignment consignment;

        /// <summary>
        /// Loaded once in the constructor, this list feeds page 4's surcharge choices and fills in
        /// consignments' missing ServiceSurcharge before a receipt is made.
        /// </summary>
        private ObservableCollection<ServiceSurcharge> allServiceSurcharges;

        public TrailerController(MainLauncherForm mainLauncherForm)
        {
            _mainLauncherForm = mainLauncherForm;

            trailerArrivesWizardPage1 = new TrailerArrivesWizardPage1();
            trailerArrivesWizardPage2 = new TrailerArrivesWizardPage2();
            trailerArrivesWizardPage3 = new TrailerArrivesWizardPage3();
            trailerArrivesWizardPage4 = new TrailerArrivesWizardPage4();
            trailerArrivesWizardPage5 = new TrailerArrivesWizardPage5();
            reportPreviewPage = new ReportPreviewPage();

            // Only accounts with a manifest whose trailer is still to arrive are offered.
            CollectionViewSource accounts = (CollectionViewSource)trailerArrivesWizardPage1.Resources["AccountViewSource"];
            accounts.Source = new AccountService(true).GetAccountsWithUnCompletedManifests();

            CountryService countryService = new CountryService(true);
            // The same country list is loaded into both address controls of page 4, through two
            // calls on one service.
            trailerArrivesWizardPage4.collectionAddress.cboCountryList.ItemsSource = countryService.GetCountry();
            trailerArrivesWizardPage4.deliveryAddress.cboCountryList.ItemsSource = countryService.GetCountry();

            allServiceSurcharges = new ServiceSurchargeService(true).GetServiceSurcharges(false);
            ((CollectionViewSource)trailerArrivesWizardPage4.consignmentDetails.Resources["cvsSurcharge"]).Source = allServiceSurcharges;

            // The setting decides whether partial saving is enabled, and pageLoad_Completed then
            // shows the button only on page 3.
            _mainLauncherForm.savePartialManifests.IsEnabled = Settings.Default.Wiz2EnablePartialManifestSaving;
            HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?TrailerArrives.html";
        }

        /// <summary>
        /// This is null until page 3 has been loaded with a manifest chosen on page 2, and it
        /// changes whenever page 3 is rebound to another selection.
        /// </summary>
        private Manifest manifest
        {
            get { return trailerArrivesWizardPage3.DataContext as Manifest; }
        }

        #region pages
        public void pageLoad_Completed(Page loadedPage)
        {
            // Runs after each page loads: the title shows the page's Title, the consignment
            // buttons appear only on page 3, and the collection address choice appears only on
            // page 4.
            _mainLauncherForm.Title = "Trailer Arrives Wizard - " + loadedPage.Title;
            bool onConsignments = loadedPage == trailerArrivesWizardPage3;
            Visibility consignmentButtons = onConsignments ? Visibility.Visible : Visibility.Collapsed;
            _mainLauncherForm.consignmentAdminButtons.addTrailerConsignment.Visibility = consignmentButtons;
            _mainLauncherForm.consignmentAdminButtons.editTrailerConsignment.Visibility = consignmentButtons;
            _mainLauncherForm.consignmentAdminButtons.deleteTrailerConsignment.Visibility = consignmentButtons;
            _mainLauncherForm.consignmentAdminButtons.deleteManifest.Visibility = consignmentButtons;
            _mainLauncherForm.consignmentAdminButtons.completedTrailer.Visibility = consignmentButtons;
            _mainLauncherForm.collectionAddress.Visibility = loadedPage == trailerArrivesWizardPage4 ? Visibility.Visible : Visibility.Collapsed;
            // Unlike the Collapsed buttons above, Hidden keeps the button's layout space when it
            // is not shown.
            _mainLauncherForm.savePartialManifests.Visibility = onConsignments ? Visibility.Visible : Visibility.Hidden;

            switch (loadedPage.GetType().Name)
            {
                case "TrailerArrivesWizardPage1":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?SelectAccount.html";
                    break;

                case "TrailerArrivesWizardPage2":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?SelectManifest.html";
                    Account account = (Account)trailerArrivesWizardPage1.dataGridAccounts.SelectedItem;
                    // Reloading only when the chosen account differs keeps page 2's manifest list
                    // and selection when the user goes back and forward; choosing another account
                    // reloads that account's uncompleted manifests.
                    if (trailerArrivesWizardPage2.DataContext != account)
                    {
                        trailerArrivesWizardPage2.DataContext = account;
                        CollectionViewSource manifests = (CollectionViewSource)trailerArrivesWizardPage2.Resources["manifestsViewSource"];
                        manifests.Source = new ManifestService(true).GetUnCompletedManifests(account);
                    }
                    break;

                case "TrailerArrivesWizardPage3":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?TrailerConsignments.html";
                    Manifest selected = (Manifest)trailerArrivesWizardPage2.dataGridManifests.SelectedItem;
                    // Rebinding only for a different manifest means consignments added or marked
                    // deleted on the current one survive a trip back to page 2 and forward again.
                    if (trailerArrivesWizardPage3.DataContext != selected)
                    {
                        trailerArrivesWizardPage3.DataContext = selected;
                        ((CollectionViewSource)trailerArrivesWizardPage3.Resources["consignmentsViewSource"]).Source = selected.Consignments;
                    }
                    totalsHelper(trailerArrivesWizardPage3.totalConsignments, trailerArrivesWizardPage3.totalPallets);
                    // Any receipt made for an earlier preview is deleted on the return to the
                    // consignments, so a later preview or finish makes a new one from the edited
                    // manifest.
                    CleanUpReportHelper();
                    break;

                case "TrailerArrivesWizardPage4":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ConsignmentDetails.html";
                    // The consignment set by AddConsignment or EditConsignment is bound to every
                    // part of the page; for an edit this is the grid's own object, so changes go
                    // straight into the manifest.
                    trailerArrivesWizardPage4.consignmentDetails.DataContext = consignment;
                    trailerArrivesWizardPage4.timedDelivery.DataContext = consignment;
                    trailerArrivesWizardPage4.binRequest.DataContext = consignment;
                    addressHelper(trailerArrivesWizardPage4.deliveryAddress, consignment.Delivery, AddressType.Delivery);
                    addressHelper(trailerArrivesWizardPage4.collectionAddress, consignment.Collection, AddressType.CollectionAddress);
                    // The number can be typed only for an unsaved consignment (ID 0) whose account
                    // does not generate numbers. For example, a new consignment on an account with
                    // AutoGenNumber false gets an editable field, while any saved consignment is
                    // locked.
                    trailerArrivesWizardPage4.consignmentDetails.number.IsEnabled = consignment.ConsignmentID == 0 && !manifest.Account.AutoGenNumber;
                    break;

                case "TrailerArrivesWizardPage5":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?TrailerCompleted.html";
                    totalsHelper(trailerArrivesWizardPage5.totalConsignments, trailerArrivesWizardPage5.totalPallets);
                    break;

                case "ReportPreviewPage":
                    HelpFileToDisplay = @"http://www.help.example/help/PalSistHelp.html?ReportPreview.html";
                    reportPreviewHelper();
                    // Shows the receipt just made; if none was made, the browser is left as it is.
                    if (!string.IsNullOrEmpty(fileSaved))
                        reportPreviewPage.reportPreview.Navigate(new Uri(fileSaved));
                    break;
            }
        }

        /// <summary>
        /// Page 3 has no case here, so Next is off on that page and the trailer moves on through
        /// TrailerCompleted instead; pages 1 and 2 need a selection in their grid.
        /// </summary>
        public void EnableNextPage(CanExecuteRoutedEventArgs e)
        {
            if (trailerArrivesWizardPage1.IsLoaded)
                e.CanExecute = trailerArrivesWizardPage1.dataGridAccounts.SelectedItem != null;
            else if (trailerArrivesWizardPage2.IsLoaded)
                e.CanExecute = trailerArrivesWizardPage2.dataGridManifests.SelectedItem != null;
            else if (trailerArrivesWizardPage4.IsLoaded)
            {
                // The same checks as the manifest wizard's consignment page; the first control
                // error, or else what the consignment lacks, is shown.
                var details = trailerArrivesWizardPage4.consignmentDetails;
                var bindings = new List<BindingExpression> { details.number.GetBindingExpression(TextBox.TextProperty),
                                                             details.spinWeight.GetBindingExpression(UpDownBase<int?>.ValueProperty),
                                                             details.total.GetBindingExpression(TextBlock.TextProperty) };
                // The lifts spinner is checked only when the PalletDistributor setting is 0.
                if (Settings.Default.PalletDistributor == 0)
                    bindings.Add(details.spinLifts.GetBindingExpression(UpDownBase<int?>.ValueProperty));
                // Null bindings are skipped, and only the first binding in error is reported, in
                // the order number, weight, total, lifts.
                BindingExpression error = bindings.FirstOrDefault(b => b != null && b.HasError);
                // Both the consignment's own rules and the controls must pass; the last argument
                // is true only for an unsaved consignment (ID 0).
                e.CanExecute = Consignment.ValidConsignment(manifest, consignment, true, consignment.ConsignmentID == 0) && error == null;
                // The message is set again on every CanExecute query, so it follows each edit on
                // page 4.
                _mainLauncherForm.wizardButtons.errorDetails.Text = error != null ? error.ValidationError.ErrorContent.ToString() : Consignment.UIMessage;
            }
            else if (trailerArrivesWizardPage5.IsLoaded)
                e.CanExecute = Settings.Default.Wiz2PreviewReports;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// The wizard's pages move on by explicit navigation, because page 4 must return to page 3
        /// rather than go on. The frame's own forward history is used only on other pages, and only
        /// when _canGoForward is true.
        /// </summary>
        public void next_Helper(bool _canGoForward)
        {
            if (trailerArrivesWizardPage1.IsLoaded)
            {
                _mainLauncherForm.FrmManifest.Navigate(trailerArrivesWizardPage2);
            }
            else if (trailerArrivesWizardPage2.IsLoaded)
            {
                _mainLauncherForm.FrmManifest.Navigate(trailerArrivesWizardPage3);
            }
            else if (trailerArrivesWizardPage4.IsLoaded)
            {
                // Edited addresses are saved as the manifest wizard saves them.
                foreach (Address address in new[] { consignment.Collection, consignment.Delivery })
                {
                    // Only addresses with changes are saved; an unedited address is not written.
                    if (address.HasChanges)
                        new AddressService(true).Save(address);
                }

                // A new consignment joins the manifest once it is complete.
                if (!manifest.Consignments.Contains(consignment))
                {
                    // IsAdded is set as the consignment is added, so from then on it counts as
                    // part of the manifest, as an edited one does.
                    consignment.IsAdded = true;
                    manifest.Consignments.Add(consignment);
                }
                _mainLauncherForm.FrmManifest.Navigate(trailerArrivesWizardPage3);
            }
            else if (trailerArrivesWizardPage5.IsLoaded)
            {
                // Page 5 reaches this branch only when previews are enabled, because Next is
                // disabled there otherwise.
                _mainLauncherForm.FrmManifest.Navigate(reportPreviewPage);
            }
            else if (_canGoForward)
            {
                _mainLauncherForm.FrmManifest.GoForward();
            }
        }
        #endregion

        #region consignments
        public void EnableAddConsignment(CanExecuteRoutedEventArgs e)
        {
            // Off page 3, CanExecute is left as the event's default, which is false.
            if (trailerArrivesWizardPage3.IsLoaded)
                e.CanExecute = true;
        }

        /// <summary>
        /// Starts a new consignment of the manifest on page 4, with the account's hub number,
        /// insurance and, when it generates them, the next consignment number.
        /// </summary>
        public void AddConsignment()
        {
            // IsAdded stays false until Next on page 4 adds the consignment to
            // manifest.Consignments; until then the manifest does not hold it.
            consignment = new Consignment { HideInitialErrors = Settings.Default.HideInitialErrors, IsAdded = false };
            consignment.Manifest = manifest;
            consignment.ManifestID = manifest.ManifestID;
            consignment.HubNumber = manifest.Account.HubNumber;
            consignment.InsCover = manifest.Account.Insurance;
            consignment.Collection = new Address();
            consignment.Delivery = new Address();
            if (manifest.Account.AutoGenNumber)
                consignment.Number = new ManifestService(true).GetCurrentNumberPlus(manifest.Account, manifest.Consignments.Count(c => c.ConsignmentID == 0));
            // The two choices are set as opposites from the account's setting, and when the
            // account address is used the collection address is filled at once.
            _mainLauncherForm.collectionAddress.useAccountAddress.IsChecked = manifest.Account.UseAsCollectionAddress;
            _mainLauncherForm.collectionAddress.useSearchFacility.IsChecked = !manifest.Account.UseAsCollectionAddress;
            if (manifest.Account.UseAsCollectionAddress)
                UseAccountAddress();
            _mainLauncherForm.FrmManifest.Navigate(trailerArrivesWizardPage4);
        }

        public void EnableEditConsignment(CanExecuteRoutedEventArgs e)
        {
            // Edit and Delete stay off when nothing is selected or the selected row is not a
            // Consignment.
            e.CanExecute = trailerArrivesWizardPage3.IsLoaded && trailerArrivesWizardPage3.userControl.dataGridConsignments.SelectedItem is Consignment;
        }

        public void EditConsignment()
        {
            consignment = (Consignment)trailerArrivesWizardPage3.userControl.dataGridConsignments.SelectedItem;
            // The consignment's Manifest is set, as AddConsignment does, to the manifest of page
            // 3.
            consignment.Manifest = manifest;
            // It is in the manifest, so its number is not checked as a new one's.
            consignment.IsAdded = true;
            _mainLauncherForm.FrmManifest.Navigate(trailerArrivesWizardPage4);
        }

        public void EnableDeleteConsignment(CanExecuteRoutedEventArgs e)
        {
            EnableEditConsignment(e);
        }

        /// <summary>
        /// Marks the chosen consignment deleted; the manifest's save records it.
        /// </summary>
        public void DeleteConsignment()
        {
            Consignment selected = (Consignment)trailerArrivesWizardPage3.userControl.dataGridConsignments.SelectedItem;
            // The consignment is marked only on an answer of true; false or null leaves it
            // unchanged.
            if (MessageBoxHelper.YesNo(_mainLauncherForm, "Do you want to delete consignment " + selected.Number + "?") == true)
            {
                selected.IsDeleted = true;
                // The grid's default view is refreshed so its rows are evaluated again after the
                // flag changes, and the totals are recomputed without the deleted consignment.
                CollectionViewSource.GetDefaultView(trailerArrivesWizardPage3.userControl.dataGridConsignments.ItemsSource).Refresh();
                totalsHelper(trailerArrivesWizardPage3.totalConsignments, trailerArrivesWizardPage3.totalPallets);
            }
        }

        public void EnableDeleteManifest(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = trailerArrivesWizardPage3.IsLoaded && manifest != null;
        }

        /// <summary>
        /// Marks the manifest deleted, saves it and goes back to the start page.
        /// </summary>
        public void DeleteManifest()
        {
            if (MessageBoxHelper.YesNo(_mainLauncherForm, "Do you want to delete the manifest of trailer " + manifest.TrailerID + "?") == true)
            {
                manifest.IsDeleted = true;
                // The manifest is saved at once with IsDeleted set, while deleted consignments
                // wait for the finish's save; the save's result is kept in
                // MainLauncherForm.saveCount.
                MainLauncherForm.saveCount = new ManifestService(true).Save(manifest);
                _mainLauncherForm.FrmManifest.Navigate(_mainLauncherForm.startPage);
            }
        }

        public void EnableTrailerCompleted(CanExecuteRoutedEventArgs e)
        {
            // At least one consignment must not be marked deleted, so a manifest whose
            // consignments are all deleted cannot be completed.
            e.CanExecute = trailerArrivesWizardPage3.IsLoaded && manifest != null && manifest.Consignments.Any(c => !c.IsDeleted);
        }

        /// <summary>
        /// The trailer is complete when every live consignment is: then its totals are shown.
        /// </summary>
        public void trailerCompletedCheck()
        {
            // Deleted consignments are ignored, and every other one must pass the checks with both
            // flags false.
            var incomplete = manifest.Consignments.Where(c => !c.IsDeleted && !Consignment.ValidConsignment(manifest, c, false, false)).ToList();
            if (incomplete.Any())
            {
                // Lists the numbers of the failing consignments, for example "Consignments
                // incomplete: 12, 15", and stays on page 3.
                MessageBoxHelper.ShowOk(_mainLauncherForm, "Consignments incomplete: " + string.Join(", ", incomplete.Select(c => c.Number)), MessageBoxType.Warning);
                return;
            }
            // Completed is set only in memory here; the save in FinishPage writes it.
            manifest.Completed = true;
            _mainLauncherForm.FrmManifest.Navigate(trailerArrivesWizardPage5);
        }

        /// <summary>
        /// Drops consignments added in this wizard that were never completed.
        /// </summary>
        public void RemoveIncompleteAddedConsignments()
        {
            // Does nothing when no manifest has been chosen.
            if (manifest == null)
                return;
            // Only unsaved consignments (ID 0) that fail the checks are removed; the ToList copy
            // lets the loop remove items from the same collection it filtered.
            foreach (Consignment added in manifest.Consignments.Where(c => c.ConsignmentID == 0 && !Consignment.ValidConsignment(manifest, c, false, false)).ToList())
                manifest.Consignments.Remove(added);
        }

        /// <summary>
        /// True when the manifest has a live consignment that is complete, so a partial save has
        /// something to keep.
        /// </summary>
        public bool CheckForCompletedConsignments()
        {
            // Deleted consignments are not counted, and the result is false when no manifest has
            // been chosen.
            return manifest != null && manifest.Consignments.Any(c => !c.IsDeleted && Consignment.ValidConsignment(manifest, c, false, false));
        }
        #endregion

        #region collection address
        public void EnableUseAccountAddress(CanExecuteRoutedEventArgs e)
        {
            // Both address commands are available only on page 4.
            e.CanExecute = trailerArrivesWizardPage4.IsLoaded;
        }

        public void EnableUseSearchFacility(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = trailerArrivesWizardPage4.IsLoaded;
        }

        /// <summary>
        /// Collects from the account's own address.
        /// </summary>
        public void UseAccountAddress()
        {
            // The account's stored address replaces the collection address as a whole; if the
            // account has none, the current collection address is kept.
            Address accountAddress = new AddressService(true).GetAddress(manifest.AccountID, AddressType.AccountAddress);
            if (accountAddress != null)
            {
                consignment.Collection = accountAddress;
                // Rebinding locks the fields when the returned address has the AccountAddress
                // type.
                addressHelper(trailerArrivesWizardPage4.collectionAddress, consignment.Collection, AddressType.CollectionAddress);
            }
        }

        /// <summary>
        /// Collects from an address entered for this consignment.
        /// </summary>
        public void UseSearchFacility()
        {
            // A fresh address replaces only a missing collection address or the account's own, so
            // an address already typed for this consignment is kept.
            if (consignment.Collection == null || consignment.Collection.AddressType == (short)AddressType.AccountAddress)
            {
                consignment.Collection = new Address();
                addressHelper(trailerArrivesWizardPage4.collectionAddress, consignment.Collection, AddressType.CollectionAddress);
            }
        }

        private void addressHelper(UserControls.AddressConfig addresses, Address address, AddressType addressType)
        {
            // A new address (ID 0) is given the manifest's account and the given type, while a
            // stored one keeps its own. For example, a saved account address stays AccountAddress
            // even when it fills the collection slot.
            if (address.AddressID == 0)
            {
                address.AccountID = manifest.AccountID;
                address.AddressType = (short)addressType;
            }
            addresses.Account = manifest.Account;
            addresses.AddressType = addressType;
            // The Tag is "NoChange" only while the DataContext is swapped and null afterwards, so
            // anything that reads the Tag sees it only during the rebind.
            addresses.cboCountryList.Tag = "NoChange";
            addresses.DataContext = address;
            addresses.cboCountryList.Tag = null;

            // Page 4 has no search: its addresses are typed and edited as AccountsPage's Edit
            // opens them, except the account's own address, which stays locked.
            bool edit = address.AddressType != (short)AddressType.AccountAddress;
            // For example, a new collection address (type CollectionAddress) opens for full edit
            // with postcode and contact enabled, while the account's own address is shown with all
            // three locked.
            if (edit)
                addresses.addressFullEdit();
            else
                addresses.addressCancelEdit();
            addresses.postcode.IsEnabled = edit;
            addresses.EditContact(edit);
        }
        #endregion

        #region finish
        public void EnableFinishPage(CanExecuteRoutedEventArgs e)
        {
            // Finish is offered on the preview page, or on page 5 when previews are off; otherwise
            // Next covers page 5.
            e.CanExecute = reportPreviewPage.IsLoaded || (trailerArrivesWizardPage5.IsLoaded && !Settings.Default.Wiz2PreviewReports);
            // The button is collapsed whenever Finish cannot run, so it appears only on those
            // pages.
            _mainLauncherForm.wizardButtons.finish.Visibility = e.CanExecute ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Saves the completed manifest with its receipt document, then closes or goes back to
        /// the start page.
        /// </summary>
        public void FinishPage()
        {
            // Without previews no receipt has been made yet, so one is made here before the save.
            if (!Settings.Default.Wiz2PreviewReports)
                reportPreviewHelper();

            // The manifest is not saved when no receipt file exists, so a failed document leaves
            // nothing written.
            if (string.IsNullOrEmpty(fileSaved))
            {
                MessageBoxHelper.ShowOk(_mainLauncherForm, "Document error." + Environment.NewLine + " file not saved", MessageBoxType.Warning);
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            MainLauncherForm.saveCount = new ManifestService(true).Save(manifest);
            Mouse.OverrideCursor = null;

            // The path is copied so the queued message keeps it even if fileSaved changes before
            // the message runs. BeginInvoke queues the message, so the rest of FinishPage runs
            // first.
            string saved = fileSaved;
            // The message shortens the path to its root and file name; for example,
            // C:\Docs\Rcpt\a.html is shown as C:\...\a.html.
            _mainLauncherForm.Dispatcher.BeginInvoke(new Action(() =>
                MessageBoxHelper.ShowOk(_mainLauncherForm, "Document: " + System.IO.Path.GetPathRoot(saved) + "...\\" +
                                        System.IO.Path.GetFileName(saved) + Environment.NewLine + "saved.", MessageBoxType.Information, 5000)));

            // When the setting asks to close when finished, the main form is hidden rather than
            // closed.
            if (Settings.Default.Wiz2ClosePalSistWhenFinished)
                _mainLauncherForm.Visibility = Visibility.Hidden;
            else
                _mainLauncherForm.FrmManifest.Navigate(_mainLauncherForm.startPage);
        }

        private void reportPreviewHelper()
        {
            // Consignments without a ServiceSurcharge get one by ID from the list loaded in the
            // constructor. No match leaves it null, and a duplicate ID makes SingleOrDefault
            // throw.
            foreach (var c in manifest.Consignments.Where(c => c.ServiceSurcharge == null))
                c.ServiceSurcharge = allServiceSurcharges.SingleOrDefault(s => s.ServiceSurchargeID == c.ServiceSurchargeID);

            Mouse.OverrideCursor = Cursors.Wait;
            // The receipt is made from the whole manifest, and its path is kept in fileSaved for
            // the preview, the finish and CleanUpReportHelper.
            fileSaved = new EmailService().CreateInboundReceipt(manifest, false, Settings.Default.LogoEmail, Settings.Default.TrailerReceiptText);
            Mouse.OverrideCursor = null;
        }

        private void totalsHelper(TextBlock totalConsignments, TextBlock totalPallets)
        {
            // Deleted consignments are left out of both totals. For example, three consignments
            // with Total 4, 2 and 5, the last marked deleted, give "Consignments: 2" and "Pallets:
            // 6".
            var live = manifest.Consignments.Where(c => !c.IsDeleted).ToList();
            totalConsignments.Text = "Consignments: " + live.Count;
            totalPallets.Text = "Pallets: " + live.Sum(c => c.Total);
        }
        #endregion

        #region report printing

        /// <summary>
        /// cleans up the html file created for Report preview.
        /// </summary>
        public void CleanUpReportHelper()
        {
            // A file is deleted only if it exists; fileSaved is then emptied and the browser
            // unloaded, so nothing still shows the removed file.
            if (!string.IsNullOrEmpty(fileSaved) && File.Exists(fileSaved))
            {
                File.Delete(fileSaved);
                fileSaved = string.Empty;
                reportPreviewPage.reportPreview.Source = null;
            }
        }
        #endregion
    }
}
