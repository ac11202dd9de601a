/*
 * Code-behind for a WPF page where the user browses, adds, edits, soft-deletes, saves and reverts
 * accounts. Each account also has account, collection and delivery addresses, and each kind has
 * its own tab. The constructor binds the shared PalSistCommands to handlers that switch on
 * accountTabs.SelectedIndex, so one Add, Edit, Delete, Top, Previous, Next or Bottom command acts
 * on the accounts grid or on one of the three address grids, depending on the open tab.
 * Page_Loaded attaches to the hosting MainLauncherForm and fetches the CollectionViewSource
 * resources the handlers share; filter callbacks split an account's addresses into the three views
 * by AddressType. ChangesDetected and the flags formHasChanges, revertingChanges and editMode
 * decide which commands are enabled. Both save_Helper and cmdRevert_Executed end in
 * newPalSistContext, which reloads every account and puts the selections back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.UI.PalSist.Properties;
using Teltebex.PalSist.UI.PalSist.Commands;
using System.Windows.Input;
using Teltebex.PalSist.Data.DataAccess;
using Teltebex.PalSist.UI.PalSist.Converters;
using Teltebex.PalSist.UI.PalSist.CustomClasses;
using Teltebex.PalSist.UI.PalSist.UserControls;
using Teltebex.PalSist.UI.PalSist.Validation;
using System.Text.RegularExpressions;

namespace Teltebex.PalSist.UI.PalSist.Forms.CombinedWizard
{
    /// <summary>
    /// Interaction logic for AccountsPage.xaml
    /// </summary>
    public partial class AccountsPage : Page
    {
        #region Fields

        /// <summary>
        /// View source for the accounts grid, read from the page resources in Page_Loaded and
        /// therefore null before the page first loads; newPalSistContext replaces its Source on
        /// every save and revert.
        /// </summary>
        private CollectionViewSource accountsViewSource;
        /// <summary>
        /// The three address view sources are also fetched in Page_Loaded; the navigation
        /// CanExecute handlers test them for null because WPF can query commands before that has
        /// happened.
        /// </summary>
        private CollectionViewSource accountAddressesViewSource;
        private CollectionViewSource accountCollectionAddressesViewSource;
        private CollectionViewSource accountDeliveryAddressesViewSource;
        /// <summary>
        /// Latched change marker: ChangesDetected sets it to true and only Page_Loaded, save_Helper
        /// and newPalSistContext set it back to false; while it is true,
        /// dataGridAccounts_SelectionChanged leaves the address views alone.
        /// </summary>
        public bool formHasChanges;
        /// <summary>
        /// True only while cmdRevert_Executed runs, which makes ChangesDetected report no changes
        /// during the revert.
        /// </summary>
        private bool revertingChanges;
        /// <summary>
        /// Hosting window found in Page_Loaded; dialogs and focus moves to the wizard buttons use
        /// it, so it is null until the page has loaded.
        /// </summary>
        private MainLauncherForm mainLauncherForm;
        /// <summary>
        /// Static, so the value is shared by every AccountsPage instance; cmdEdit_Executed sets it
        /// and addressDisable clears it, and it blocks Edit and the address-tab Add while an
        /// address is being edited.
        /// </summary>
        private static bool editMode;
        /// <summary>
        /// Every service surcharge, loaded once in the constructor; the cvsSurcharge view filters
        /// this list by the service chosen in cboService instead of fetching again.
        /// </summary>
        private ObservableCollection<ServiceSurcharge> allServiceSurcharges;

        #endregion

        #region Constructor

        /// <summary>
        /// Registers a CommandBinding for each of the nine PalSistCommands handled here and gives
        /// the AccountProvider resource its PalSistContext. It puts the three address editors into
        /// contact-only mode with searching hidden, hooks the grids inside the address user
        /// controls, and loads the surcharges. Any exception goes to ErrorEmail.SendError, and
        /// every setup step after the one that failed is skipped, so the page can be left partly
        /// initialised.
        /// </summary>
        public AccountsPage()
        {
            InitializeComponent();

            try
            {
                #region CommandBinding Execution Bindings List

                //Window Command Bindings
                CommandBinding cmdbindingAdd = new CommandBinding(PalSistCommands.Add);
                // Each binding pairs an Executed handler with a CanExecute handler; WPF re-queries
                // CanExecute as focus and input change, which is how the toolbar buttons follow
                // the open tab and ChangesDetected.
                cmdbindingAdd.Executed += new ExecutedRoutedEventHandler(cmdAdd_Executed);
                cmdbindingAdd.CanExecute += new CanExecuteRoutedEventHandler(cmdAdd_CanExecute);
                CommandBindings.Add(cmdbindingAdd);

                CommandBinding cmdbindingEdit = new CommandBinding(PalSistCommands.Edit);
                cmdbindingEdit.Executed += new ExecutedRoutedEventHandler(cmdEdit_Executed);
                cmdbindingEdit.CanExecute += new CanExecuteRoutedEventHandler(cmdEdit_CanExecute);
                CommandBindings.Add(cmdbindingEdit);

                CommandBinding cmdbindingRevert = new CommandBinding(PalSistCommands.Revert);
                cmdbindingRevert.Executed += new ExecutedRoutedEventHandler(cmdRevert_Executed);
                cmdbindingRevert.CanExecute += new CanExecuteRoutedEventHandler(cmdRevert_CanExecute);
                CommandBindings.Add(cmdbindingRevert);

                CommandBinding cmdbindingSave = new CommandBinding(PalSistCommands.Save);
                cmdbindingSave.Executed += new ExecutedRoutedEventHandler(cmdSave_Executed);
                cmdbindingSave.CanExecute += new CanExecuteRoutedEventHandler(cmdSave_CanExecute);
                CommandBindings.Add(cmdbindingSave);

                CommandBinding cmdbindingDelete = new CommandBinding(PalSistCommands.Delete);
                cmdbindingDelete.Executed += new ExecutedRoutedEventHandler(cmdDelete_Executed);
                cmdbindingDelete.CanExecute += new CanExecuteRoutedEventHandler(cmdDelete_CanExecute);
                CommandBindings.Add(cmdbindingDelete);

                CommandBinding cmdbindingTop = new CommandBinding(PalSistCommands.Top);
                cmdbindingTop.Executed += new ExecutedRoutedEventHandler(cmdTop_Executed);
                cmdbindingTop.CanExecute += new CanExecuteRoutedEventHandler(cmdTop_CanExecute);
                CommandBindings.Add(cmdbindingTop);

                CommandBinding cmdbindingNext = new CommandBinding(PalSistCommands.Next);
                cmdbindingNext.Executed += new ExecutedRoutedEventHandler(cmdNext_Executed);
                cmdbindingNext.CanExecute += new CanExecuteRoutedEventHandler(cmdNext_CanExecute);
                CommandBindings.Add(cmdbindingNext);

                CommandBinding cmdbindingPrevious = new CommandBinding(PalSistCommands.Previous);
                cmdbindingPrevious.Executed += new ExecutedRoutedEventHandler(cmdPrevious_Executed);
                cmdbindingPrevious.CanExecute += new CanExecuteRoutedEventHandler(cmdPrevious_CanExecute);
                CommandBindings.Add(cmdbindingPrevious);

                CommandBinding cmdbindingBottom = new CommandBinding(PalSistCommands.Bottom);
                cmdbindingBottom.Executed += new ExecutedRoutedEventHandler(cmdBottom_Executed);
                cmdbindingBottom.CanExecute += new CanExecuteRoutedEventHandler(cmdBottom_CanExecute);
                CommandBindings.Add(cmdbindingBottom);

                #endregion

                #region Load ObjectDataProvider

                // AccountProvider is an ObjectDataProvider in the page resources; the new
                // PalSistContext is added to its ConstructorParameters, so the provider passes it
                // to the constructor of the object it creates.
                ObjectDataProvider accountOdp = (ObjectDataProvider)Resources["AccountProvider"];
                PalSistContext palSistContext = new PalSistContext();
                accountOdp.ConstructorParameters.Add(palSistContext);

                #endregion

                #region Intialise address controls

                #region account addresses

                // All three editors first get DisableSearch. The blocks below then turn contact
                // editing on, disable both search-mode options and hide the search panel.
                // addAddress_Helper switches these options back on when a new address is entered.
                accountAddresses.DisableSearch();

                #endregion

                #region collection addresses

                collectionAddresses.DisableSearch();

                #endregion

                #region delivery addresses

                deliveryAddresses.DisableSearch();

                #endregion


                #region account addresses

                accountAddresses.EditContact(true);
                accountAddresses.postcodeSearch.IsEnabled = false;
                accountAddresses.streetSearch.IsEnabled = false;
                accountAddresses.HideSearch();

                #endregion

                #region delivery addresses

                deliveryAddresses.EditContact(true);
                deliveryAddresses.postcodeSearch.IsEnabled = false;
                deliveryAddresses.streetSearch.IsEnabled = false;
                deliveryAddresses.HideSearch();

                #endregion

                #region collection addresses

                collectionAddresses.EditContact(true);
                collectionAddresses.postcodeSearch.IsEnabled = false;
                collectionAddresses.streetSearch.IsEnabled = false;
                collectionAddresses.HideSearch();

                #endregion

                #endregion

                #region account address related event wiring

                // The address grids are user controls, so SelectionChanged and PreviewKeyDown are
                // attached here to the inner dataGridAddresses element that actually raises them.
                dataGridAccountAddresses.dataGridAddresses.SelectionChanged += new SelectionChangedEventHandler(dataGridAccountAddresses_SelectionChanged);
                dataGridAccountAddresses.dataGridAddresses.PreviewKeyDown += new KeyEventHandler(dataGridAccountAddresses_PreviewKeyDown);

                #endregion

                #region collection address related event wiring

                dataGridCollectionAddresses.dataGridAddresses.SelectionChanged += new SelectionChangedEventHandler(dataGridCollectionAddresses_SelectionChanged);
                dataGridCollectionAddresses.dataGridAddresses.PreviewKeyDown += new KeyEventHandler(dataGridCollectionAddresses_PreviewKeyDown);

                #endregion

                #region delivery address related event wiring

                dataGridDeliveryAddresses.dataGridAddresses.SelectionChanged += new SelectionChangedEventHandler(dataGridDeliveryAddresses_SelectionChanged);
                dataGridDeliveryAddresses.dataGridAddresses.PreviewKeyDown += new KeyEventHandler(dataGridDeliveryAddresses_PreviewKeyDown);
                #endregion

                #region Misc

                revertingChanges = false;

                #endregion

                // cvsSurcharge shows allServiceSurcharges through cvsSurcharge_Filter, which keeps
                // only the surcharges whose ServiceStatus equals the item selected in cboService.
                CollectionViewSource cvsSurcharges = (CollectionViewSource)Resources["cvsSurcharge"];
                ServiceSurchargeService serviceSurchargeService = new ServiceSurchargeService(true);
                allServiceSurcharges = serviceSurchargeService.GetServiceSurcharges(false);
                cvsSurcharges.Source = allServiceSurcharges;

            }
            catch (Exception ex)
            {
                // Passed to ErrorEmail.SendError and swallowed, so the page still opens after a
                // failure here.
                ErrorEmail.SendError(ex);
            }
        }
        #endregion

        #region CommandBinding CanExecute and Execution Methods


        /// <summary>
        /// Edit is never available on tab 0. On tabs 1 to 3 it needs a current account, no address
        /// of that account still unsaved (AddressID 0) and editMode not yet set; tabs 2 and 3 also
        /// need at least one row in their grid. Any other tab index, such as 4, matches no case and
        /// keeps the default false.
        /// </summary>
        private void cmdEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ListCollectionView accountView = CollectionViewSource.GetDefaultView(dataGridAccounts.ItemsSource) as ListCollectionView;
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    e.CanExecute = false;
                    break;

                case 1:
                    e.CanExecute = (accountsViewSource.View.CurrentItem != null) && !((Account)dataGridAccounts.SelectedItem).
                        Addresses.Any(a => a.AddressID == 0) && !editMode;
                    break;

                case 2:
                    e.CanExecute = (accountsViewSource.View.CurrentItem != null) && !((Account)dataGridAccounts.SelectedItem).
                        Addresses.Any(a => a.AddressID == 0) && !editMode && (dataGridCollectionAddresses.dataGridAddresses.Items.Count > 0);
                    break;

                case 3:
                    e.CanExecute = (accountsViewSource.View.CurrentItem != null) && !((Account)dataGridAccounts.SelectedItem).
                        Addresses.Any(a => a.AddressID == 0) && !editMode && (dataGridDeliveryAddresses.dataGridAddresses.Items.Count > 0);
                    break;
            }
        }

        /// <summary>
        /// Switches the open tab's address editor to full editing and sets the static editMode.
        /// That flag enables Revert and disables Edit and the address-tab Add until addressDisable
        /// clears it. Only the account-address editor also has its postcode box enabled here; tab 0
        /// and other indexes do nothing.
        /// </summary>
        private void cmdEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 1:
                    accountAddresses.addressFullEdit();
                    accountAddresses.postcode.IsEnabled = true;
                    editMode = true;
                    break;

                case 2:
                    collectionAddresses.addressFullEdit();
                    editMode = true;
                    break;

                case 3:
                    deliveryAddresses.addressFullEdit();
                    editMode = true;
                    break;
            }
        }

        /// <summary>
        /// Delete is offered on the accounts grid and on the collection and delivery grids, never
        /// on tab 1, so account addresses cannot be deleted from this page. The grid must have
        /// rows, and Delete stays off while ChangesDetected reports unsaved work, so a delete never
        /// runs on top of a pending edit.
        /// </summary>
        private void cmdDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    e.CanExecute = (dataGridAccounts.Items.Count > 0) && !ChangesDetected();
                    break;

                case 2:
                    e.CanExecute = (dataGridCollectionAddresses.dataGridAddresses.Items.Count > 0) && !ChangesDetected();
                    break;

                case 3:
                    e.CanExecute = (dataGridDeliveryAddresses.dataGridAddresses.Items.Count > 0) && !ChangesDetected();
                    break;

                default:
                    e.CanExecute = false;
                    break;
            }
        }

        /// <summary>
        /// A soft delete: after the Yes/No prompt only the IsDeleted flag of the selected account
        /// or address is set, and nothing is passed to AccountService here. account_Filter and the
        /// collection and delivery filters reject IsDeleted items, so the row leaves its grid when
        /// the view is refreshed.
        /// </summary>
        private void cmdDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Account account;
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    if (dataGridAccounts.SelectedIndex != -1)
                    {
                        account = dataGridAccounts.SelectedItem as Account;

                        if (MessageBoxHelper.YesNo(mainLauncherForm, "Do you want to delete the Account?" + System.Environment.NewLine + System.Environment.NewLine +
                            account.Code + " " + account.Name) == true)
                        {
                            account.IsDeleted = true;
                            // Moves keyboard focus back to the first column of the selected row of
                            // the accounts grid, selecting row 0 if nothing is selected.
                            refreshDataGridToolbars(dataGridAccounts, 0);
                        }
                    }
                    break;

                case 2:
                    if (dataGridCollectionAddresses.dataGridAddresses.SelectedIndex != -1)
                    {
                        Address address = (Address)dataGridCollectionAddresses.dataGridAddresses.SelectedItem;

                        if (MessageBoxHelper.YesNo(mainLauncherForm, "Do you want to delete the collection address?" + System.Environment.NewLine + System.Environment.NewLine +
                             address.FullAddress) == true)
                        {
                            address.IsDeleted = true;
                            // Refresh re-runs collectionAddresses_Filter, which now rejects the
                            // flagged address, so the row disappears from the grid.
                            accountCollectionAddressesViewSource.View.Refresh();
                        }

                        // Runs whether or not the user confirmed and puts focus on column 1 of the
                        // collection grid's selected row.
                        refreshDataGridToolbars(dataGridCollectionAddresses.dataGridAddresses, 1);

                    }
                    break;

                case 3:
                    if (dataGridDeliveryAddresses.dataGridAddresses.SelectedIndex != -1)
                    {
                        Address address = (Address)dataGridDeliveryAddresses.dataGridAddresses.SelectedItem;

                        if (MessageBoxHelper.YesNo(mainLauncherForm, "Do you want to delete the delivery address?" + System.Environment.NewLine + System.Environment.NewLine +
                             address.FullAddress) == true)
                        {
                            address.IsDeleted = true;
                            accountDeliveryAddressesViewSource.View.Refresh();
                        }

                        // As with collection addresses, focus returns to the delivery grid even
                        // when the prompt was answered No.
                        refreshDataGridToolbars(dataGridDeliveryAddresses.dataGridAddresses, 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the page's Loaded event. It finds the hosting MainLauncherForm and shows its
        /// save, help, navigation and resize areas, then fetches the four CollectionViewSource
        /// resources into their fields. It also fills the country lists, resets the three address
        /// editors and adjusts labels and visibility for the PalletDistributor setting. Errors go
        /// to ErrorEmail.SendError, and the override cursor is cleared in every case.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Update Display

                //this will get only the parent window using VisualTreeHelpers
                mainLauncherForm = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);
                // With the wizard button panel as its own focus scope, commands raised from those
                // buttons are routed from the element focused in the page's scope. The page's
                // CommandBindings are reached that way, which is why several methods here move
                // focus back into a grid.
                FocusManager.SetIsFocusScope(mainLauncherForm.wizardButtons.LayoutRoot, true);

                #region save buttons

                mainLauncherForm.Title = Title;
                mainLauncherForm.saveButtons.Visibility = Visibility.Visible;

                #endregion

                #region help buttons

                mainLauncherForm.helpButtons.Visibility = Visibility.Visible;

                #endregion

                #region navigation buttons

                mainLauncherForm.navigationButtons.Visibility = Visibility.Visible;

                #endregion

                #region resize Controls
                mainLauncherForm.resizeControl.Visibility = Visibility.Visible;
                #endregion

                #endregion

                // From here on the navigation CanExecute handlers find a non-null
                // accountsViewSource and start enabling commands on tab 0.
                accountsViewSource = (CollectionViewSource)Resources["AccountsViewSource"];

                #region country list binding

                // GetCountry is called once for each combo, so every editor gets the result of its
                // own call as ItemsSource.
                CountryService countryService = new CountryService(true);

                accountAddresses.cboCountryList.ItemsSource = countryService.GetCountry();
                collectionAddresses.cboCountryList.ItemsSource = countryService.GetCountry();
                deliveryAddresses.cboCountryList.ItemsSource = countryService.GetCountry();

                #endregion

                #region address view binding

                accountAddressesViewSource = (CollectionViewSource)Resources["AccountAddressesViewSource"];
                accountCollectionAddressesViewSource = (CollectionViewSource)Resources["AccountCollectionAddressesViewSource"];
                accountDeliveryAddressesViewSource = (CollectionViewSource)Resources["AccountDeliveryAddressesViewSource"];

                #endregion

                #region address controls

                // Puts all three editors into the read-only resting state for whatever their
                // DataContext currently holds.
                addressDisable(accountAddresses);
                addressDisable(collectionAddresses);
                addressDisable(deliveryAddresses);

                #endregion


                #region Form

                // Starts the page with no latched changes, so Save and Revert begin disabled until
                // ChangesDetected finds a changed account or address.
                formHasChanges = false;

                #endregion

                #region Focus

                // Moves focus to the next focusable element after the details tab, so keyboard
                // input starts inside the page.
                detailsTab.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                #endregion

                #region Specific for Pallet Distributor
                    // The TMS API key editor's history-days and server-directory fields are
                    // collapsed in every configuration, not just the PalletDistributor one.
                    tMSAPIKeyEdit.lblDeleteHistoryDays.Visibility = Visibility.Collapsed;
                tMSAPIKeyEdit.lblServerDirectory.Visibility = Visibility.Collapsed;
                tMSAPIKeyEdit.btnServerDirectory.Visibility = Visibility.Collapsed;
                tMSAPIKeyEdit.cbDeleteHistoryDays.Visibility = Visibility.Collapsed;
                tMSAPIKeyEdit.serverDirectory.Visibility = Visibility.Collapsed;

                // When the PalletDistributor setting is 1, the fuel charge and insurance labels
                // are reused for surcharges, and the insurance box and the service combo are
                // hidden. The service is fixed at index 1 and the first matching surcharge is
                // picked. With any other value only cboSurchargeType is hidden.
                if (Settings.Default.PalletDistributor == 1)
                {
                    lblFuelCharge.Content = "Surcharges(s)";
                    lblFuelCharge.ToolTip = "The surcharge(s) percentage excluded from pallet delivery pricing.";

                    lblInsurance.Content = "Surcharge Type";
                    lblInsurance.ToolTip = "Surcharge Type per Tonne." + Environment.NewLine + "Used to calculate total cover for consignment based on consignment weight.";
                    insurance.Visibility = Visibility.Collapsed;

                    cboService.Visibility = Visibility.Collapsed;
                    // The service is set before the surcharge index because cvsSurcharge_Filter
                    // reads cboService.SelectedItem to decide which surcharges cboSurcharge lists.
                    cboService.SelectedIndex = 1;
                    cboSurcharge.SelectedIndex = 0;

                    lblServiceSurcharge.Text = "Service Defaults";
                    cboSurcharge.Tag = "The Service that applies to the selected delivery.";
                    cboSurcharge.Margin = new Thickness(5, -26, 10, 26);
                    grpServiceSurcharge.Margin = new Thickness(0, 5, 5, 46);

                }
                else
                {
                    cboSurchargeType.Visibility = Visibility.Collapsed;
                }




                #endregion
            }
            catch (Exception ex)
            {
                ErrorEmail.SendError(ex);
            }
            finally
            {
                // Clears any override cursor whether loading succeeded or failed.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Save needs a selected account and no validation error on the code and name boxes or on
        /// the postcode and email boxes of all three address editors. The account-address email
        /// must also be non-empty and pODSistEdit.Save_Helper() must return true. Example: with
        /// every field valid but the account email blank, Save stays disabled whatever
        /// ChangesDetected would say.
        /// </summary>
        private void cmdSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dataGridAccounts.SelectedItem != null && !code.GetBindingExpression(TextBox.TextProperty).HasError
                && !name.GetBindingExpression(TextBox.TextProperty).HasError
                && !accountAddresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError
                && !accountAddresses.email.GetBindingExpression(TextBox.TextProperty).HasError &&
                (!string.IsNullOrEmpty(accountAddresses.email.Text)) &&
                 (!collectionAddresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError
                && !collectionAddresses.email.GetBindingExpression(TextBox.TextProperty).HasError &&
                !deliveryAddresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError
                && !deliveryAddresses.email.GetBindingExpression(TextBox.TextProperty).HasError)

                 && pODSistEdit.Save_Helper()

                
                ) 
            {
                // ChangesDetected is reached only after every check above has passed, so this
                // handler latches formHasChanges only for a form that would pass validation; other
                // handlers call it too.
                e.CanExecute = ChangesDetected();
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// If the POD email box has focus, its text is pushed to its source first, and the save
        /// runs only when that value has no validation error. Otherwise the save runs on every tab.
        /// On tab 4 with POD tab 2 open, focus first moves to pODSistSettingsTab so pending
        /// LostFocus updates fire, and the dependent bindings are refreshed before saving.
        /// </summary>
        private void cmdSave_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (pODSistEdit.pODSistEmail.IsFocused)
            {
                pODSistEdit.pODSistEmail.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }

            // Checked a second time after the push, so a focused POD email with an error ends the
            // command here without saving and without moving to the tab-specific branch.
            if (pODSistEdit.pODSistEmail.IsFocused)
            {
                if (!pODSistEdit.pODSistEmail.GetBindingExpression(TextBox.TextProperty).HasError)
                    save_Helper();
            }
            else
            {


                switch (accountTabs.SelectedIndex)
                {
                    default:
                        break;

                    case 4:
                        if (pODSistTabs.SelectedIndex == 2)
                        {
                            //Focus on the POD Sist setting tab before saving so that we trigger the LostFocus event associated with the checkboxes in the POD Sist settings tab 
                            //and grid view.  This is required because WPF does not associate LostFocus events with binding source update.
                            pODSistSettingsTab.Focus();
                            Keyboard.Focus(pODSistSettingsTab);

                            //Update the bindings as the Account bindings is dependant upon child collection entities 
                            //e.g PODSistGenericCollection which has been updated via the above focus change above
                            //This is required for WPF dependancies to work as expected and detect for changes to update the save button.
                            pODSistEdit.Update_Bindings();
                        }
                        break;
                }

                save_Helper();
            }
        }

        /// <summary>
        /// Saves the current account through AccountService.Save and shows the returned account ID
        /// in the saved box. It then clears HasChanges on the account and on each changed address,
        /// and resets formHasChanges so ChangesDetected reports nothing pending. Next it re-enables
        /// the controls that cmdAdd_Executed disabled, commits pending edits and additions in all
        /// four grid views, and reloads through newPalSistContext. It reads
        /// dataGridAccounts.Items.CurrentItem, so a current account must exist; the command path
        /// reaches it only after cmdSave_CanExecute has found a selected one.
        /// </summary>
        public void save_Helper()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            AccountService accountService = new AccountService(true);

            Account account = (Account)dataGridAccounts.Items.CurrentItem;
            int newAccountID = accountService.Save(account);

            // Address flags must be cleared too; otherwise the Addresses check in ChangesDetected
            // would go on reporting changes after the save.
            foreach (Address _address in account.Addresses.Where(f => f.HasChanges))
            {
                _address.HasChanges = false;
            }


            saved.Text = newAccountID.ToString();
            account.HasChanges = false;
            formHasChanges = false;

            dataGridAccounts.IsEnabled = true;
            detailsTab.IsEnabled = true;
            accountAddressesTab.IsEnabled = true;
            deliveryAddressesTab.IsEnabled = true;
            collectionAddressesTab.IsEnabled = true;

            // Commits the pending AddNewItem or edit in each view, including a new account added
            // by cmdAdd_Executed, before newPalSistContext replaces the accounts source.
            saveAddressView_Helper(dataGridAccounts);
            saveAddressView_Helper(dataGridAccountAddresses.dataGridAddresses);
            saveAddressView_Helper(dataGridCollectionAddresses.dataGridAddresses);
            saveAddressView_Helper(dataGridDeliveryAddresses.dataGridAddresses);

            // The reload replaces the in-memory accounts with fresh copies and puts the grids back
            // on the rows that were current.
            newPalSistContext();

            Mouse.OverrideCursor = null;

        }

        /// <summary>
        /// Revert is enabled for a selected account when changes are pending or an address editor
        /// is in edit mode, so an edit started without typing anything can still be backed out.
        /// </summary>
        private void cmdRevert_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (dataGridAccounts.SelectedItem != null)
            {
                e.CanExecute = ChangesDetected() || editMode;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// revertingChanges stays true for the whole sequence, so every ChangesDetected call made
        /// meanwhile returns false. The helpers cancel pending edits and additions, remove rows
        /// whose ID is still 0 and refresh the views. newPalSistContext then loads fresh accounts,
        /// which also drops edits made to saved rows, and clears formHasChanges before the flag is
        /// lowered again.
        /// </summary>
        private void cmdRevert_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            revertingChanges = true;
            cancelAccountView_Helper(dataGridAccounts);
            cancelAddressView_Helper(dataGridAccountAddresses.dataGridAddresses);
            cancelAddressView_Helper(dataGridCollectionAddresses.dataGridAddresses);
            cancelAddressView_Helper(dataGridDeliveryAddresses.dataGridAddresses);
            newPalSistContext();
            revertingChanges = false;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// On tab 0, Add is refused when the current account is flagged deleted, when any account
        /// in the grid's view still has AccountID 0, or when no ListCollectionView is available, so
        /// at most one unsaved account exists at a time. Tab 1 never allows Add, because
        /// cmdAdd_Executed creates the account address together with a new account. Tabs 2 and 3
        /// need a current account, none of whose addresses is unsaved, and no edit in progress.
        /// </summary>
        private void cmdAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ListCollectionView accountView = CollectionViewSource.GetDefaultView(dataGridAccounts.ItemsSource) as ListCollectionView;
            switch (accountTabs.SelectedIndex)
            {
                case 0:

                    if ((accountsViewSource.View.CurrentItem != null) && ((Account)dataGridAccounts.SelectedItem).IsDeleted)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }

                    // The loop runs only when the first check allowed Add. Example: accounts with
                    // IDs 4, 7 and 0 make CanExecute false on the third, because that one has not
                    // been saved yet.
                    if ((accountView != null) && (e.CanExecute))
                    {

                        foreach (var item in accountView)
                        {
                            Account account = (Account)item;
                            if (account.AccountID == 0)
                            {
                                e.CanExecute = false;
                                break;
                            }
                        }
                    }

                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 1:
                    e.CanExecute = false;
                    break;

                case 2:
                    e.CanExecute = (accountsViewSource.View.CurrentItem != null) && !((Account)dataGridAccounts.SelectedItem).Addresses.Any(a => a.AddressID == 0) && !editMode;
                    break;

                case 3:
                    e.CanExecute = (accountsViewSource.View.CurrentItem != null) && !((Account)dataGridAccounts.SelectedItem).Addresses.Any(a => a.AddressID == 0) && !editMode;
                    break;
            }
        }

        /// <summary>
        /// Adds a new account (tab 0) or a new collection or delivery address (tabs 2 and 3) and
        /// locks the other tabs until save or revert. The country combos carry the NoChange tag
        /// during the addition, and it is cleared again at the end whatever the tab.
        /// </summary>
        private void cmdAdd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ListCollectionView accountView = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGridAccounts.ItemsSource);

            Account account = (Account)accountView.CurrentItem;

            accountAddresses.cboCountryList.Tag = "NoChange";
            deliveryAddresses.cboCountryList.Tag = "NoChange";
            collectionAddresses.cboCountryList.Tag = "NoChange";

            switch (accountTabs.SelectedIndex)
            {
                case 0:

                    // While a new account is entered, the accounts grid and the collection and
                    // delivery tabs are disabled; save_Helper and newPalSistContext enable them
                    // again.
                    dataGridAccounts.IsEnabled = false;
                    deliveryAddressesTab.IsEnabled = false;
                    collectionAddressesTab.IsEnabled = false;

                    Account newAccount = new Account();
                    newAccount.HasChanges = true;
                    // AddNewItem leaves the view in adding mode until saveAddressView_Helper
                    // commits it or cancelAccountView_Helper cancels it.
                    accountView.AddNewItem(newAccount);
                    accountsViewSource.View.MoveCurrentTo(newAccount);
                    dataGridAccounts.ScrollIntoView(dataGridAccounts.Items.CurrentItem);

                    // Unless HideInitialErrors is set, the still-empty code and name are pushed to
                    // their source at once, so their validation errors show before the user types.
                    if (!Settings.Default.HideInitialErrors)
                    {
                        code.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        name.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }

                    // The new account's first address gets type 1, the only type
                    // accountAddresses_Filter accepts, and goes in through the account-address
                    // grid's own view.
                    ListCollectionView accountAddressView = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGridAccountAddresses.dataGridAddresses.ItemsSource);
                    Address newAccountAddress = new Address();
                    newAccountAddress.HasChanges = true;
                    newAccountAddress.AddressType = 1;
                    accountAddressView.AddNewItem(newAccountAddress);

                    // Passing false makes addAddress_Helper put focus on the account code box
                    // instead of the postcode key.
                    addAddress_Helper(accountAddresses, AddressType.AccountAddress, newAccount, false);
                    if (!Settings.Default.HideInitialErrors)
                    {
                        // Unless initial errors are hidden, email tracking is switched on in the
                        // validator and the empty email is pushed, so its error shows together
                        // with those of code and name.
                        accountAddresses.emailValidator.EmailTracking = true;
                        accountAddresses.email.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }
                    break;
                case 1:
                    break;

                case 2:
                    // Adding a collection address disables the details, account-address and
                    // delivery tabs and the collection grid itself, so the user stays on the new
                    // row until save or revert enables them again.
                    detailsTab.IsEnabled = false;
                    accountAddressesTab.IsEnabled = false;
                    deliveryAddressesTab.IsEnabled = false;
                    dataGridCollectionAddresses.IsEnabled = false;

                    Address newCollectionAddress = new Address();
                    newCollectionAddress.HasChanges = true;
                    newCollectionAddress.AddressType = 2;
                    // The new address takes the current account's ID and goes straight into
                    // account.Addresses; it shows in the collection grid because
                    // collectionAddresses_Filter accepts type 2 rows not flagged deleted. Its
                    // AddressID stays 0 until saved, which keeps Edit and further Adds disabled.
                    newCollectionAddress.AccountID = account.AccountID;
                    account.Addresses.Add(newCollectionAddress);
                    accountCollectionAddressesViewSource.View.MoveCurrentTo(newCollectionAddress);
                    dataGridCollectionAddresses.dataGridAddresses.ScrollIntoView(dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem);
                    addAddress_Helper(collectionAddresses, AddressType.CollectionAddress, account, true);
                    break;

                case 3:
                    detailsTab.IsEnabled = false;
                    accountAddressesTab.IsEnabled = false;
                    collectionAddressesTab.IsEnabled = false;
                    dataGridDeliveryAddresses.IsEnabled = false;

                    Address newDeliveryAddress = new Address();
                    newDeliveryAddress.HasChanges = true;
                    // Type 3 is the value deliveryAddresses_Filter accepts, so the new row shows
                    // in the delivery grid; the other tabs are locked as for collection addresses.
                    newDeliveryAddress.AddressType = 3;
                    newDeliveryAddress.AccountID = account.AccountID;
                    account.Addresses.Add(newDeliveryAddress);
                    accountDeliveryAddressesViewSource.View.MoveCurrentTo(newDeliveryAddress);
                    dataGridDeliveryAddresses.dataGridAddresses.ScrollIntoView(dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem);
                    addAddress_Helper(deliveryAddresses, AddressType.DeliveryAddress, account, true);
                    break;
            }

            // The NoChange tags are cleared on every path, including tab 1 where nothing is added.
            accountAddresses.cboCountryList.Tag = null;
            deliveryAddresses.cboCountryList.Tag = null;
            collectionAddresses.cboCountryList.Tag = null;
        }

        /// <summary>
        /// Each tab checks its own view source, which is null before Page_Loaded, and refuses to
        /// move while changes are pending. Bottom is allowed unless the current position already
        /// equals the last index. Example: with 5 rows and position 4, 4 != 4 is false; an empty
        /// grid gives -1 != -1, also false. Tab 0 also needs the accounts grid enabled, and it is
        /// disabled while a new account is entered.
        /// </summary>
        private void cmdBottom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    if ((accountsViewSource != null) && (accountsViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountsViewSource.View.CurrentPosition != dataGridAccounts.Items.Count - 1) && dataGridAccounts.IsEnabled);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 1:
                    if ((accountAddressesViewSource != null) && (accountAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = (accountAddressesViewSource.View.CurrentPosition != dataGridAccountAddresses.dataGridAddresses.Items.Count - 1);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 2:
                    if ((accountCollectionAddressesViewSource != null) && (accountCollectionAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = (accountCollectionAddressesViewSource.View.CurrentPosition != dataGridCollectionAddresses.dataGridAddresses.Items.Count - 1);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 3:
                    if ((accountDeliveryAddressesViewSource != null) && (accountDeliveryAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = (accountDeliveryAddressesViewSource.View.CurrentPosition != dataGridDeliveryAddresses.dataGridAddresses.Items.Count - 1);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the open tab's view to its last item and scrolls that grid to its CurrentItem; tab
        /// 0 has no guard before scrolling, while the address tabs check CurrentItem first in the
        /// other navigation handlers.
        /// </summary>
        private void cmdBottom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    accountsViewSource.View.MoveCurrentToLast();
                    dataGridAccounts.ScrollIntoView(dataGridAccounts.Items.CurrentItem);
                    break;

                case 1:
                    accountAddressesViewSource.View.MoveCurrentToLast();
                    dataGridAccountAddresses.dataGridAddresses.ScrollIntoView(dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem);
                    break;

                case 2:
                    accountCollectionAddressesViewSource.View.MoveCurrentToLast();
                    dataGridCollectionAddresses.dataGridAddresses.ScrollIntoView(dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem);
                    break;

                case 3:
                    accountDeliveryAddressesViewSource.View.MoveCurrentToLast();
                    dataGridDeliveryAddresses.dataGridAddresses.ScrollIntoView(dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem);
                    break;
            }
        }

        /// <summary>
        /// Uses &lt; instead of the != in cmdBottom_CanExecute, so a view sitting before its first
        /// row still allows Next. Example: 3 rows at position -1 gives -1 &lt; 2, true; at position
        /// 2, 2 &lt; 2 is false.
        /// </summary>
        private void cmdNext_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    if ((accountsViewSource != null) && (accountsViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountsViewSource.View.CurrentPosition < dataGridAccounts.Items.Count - 1) && dataGridAccounts.IsEnabled);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 1:
                    if ((accountAddressesViewSource != null) && (accountAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = (accountAddressesViewSource.View.CurrentPosition < dataGridAccountAddresses.dataGridAddresses.Items.Count - 1);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 2:
                    if ((accountCollectionAddressesViewSource != null) && (accountCollectionAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = (accountCollectionAddressesViewSource.View.CurrentPosition < dataGridCollectionAddresses.dataGridAddresses.Items.Count - 1);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 3:
                    if ((accountDeliveryAddressesViewSource != null) && (accountDeliveryAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = (accountDeliveryAddressesViewSource.View.CurrentPosition < dataGridDeliveryAddresses.dataGridAddresses.Items.Count - 1);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Moving past the last item leaves CurrentItem null, which is why each branch checks it
        /// before scrolling.
        /// </summary>
        private void cmdNext_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    accountsViewSource.View.MoveCurrentToNext();
                    if (dataGridAccounts.Items.CurrentItem != null)
                    {
                        dataGridAccounts.ScrollIntoView(dataGridAccounts.Items.CurrentItem);
                    }
                    break;

                case 1:
                    accountAddressesViewSource.View.MoveCurrentToNext();
                    if (dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridAccountAddresses.dataGridAddresses.ScrollIntoView(dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;

                case 2:
                    accountCollectionAddressesViewSource.View.MoveCurrentToNext();
                    if (dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridCollectionAddresses.dataGridAddresses.ScrollIntoView(dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;

                case 3:
                    accountDeliveryAddressesViewSource.View.MoveCurrentToNext();
                    if (dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridDeliveryAddresses.dataGridAddresses.ScrollIntoView(dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;
            }
        }

        /// <summary>
        /// Previous needs a non-empty view whose position is not 0; a view positioned before its
        /// first row (-1) also counts as "not 0" and allows it. Tab 0 also needs the accounts grid
        /// enabled.
        /// </summary>
        private void cmdPrevious_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    if ((accountsViewSource != null) && (accountsViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountsViewSource.View.CurrentPosition != 0) && !accountsViewSource.View.IsEmpty && dataGridAccounts.IsEnabled);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 1:
                    if ((accountAddressesViewSource != null) && (accountAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountAddressesViewSource.View.CurrentPosition != 0) && !accountAddressesViewSource.View.IsEmpty);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 2:
                    if ((accountCollectionAddressesViewSource != null) && (accountCollectionAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountCollectionAddressesViewSource.View.CurrentPosition != 0) && !accountCollectionAddressesViewSource.View.IsEmpty);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 3:
                    if ((accountDeliveryAddressesViewSource != null) && (accountDeliveryAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountDeliveryAddressesViewSource.View.CurrentPosition != 0) && !accountDeliveryAddressesViewSource.View.IsEmpty);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Moving before the first item leaves CurrentItem null, so scrolling happens only when an
        /// item is current.
        /// </summary>
        private void cmdPrevious_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    accountsViewSource.View.MoveCurrentToPrevious();
                    if (dataGridAccounts.Items.CurrentItem != null)
                    {
                        dataGridAccounts.ScrollIntoView(dataGridAccounts.Items.CurrentItem);
                    }
                    break;

                case 1:
                    accountAddressesViewSource.View.MoveCurrentToPrevious();
                    if (dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridAccountAddresses.dataGridAddresses.ScrollIntoView(dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;

                case 2:
                    accountCollectionAddressesViewSource.View.MoveCurrentToPrevious();
                    if (dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridCollectionAddresses.dataGridAddresses.ScrollIntoView(dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;

                case 3:
                    accountDeliveryAddressesViewSource.View.MoveCurrentToPrevious();
                    if (dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridDeliveryAddresses.dataGridAddresses.ScrollIntoView(dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same conditions as cmdPrevious_CanExecute: Top is offered whenever the view is non-empty
        /// and not already at position 0, with the accounts grid enabled on tab 0.
        /// </summary>
        private void cmdTop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    if ((accountsViewSource != null) && (accountsViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountsViewSource.View.CurrentPosition != 0) && !accountsViewSource.View.IsEmpty && dataGridAccounts.IsEnabled);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 1:
                    if ((accountAddressesViewSource != null) && (accountAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountAddressesViewSource.View.CurrentPosition != 0) && !accountAddressesViewSource.View.IsEmpty);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 2:
                    if ((accountCollectionAddressesViewSource != null) && (accountCollectionAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountCollectionAddressesViewSource.View.CurrentPosition != 0) && !accountCollectionAddressesViewSource.View.IsEmpty);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;

                case 3:
                    if ((accountDeliveryAddressesViewSource != null) && (accountDeliveryAddressesViewSource.View != null) && !ChangesDetected())
                    {
                        e.CanExecute = ((accountDeliveryAddressesViewSource.View.CurrentPosition != 0) && !accountDeliveryAddressesViewSource.View.IsEmpty);
                    }
                    else
                    {
                        e.CanExecute = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the open tab's view to its first item; the address tabs scroll only when that
        /// leaves an item current.
        /// </summary>
        private void cmdTop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    accountsViewSource.View.MoveCurrentToFirst();
                    dataGridAccounts.ScrollIntoView(dataGridAccounts.Items.CurrentItem);
                    break;

                case 1:
                    accountAddressesViewSource.View.MoveCurrentToFirst();
                    if (dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridAccountAddresses.dataGridAddresses.ScrollIntoView(dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;

                case 2:
                    accountCollectionAddressesViewSource.View.MoveCurrentToFirst();
                    if (dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridCollectionAddresses.dataGridAddresses.ScrollIntoView(dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;

                case 3:
                    accountDeliveryAddressesViewSource.View.MoveCurrentToFirst();
                    if (dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem != null)
                    {
                        dataGridDeliveryAddresses.dataGridAddresses.ScrollIntoView(dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem);
                    }
                    break;
            }
        }

        #endregion

        #region Event handler Method

        /// <summary>
        /// A new account selection re-applies the three address filters and resets the address
        /// editors, but only when the page is loaded and no changes are latched. While
        /// formHasChanges is true, switching accounts leaves the address views and editors as they
        /// are.
        /// </summary>
        private void dataGridAccounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (formHasChanges == false && this.IsLoaded == true)
            {
                if (accountAddressesViewSource != null)
                {
                    if (accountAddressesViewSource.View != null)
                    {
                        accountAddressesViewSource.View.Refresh();
                    }
                }
                if (accountCollectionAddressesViewSource != null)
                {
                    if (accountCollectionAddressesViewSource.View != null)
                    {
                        accountCollectionAddressesViewSource.View.Refresh();
                    }
                }

                if (accountDeliveryAddressesViewSource != null)
                {
                    if (accountDeliveryAddressesViewSource.View != null)
                    {
                        accountDeliveryAddressesViewSource.View.Refresh();
                    }
                }
                addressDisable(accountAddresses);
                addressDisable(collectionAddresses);
                addressDisable(deliveryAddresses);
            }

        }

        #endregion

        #region CollectionViewSource filter method

        /// <summary>
        /// Accepts only Address items of type 1, the type cmdAdd_Executed gives account addresses.
        /// Unlike the collection and delivery filters it does not look at IsDeleted;
        /// cmdDelete_Executed never flags account addresses, since Delete is disabled on tab 1.
        /// </summary>
        private void accountAddresses_Filter(object sender, FilterEventArgs e)
        {
            Address item = e.Item as Address;
            if (item != null)
            {
                if (item.AddressType == 1)
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Accepts collection addresses (type 2) that are not flagged deleted, so a soft-deleted
        /// row disappears on the next Refresh of the collection view.
        /// </summary>
        private void collectionAddresses_Filter(object sender, FilterEventArgs e)
        {
            Address item = e.Item as Address;
            if (item != null)
            {
                if (item.AddressType == 2 && !item.IsDeleted)
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Accepts delivery addresses (type 3) that are not flagged deleted; anything that is not
        /// an Address is rejected.
        /// </summary>
        private void deliveryAddresses_Filter(object sender, FilterEventArgs e)
        {
            Address item = e.Item as Address;
            if (item != null)
            {
                if (item.AddressType == 3 && !item.IsDeleted)
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = false;
            }
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Reloads all accounts from AccountService.GetAccounts into accountsViewSource and then
        /// tries to put each grid back where it was. The current account is found again by
        /// AccountID, while the three address views are restored by position only, clamped to their
        /// last row. Afterwards the editors are reset, every grid and tab is enabled,
        /// formHasChanges is cleared and focus goes to the open tab's grid. The country combos
        /// carry the NoChange tag only while this runs.
        /// </summary>
        private void newPalSistContext()
        {
            accountAddresses.cboCountryList.Tag = "NoChange";
            deliveryAddresses.cboCountryList.Tag = "NoChange";
            collectionAddresses.cboCountryList.Tag = "NoChange";

            // Positions and the current account are captured before Source is replaced, because
            // the replacement resets the view's current item.
            int accountIndex = accountsViewSource.View.CurrentPosition;
            Account account = accountsViewSource.View.CurrentItem as Account;

            // An address view that does not exist yet is recorded as -1, the position before the
            // first row.
            int accountAddressIndex = accountAddressesViewSource.View != null ? accountAddressesViewSource.View.CurrentPosition : -1;
            int collectionAddressIndex = accountCollectionAddressesViewSource.View != null ? accountCollectionAddressesViewSource.View.CurrentPosition : -1;
            int deliveryAddressIndex = accountDeliveryAddressesViewSource.View != null ? accountDeliveryAddressesViewSource.View.CurrentPosition : -1;

            #region accounts

            AccountService accountService = new AccountService(true);
            accountsViewSource.Source = accountService.GetAccounts();
            // If the old position is past the end of the reloaded list, the last row is taken
            // instead. Example: position 9 with 7 rows after the reload moves to position 6.
            // Otherwise the account with the same AccountID is looked up, so the match does not
            // depend on where the account now sits.
            if (accountIndex > dataGridAccounts.Items.Count - 1)
            {
                accountsViewSource.View.MoveCurrentToPosition(dataGridAccounts.Items.Count - 1);
            }
            else
            {
                foreach (var item in accountsViewSource.View)
                {
                    // With no previous current account the loop stops at once and the view keeps
                    // whatever position the new source gave it; an AccountID with no match also
                    // leaves the position unchanged.
                    if (account == null)
                    {
                        break;
                    }
                    else if (((Account)item).AccountID == account.AccountID)
                    {
                        accountsViewSource.View.MoveCurrentTo(item);
                        break;
                    }
                }
            }
            if (dataGridAccounts.Items.CurrentItem != null)
            {
                dataGridAccounts.ScrollIntoView(dataGridAccounts.Items.CurrentItem);
                dataGridAccounts.BringIntoView();
            }
            else
            {
                dataGridAccounts.ScrollIntoView(dataGridAccounts.Items.Count - 1);
                dataGridAccounts.BringIntoView();
            }

            #endregion

            #region account address related rebinding

            // The address position is clamped to the current row count. Example: index 4 with 3
            // rows goes to position 2, and index -1 with no rows stays at -1, since -1 > -1 is
            // false.
            if (accountAddressesViewSource.View != null)
            {
                if (accountAddressIndex > dataGridAccountAddresses.dataGridAddresses.Items.Count - 1)
                {
                    accountAddressesViewSource.View.MoveCurrentToPosition(dataGridAccountAddresses.dataGridAddresses.Items.Count - 1);
                }
                else
                {
                    accountAddressesViewSource.View.MoveCurrentToPosition(accountAddressIndex);
                }
            }


            if (dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem != null)
            {
                dataGridAccountAddresses.dataGridAddresses.ScrollIntoView(dataGridAccountAddresses.dataGridAddresses.Items.CurrentItem);
                dataGridAccountAddresses.BringIntoView();
            }
            else
            {
                dataGridAccountAddresses.dataGridAddresses.ScrollIntoView(dataGridAccountAddresses.dataGridAddresses.Items.Count - 1);
                dataGridAccountAddresses.BringIntoView();
            }
            #endregion

            #region collection address related rebinding

            if (accountCollectionAddressesViewSource.View != null)
            {
                // Same clamping for the collection view, so a removed last row leaves the
                // selection on the new last row.
                if (collectionAddressIndex > dataGridCollectionAddresses.dataGridAddresses.Items.Count - 1)
                {
                    accountCollectionAddressesViewSource.View.MoveCurrentToPosition(dataGridCollectionAddresses.dataGridAddresses.Items.Count - 1);
                }
                else
                {
                    accountCollectionAddressesViewSource.View.MoveCurrentToPosition(collectionAddressIndex);
                }
            }


            if (dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem != null)
            {
                dataGridCollectionAddresses.dataGridAddresses.ScrollIntoView(dataGridCollectionAddresses.dataGridAddresses.Items.CurrentItem);
                dataGridCollectionAddresses.BringIntoView();
            }
            else
            {
                dataGridCollectionAddresses.dataGridAddresses.ScrollIntoView(dataGridCollectionAddresses.dataGridAddresses.Items.Count - 1);
                dataGridCollectionAddresses.BringIntoView();
            }
            #endregion

            #region delivery address related rebinding

            if (accountDeliveryAddressesViewSource.View != null)
            {
                // Same clamping for the delivery view.
                if (deliveryAddressIndex > dataGridDeliveryAddresses.dataGridAddresses.Items.Count - 1)
                {
                    accountDeliveryAddressesViewSource.View.MoveCurrentToPosition(dataGridDeliveryAddresses.dataGridAddresses.Items.Count - 1);
                }
                else
                {
                    accountDeliveryAddressesViewSource.View.MoveCurrentToPosition(deliveryAddressIndex);
                }
            }


            if (dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem != null)
            {
                dataGridDeliveryAddresses.dataGridAddresses.ScrollIntoView(dataGridDeliveryAddresses.dataGridAddresses.Items.CurrentItem);
                dataGridDeliveryAddresses.BringIntoView();
            }
            else
            {
                dataGridDeliveryAddresses.dataGridAddresses.ScrollIntoView(dataGridDeliveryAddresses.dataGridAddresses.Items.Count - 1);
                dataGridDeliveryAddresses.BringIntoView();
            }
            #endregion

            #region intialise address controls

            #region account addresses

            // Each editor is reset after the positions are restored, so it matches the address now
            // current in its grid.
            addressDisable(accountAddresses);

            #endregion

            #region collection addresses

            addressDisable(collectionAddresses);

            #endregion

            #region delivery addresses

            addressDisable(deliveryAddresses);

            #endregion

            #endregion

            // Re-enables everything cmdAdd_Executed may have disabled, including the collection
            // and delivery grids, which save_Helper itself does not re-enable.
            dataGridAccounts.IsEnabled = true;
            detailsTab.IsEnabled = true;
            accountAddressesTab.IsEnabled = true;
            deliveryAddressesTab.IsEnabled = true;
            collectionAddressesTab.IsEnabled = true;
            dataGridCollectionAddresses.IsEnabled = true;
            dataGridDeliveryAddresses.IsEnabled = true;

            formHasChanges = false;

            accountAddresses.cboCountryList.Tag = null;
            deliveryAddresses.cboCountryList.Tag = null;
            collectionAddresses.cboCountryList.Tag = null;

            // Puts keyboard focus on the grid of the open tab so the page's command bindings are
            // reached again after the reload.
            updateDataGridTabFocus();
        }

        /// <summary>
        /// Returns true when the selected account, or any of its addresses, has HasChanges set, and
        /// latches formHasChanges to true in either case. Once latched, the flag alone keeps the
        /// result true, even after the account and its addresses stop reporting changes, until
        /// Page_Loaded, save_Helper or newPalSistContext clears it. Before Page_Loaded and during a
        /// revert it returns false without checking anything. Many CanExecute handlers call it, so
        /// it is also where formHasChanges is set. An exception is passed to ErrorEmail.SendError,
        /// and the value reached so far is returned.
        /// </summary>
        private bool ChangesDetected()
        {
            bool changesFound = false;
            try
            {
                // The collection view source is only tested as a sign that Page_Loaded has run;
                // the change checks themselves read the selected account.
                if (accountCollectionAddressesViewSource != null && !revertingChanges)
                {
                    Account account = (Account)dataGridAccounts.SelectedItem;
                    if (account != null && account.HasChanges == true)
                    {
                        changesFound = true;
                        if (formHasChanges == false)
                        {
                            formHasChanges = true;
                        }
                    }
                    else if (account != null && account.Addresses.Any(a => a.HasChanges == true))
                    {
                        changesFound = true;
                        if (formHasChanges == false)
                        {
                            formHasChanges = true;
                        }
                    }
                    else
                    {
                        if (formHasChanges)
                        {
                            changesFound = true;
                        }
                        else
                        {
                            changesFound = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorEmail.SendError(ex);
            }
            return changesFound;
        }

        /// <summary>
        /// Puts an address editor back into its resting state. If its DataContext is a non-empty
        /// CollectionView, contact fields stay editable and address fields are locked. If the
        /// DataContext is empty, null or not a CollectionView, contact editing is switched off as
        /// well and the company name is hidden. In both cases any edit is cancelled, editMode is
        /// cleared, search is reset to postcode over local data and hidden, and the country and
        /// postcode key inputs are locked.
        /// </summary>
        private void addressDisable(AddressConfig _addressConfig)
        {
            CollectionView addressView = _addressConfig.DataContext as CollectionView;

            if (addressView != null && addressView.Count != 0)
            {
                _addressConfig.EditContact(true);
                _addressConfig.EditAddress(false);
                _addressConfig.addressCancelEdit();
                // editMode is static, so resetting any one editor ends the edit state for every
                // tab.
                editMode = false;
            }
            else
            {
                _addressConfig.EditContact(false);
                _addressConfig.addressCancelEdit();
                editMode = false;
                _addressConfig.EditAddress(false);
                _addressConfig.companyName.IsEnabled = false;
                _addressConfig.lblCompanyName.Visibility = Visibility.Collapsed;
                _addressConfig.companyName.Visibility = Visibility.Collapsed;
            }

            _addressConfig.postcodeSearch.IsChecked = true;
            _addressConfig.localdata.IsChecked = true;
            _addressConfig.searchDataType.IsEnabled = false;
            _addressConfig.cboCountryList.IsEnabled = false;
            _addressConfig.postcodeKey.IsEnabled = false;
            _addressConfig.btnPostcodeKey.IsEnabled = false;
            // The postcode result list is emptied and hidden so results from an earlier search do
            // not show against another address.
            _addressConfig.dgPostcodeList.ItemsSource = null;
            _addressConfig.dgPostcodeList.Visibility = Visibility.Collapsed;
            _addressConfig.btnPostcodeList.IsEnabled = false;
            _addressConfig.btnPostcodeList.Visibility = Visibility.Collapsed;
            _addressConfig.addressError.Visibility = Visibility.Collapsed;
            _addressConfig.HideSearch();
        }

        /// <summary>
        /// Prepares an editor for a new address of the given type and account. Telephone and fax
        /// start with the selected country's DefaultCode, and the postcode key tooltip is
        /// PostcodeFormat.Message for that country with trailing CR and LF removed. Both steps need
        /// cboCountryList to have a Country selected. Search is turned on as postcode search over
        /// the web, manual entry is disabled and contact editing is off. _focusAddress chooses the
        /// first focus: the postcode key for collection and delivery addresses, or the account code
        /// box when a whole account is being entered.
        /// </summary>
        private void addAddress_Helper(AddressConfig _addressConfig, AddressType _addressType, Account _account, bool _focusAddress)
        {
            _addressConfig.telephone.Text = ((Country)_addressConfig.cboCountryList.SelectedItem).DefaultCode;
            _addressConfig.fax.Text = ((Country)_addressConfig.cboCountryList.SelectedItem).DefaultCode;
            _addressConfig.cboCountryList.IsEnabled = true;
            _addressConfig.postcodeKey.IsEnabled = true;
            _addressConfig.postcodeKey.ToolTip = PostcodeFormat.Message(((Country)_addressConfig.cboCountryList.SelectedItem).CountryID, string.Empty, false).TrimEnd(new char[] { '\r', '\n' });
            _addressConfig.AddressType = _addressType;
            _addressConfig.Account = _account;
            _addressConfig.addressError.Visibility = Visibility.Visible;
            _addressConfig.postcodeSearch.IsChecked = true;
            _addressConfig.searchWeb.IsChecked = true;
            _addressConfig.EditContact(false);
            _addressConfig.searchDataType.IsEnabled = true;
            _addressConfig.btnPostcodeKey.IsEnabled = true;
            _addressConfig.manualEntry.IsEnabled = false;
            _addressConfig.postcodeSearch.IsEnabled = true;
            _addressConfig.streetSearch.IsEnabled = true;
            _addressConfig.ShowSearch();
            if (_focusAddress)
            {
                _addressConfig.postcodeKey.Focus();
            }
            else
            {
                code.Focus();
            }
        }

        /// <summary>
        /// Undoes uncommitted work in one grid's default view; a grid without ItemsSource is
        /// skipped. The edit and the pending addition are ended first, because
        /// ListCollectionView.Remove throws while the view is adding or editing. Then every
        /// remaining address with AddressID 0 is removed, taken from a list copied beforehand so
        /// removing does not change the view being enumerated.
        /// </summary>
        private void cancelAddressView_Helper(DataGrid dataGrid)
        {


            if (dataGrid.ItemsSource == null)
                return;
         
            ListCollectionView _listView = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            if (_listView.IsEditingItem)
            {
                _listView.CancelEdit();
            }

            if (_listView.IsAddingNew)
            {
                _listView.CancelNew();
            }

            IEnumerable<Address> _items = _listView.Cast<Address>().ToList();
            foreach (Address _address in _items.ToList())
            {
                if (_address.AddressID == 0)
                {
                    _listView.Remove(_address);
                }
            }

            CollectionViewSource.GetDefaultView(dataGrid.ItemsSource).Refresh();
        }

        /// <summary>
        /// Same steps as cancelAddressView_Helper for the accounts grid: unsaved accounts are the
        /// ones with AccountID 0, which removes a new account added by cmdAdd_Executed.
        /// </summary>
        private void cancelAccountView_Helper(DataGrid dataGrid)
        {
            if (dataGrid.ItemsSource == null)
                return;

            ListCollectionView _listView = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            if (_listView.IsEditingItem)
            {
                _listView.CancelEdit();
            }

            if (_listView.IsAddingNew)
            {
                _listView.CancelNew();
            }

            IEnumerable<Account> _items = _listView.Cast<Account>().ToList();
            foreach (Account _account in _items.ToList())
            {
                if (_account.AccountID == 0)
                {
                    _listView.Remove(_account);
                }
            }

            CollectionViewSource.GetDefaultView(dataGrid.ItemsSource).Refresh();
        }

        /// <summary>
        /// Commits instead of cancelling and removes nothing; save_Helper applies it to all four
        /// grids, the accounts grid included, so pending edits and additions are closed before the
        /// reload.
        /// </summary>
        private void saveAddressView_Helper(DataGrid dataGrid)
        {
            if (dataGrid.ItemsSource == null)
                return;

            ListCollectionView _listView = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            if (_listView.IsEditingItem)
            {
                _listView.CommitEdit();
            }

            if (_listView.IsAddingNew)
            {
                _listView.CommitNew();
            }
            CollectionViewSource.GetDefaultView(dataGrid.ItemsSource).Refresh();
        }

        private void dataGridAccountAddresses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Once the collection grid is loaded, each change of selection resets the collection
        /// editor, ending any edit it had open.
        /// </summary>
        private void dataGridCollectionAddresses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((DataGrid)sender).IsLoaded)
            {
                addressDisable(collectionAddresses);
            }
        }

        /// <summary>
        /// Same reset for the delivery editor when its grid's selection changes.
        /// </summary>
        private void dataGridDeliveryAddresses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((DataGrid)sender).IsLoaded)
            {
                addressDisable(deliveryAddresses);
            }
        }

        /// <summary>
        /// Entering a tab resets the editor that belongs to it, but only when its grid is enabled.
        /// This leaves tab 1 alone while a new account is entered, because the accounts grid is
        /// then disabled, and tabs 2 and 3 alone while a new address is entered, because their grid
        /// is then disabled.
        /// </summary>
        private void accountTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (accountTabs.IsLoaded)
            {
                if (accountTabs.SelectedIndex == 1 && dataGridAccounts.IsEnabled)
                {
                    addressDisable(accountAddresses);
                }
                else if (accountTabs.SelectedIndex == 2 && dataGridCollectionAddresses.IsEnabled)
                {
                    addressDisable(collectionAddresses);
                }

                if (accountTabs.SelectedIndex == 3 && dataGridDeliveryAddresses.IsEnabled)
                {
                    addressDisable(deliveryAddresses);
                }
            }
        }

        /// <summary>
        /// Passing null makes Shift+Tab in the accounts grid go to useAsCollectionAddress instead
        /// of an address editor.
        /// </summary>
        private void dataGridAccounts_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            handleAddressGridPreviewKeys(sender, e, null);
        }

        private void dataGridAccountAddresses_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            handleAddressGridPreviewKeys(sender, e, accountAddresses);
        }

        private void dataGridCollectionAddresses_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            handleAddressGridPreviewKeys(sender, e, collectionAddresses);
        }

        private void dataGridDeliveryAddresses_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            handleAddressGridPreviewKeys(sender, e, deliveryAddresses);
        }

        /// <summary>
        /// Handles Return and Tab for all four grids instead of letting the DataGrid handle them.
        /// Return, when a row is selected, moves focus down from the grid and then onto the
        /// wizard's previous button; with no row selected it moves to the next element. Shift+Tab
        /// jumps to the address editor's web box, or to useAsCollectionAddress when no editor is
        /// given, and Tab jumps to the wizard buttons.
        /// </summary>
        private void handleAddressGridPreviewKeys(object sender, KeyEventArgs e, AddressConfig addressConfig)
        {
            if (Key.Return == e.Key)
            {
                e.Handled = true;

                if (((DataGrid)sender).SelectedIndex != -1)
                {
                    UIElement uie = sender as UIElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    mainLauncherForm.wizardButtons.previous.Focus();
                }
                else
                {
                    UIElement uie = e.OriginalSource as UIElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }

            else if (Key.Tab == e.Key)
            {
                e.Handled = true;
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    if (addressConfig != null)
                    {
                        addressConfig.web.Focus();
                    }
                    else
                    {
                        useAsCollectionAddress.Focus();
                    }
                }
                else
                {
                    mainLauncherForm.wizardButtons.Focus();
                }

            }
        }

        /// <summary>
        /// Pushes the code text to its source when the box loses focus, which also runs its
        /// validation.
        /// </summary>
        private void code_LostFocus(object sender, RoutedEventArgs e)
        {
            cTextBox code = (sender as cTextBox);
            BindingExpression bindingExpession = code.GetBindingExpression(TextBox.TextProperty);
            bindingExpession.UpdateSource();
        }

        /// <summary>
        /// Return is handled here so it is not passed on to the text box. It pushes the code to its
        /// source and moves to the next field only if the value passes validation, so an invalid
        /// value keeps the focus. Down and Up move focus forward and back like Tab and Shift+Tab.
        /// </summary>
        private void code_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                cTextBox textBox = (sender as cTextBox);
                BindingExpression bindingExpession = textBox.GetBindingExpression(TextBox.TextProperty);
                bindingExpession.UpdateSource();
                if (bindingExpession.HasError)
                {

                }
                else
                {
                    FrameworkElement uie = e.OriginalSource as FrameworkElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }

            else if (e.Key == Key.Down)
            {
                FrameworkElement uie = e.OriginalSource as FrameworkElement;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.Up)
            {
                FrameworkElement uie = e.OriginalSource as FrameworkElement;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }

        /// <summary>
        /// While typing, the code is pushed to its source only in two cases. If the box already
        /// shows an error, pushing lets a correction clear it at once. If the text is longer than
        /// 20 characters, pushing makes the length error appear immediately. Example: typing the
        /// 21st character pushes the value, while characters 1 to 20 wait for LostFocus or Return.
        /// </summary>
        private void code_TextChanged(object sender, TextChangedEventArgs e)
        {
            cTextBox code = (sender as cTextBox);
            BindingExpression bindingExpession = code.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpession.HasError || code.Text.Length > 20)
            {
                bindingExpession.UpdateSource();
            }
        }

        /// <summary>
        /// Pushes the name to its source on leaving the box, so its validation runs even when it
        /// was not pushed while typing.
        /// </summary>
        private void name_LostFocus(object sender, RoutedEventArgs e)
        {
            cTextBox name = (sender as cTextBox);
            BindingExpression bindingExpession = name.GetBindingExpression(TextBox.TextProperty);
            bindingExpession.UpdateSource();
        }

        /// <summary>
        /// Same key handling as code_PreviewKeyDown: Return moves on only for a valid name, and
        /// Down and Up step through the fields.
        /// </summary>
        private void name_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                cTextBox textBox = (sender as cTextBox);
                BindingExpression bindingExpession = textBox.GetBindingExpression(TextBox.TextProperty);
                bindingExpession.UpdateSource();
                if (bindingExpession.HasError)
                {

                }
                else
                {
                    FrameworkElement uie = e.OriginalSource as FrameworkElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }

            else if (e.Key == Key.Down)
            {
                FrameworkElement uie = e.OriginalSource as FrameworkElement;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.Up)
            {
                FrameworkElement uie = e.OriginalSource as FrameworkElement;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }

        /// <summary>
        /// Keeps the name to ASCII letters, digits and whitespace. CharRemoved handles the second
        /// TextChanged that assigning Text raises: the flag is set before the text is replaced, and
        /// the nested call only resets it. Example: typing "Acme&amp;" pushes "Acme&amp;" to the
        /// source because of the invalid character, then strips it to "Acme" with the caret at the
        /// end; the stripped text reaches the source on the next push, such as name_LostFocus.
        /// </summary>
        private void name_TextChanged(object sender, TextChangedEventArgs e)
        {
            string pattern = @"^[A-Za-z0-9\s]*$";
            cTextBox name = (sender as cTextBox);
            bool invalidKeyFlag = !Regex.IsMatch(name.Text, pattern);
            BindingExpression bindingExpession = name.GetBindingExpression(TextBox.TextProperty);
            if (!name.CharRemoved)
            {
                if (bindingExpession.HasError || invalidKeyFlag || name.Text.Length > 20)
                {
                    bindingExpession.UpdateSource();
                }

                if (invalidKeyFlag)
                {
                    name.CharRemoved = true;
                    name.Text = Regex.Replace(name.Text, @"[^A-Za-z0-9\s]", @"");
                    name.Select(name.Text.Length, 0);
                }
            }
            else
            {
                name.CharRemoved = false;
            }
        }

        /// <summary>
        /// Same key handling as for code and name, applied to the prefix box.
        /// </summary>
        private void Prefix_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                cTextBox textBox = (sender as cTextBox);
                BindingExpression bindingExpession = textBox.GetBindingExpression(TextBox.TextProperty);
                bindingExpession.UpdateSource();
                if (bindingExpession.HasError)
                {

                }
                else
                {
                    FrameworkElement uie = e.OriginalSource as FrameworkElement;
                    uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }

            else if (e.Key == Key.Down)
            {
                FrameworkElement uie = e.OriginalSource as FrameworkElement;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.Up)
            {
                FrameworkElement uie = e.OriginalSource as FrameworkElement;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }

        /// <summary>
        /// Unlike name_TextChanged, the text is pushed on every change, and then only ASCII
        /// letters, hyphen and underscore are kept. The invalid-character branch takes precedence
        /// over the 4-character limit. Examples: "AB" plus "3" becomes "AB"; "ABCD" plus "E"
        /// becomes "ABCD". Either way the caret goes to the end, and CharRemoved makes the nested
        /// TextChanged reset the flag.
        /// </summary>
        private void Prefix_TextChanged(object sender, TextChangedEventArgs e)
        {
            string pattern = @"^[A-Za-z\-_]*$";
            cTextBox prefixName = (sender as cTextBox);
            bool invalidKeyFlag = !Regex.IsMatch(prefixName.Text, pattern);
            BindingExpression bindingExpession = prefixName.GetBindingExpression(TextBox.TextProperty);
            if (!prefixName.CharRemoved)
            {
                bindingExpession.UpdateSource();

                if (invalidKeyFlag)
                {
                    prefixName.CharRemoved = true;
                    prefixName.Text = Regex.Replace(prefixName.Text, @"[^A-Za-z\-_]", @"");
                    prefixName.Select(prefixName.Text.Length, 0);
                }
                else if (prefixName.Text.Length > 4)
                {
                    prefixName.CharRemoved = true;
                    prefixName.Text = prefixName.Text.Substring(0, 4);
                    prefixName.Select(prefixName.Text.Length, 0);
                }
            }
            else
            {
                prefixName.CharRemoved = false;
            }
        }

        /// <summary>
        /// Pushes the prefix to its source on leaving the box, so the final text is validated.
        /// </summary>
        private void Prefix_LostFocus(object sender, RoutedEventArgs e)
        {
            cTextBox name = (sender as cTextBox);
            BindingExpression bindingExpession = name.GetBindingExpression(TextBox.TextProperty);
            bindingExpession.UpdateSource();
        }

        /// <summary>
        /// Re-applies cvsSurcharge_Filter whenever a service is chosen. If any surcharge matches,
        /// cboSurcharge is enabled and set to its first entry; otherwise it is disabled and cleared
        /// to -1. A null selection or a view not yet created leaves the surcharge combo untouched.
        /// </summary>
        private void cboService_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cboService = sender as ComboBox;
            CollectionViewSource cvsSurcharges = (CollectionViewSource)Resources["cvsSurcharge"];

            if (cvsSurcharges != null && cvsSurcharges.View != null && cboService.SelectedItem != null)
            {
            
                cvsSurcharges.View.Refresh();

                // The view is cast to ListCollectionView to read Count after filtering;
                // CollectionViewSource creates that type for a list source such as the
                // ObservableCollection assigned in the constructor.
                if ( ((ListCollectionView)cvsSurcharges.View).Count > 0)
                {
                    cboSurcharge.IsEnabled = true;
                    cboSurcharge.SelectedIndex = 0;

                }
                else
                {
                    cboSurcharge.IsEnabled = false;
                    cboSurcharge.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Compares each surcharge's ServiceStatus with cboService.SelectedItem unboxed as Int16,
        /// so the service combo must hold Int16 values. Example: a selected service of 2 lists only
        /// surcharges whose ServiceStatus is 2; with nothing selected every surcharge is rejected.
        /// </summary>
        private void cvsSurcharge_Filter(object sender, FilterEventArgs e)
        {
            ServiceSurcharge item = e.Item as ServiceSurcharge;
            if (item != null && cboService.SelectedItem != null && item.ServiceStatus == (Int16)cboService.SelectedItem)
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Hides accounts flagged deleted, which is how a soft delete from cmdDelete_Executed
        /// disappears from the accounts grid.
        /// </summary>
        private void account_Filter(object sender, FilterEventArgs e)
        {
            Account item = e.Item as Account;
            if (item != null && item.IsDeleted == false)
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }


        /// <summary>
        /// Gives the grid keyboard focus, selects row 0 if nothing is selected, and then focuses
        /// the cell in column col of the selected row. This keeps a focused element inside the page
        /// for the command routing set up in Page_Loaded. GetCell can return null when the row is
        /// not realised, and the cell focus is then skipped.
        /// </summary>
        private void refreshDataGridToolbars(DataGrid dataGrid, int col)
        {
            dataGrid.Focus();
            Keyboard.Focus(dataGrid);
            // An empty grid also has SelectedIndex -1; setting it to 0 then selects nothing and
            // GetCell finds no cell.
            if (dataGrid.SelectedIndex < 0)
            {
                dataGrid.SelectedIndex = 0;
            }
            var cell = DataGridHelper.GetCell(dataGrid, dataGrid.SelectedIndex, col);
            if (cell != null)
            {
                cell.Focus();
            }
        }

        /// <summary>
        /// Chooses the grid of the open tab: column 0 for accounts, column 1 for the three address
        /// grids; tab 4 and any other index move no focus.
        /// </summary>
        private void updateDataGridTabFocus()
        {
            switch (accountTabs.SelectedIndex)
            {
                case 0:
                    refreshDataGridToolbars(dataGridAccounts, 0);
                    break;
                case 1:
                    refreshDataGridToolbars(dataGridAccountAddresses.dataGridAddresses, 1);
                    break;
                case 2:
                    refreshDataGridToolbars(dataGridCollectionAddresses.dataGridAddresses, 1);
                    break;
                case 3:
                    refreshDataGridToolbars(dataGridDeliveryAddresses.dataGridAddresses, 1);
                    break;
            }
        }

        #endregion
    }
}
