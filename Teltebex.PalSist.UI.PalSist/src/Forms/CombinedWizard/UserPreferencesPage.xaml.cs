/*
 * Backs a WPF preferences page whose tabs 4 to 7 each edit one list (pallet definitions, parcel
 * definitions, service surcharges, users) through a grid and an edit panel over the same list. The
 * constructor fills three view sources and binds ten routed commands. Page_Loaded finds the
 * hosting MainLauncherForm, loads users and caches each grid's ListCollectionView, and the command
 * handlers depend on the fields it sets. Every handler switches on the selected tab index: Add,
 * Edit, Delete and Recover open an add or edit transaction on that view and lock the other tabs
 * through EditAddMode. Save closes the transaction through saverHelper or the service Save calls,
 * and Revert closes it through CancelHelper. The Active/Deleted/Both radio buttons drive the
 * Filter handlers, and the PalletDistributor setting decides which surcharge fields are shown,
 * focused, preset and required.
 */
#region Namespaces

using System;

using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.UI.PalSist.Commands;
using Teltebex.PalSist.UI.PalSist.CustomClasses;
using Teltebex.PalSist.UI.PalSist.UserControls;

#endregion

namespace Teltebex.PalSist.UI.PalSist.Forms.CombinedWizard {
    /// <summary>
    /// Interaction logic for UserPreferencesPage.xaml
    /// </summary>
    public partial class UserPreferencesPage : Page {
        #region Declarations

        /// <summary>
        /// This field and usersView, palletsView and parcelsView are the ListCollectionViews behind
        /// the four grids, read from each grid's ItemsSource in Page_Loaded. They stay null until
        /// then. The command handlers use them for IsAddingNew, IsEditingItem, AddNewItem,
        /// EditItem, CommitNew, CommitEdit and Refresh. The navigation commands move through the
        /// CollectionViewSource.View fields instead.
        /// </summary>
        public ListCollectionView serviceSurchargesView;
        private ListCollectionView usersView;
        public ListCollectionView palletsView;
        public ListCollectionView parcelsView;
        /// <summary>
        /// The hosting launcher form, assigned in Page_Loaded. It owns every message box shown here
        /// and receives the title, button visibility and focus moves. It is null before the page
        /// has loaded.
        /// </summary>
        private MainLauncherForm mainLauncherForm;
        /// <summary>
        /// The four CollectionViewSource fields are fetched from the page resources in the
        /// constructor. Their View is what Top, Previous, Next and Bottom move through, and what
        /// Add moves to the new item.
        /// </summary>
        private CollectionViewSource ServiceSurchargesViewSource;
        private CollectionViewSource UsersViewSource;
        private CollectionViewSource palletsViewSource;
        private CollectionViewSource parcelsViewSource;
        private string palSistServer = string.Empty;
        /// <summary>
        /// The server name from settings, captured in Page_Loaded.
        /// cboAvailableServers_SelectionChanged compares each new selection with it to decide
        /// whether to ask for a restart.
        /// </summary>
        public string originalServerName;
        public bool serverFailed;
        #endregion
        #region Constructor

        /// <summary>
        /// Loads surcharge, pallet and parcel lists and wires every record command; users are
        /// loaded later in Page_Loaded.
        /// </summary>
        public UserPreferencesPage() {
            // Must run first, because the resource lookups below and named controls such as
            // cboPalletDistributor and logoEmailImg exist only after the XAML has been loaded.
            InitializeComponent();

            // Load data by setting the CollectionViewSource.Source property:
            ServiceSurchargeService service = new ServiceSurchargeService(true);

            // If the key is missing from the page resources, the indexer yields null, the cast
            // passes, and the next line throws. The key strings must therefore match the XAML
            // resource keys exactly.
            ServiceSurchargesViewSource =
                (CollectionViewSource) this.Resources["ServiceSurchargeViewSource"];
            // The view source is fed at construction, so its filter runs before the edit controls
            // may have loaded. Null-safe rb checks in the filter rely on IsChecked == true, which
            // treats an unset radio button as not checked.
            ServiceSurchargesViewSource.Source = service.GetServiceSurcharges(true);

            // Pallet and parcel definitions come from this one service through separate Get calls.
            // Each goes into its own view source, so each tab filters and navigates its own list.
            ConItemDefService conItemDefService = new ConItemDefService();
            this.palletsViewSource =
                (CollectionViewSource) this.Resources["PalletsViewSource"];
            this.parcelsViewSource =
                (CollectionViewSource) this.Resources["ParcelsViewSource"];
            this.palletsViewSource.Source = conItemDefService.GetPalletDefs();
            this.parcelsViewSource.Source = conItemDefService.GetParcelDefs();

            // Only the view source is fetched here. Its Source is set in Page_Loaded, so the users
            // view holds nothing until the page has loaded.
            this.UsersViewSource =
                (CollectionViewSource) this.Resources["UsersViewSource"];

            // The order of these entries fixes the PalletDistributor index used throughout: 0 for
            // the first, 1 for the second.
            this.cboPalletDistributor.Items.Add("Palletways");
            this.cboPalletDistributor.Items.Add("Pall-Ex");

            // Each binding attaches an Executed and CanExecute pair below to one PalSistCommands
            // command at page level. All ten pairs switch on preferenceTabs.SelectedIndex, so the
            // same command acts on whichever list tab is open, and it does nothing on tabs 0 to 3.
            CommandBinding cAdd = new CommandBinding(PalSistCommands.Add);
            cAdd.Executed += new ExecutedRoutedEventHandler(cmdAdd_Executed);
            cAdd.CanExecute += new CanExecuteRoutedEventHandler(cmdAdd_CanExecute);
            this.CommandBindings.Add(cAdd);

            CommandBinding cEdit = new CommandBinding(PalSistCommands.Edit);
            cEdit.Executed += new ExecutedRoutedEventHandler(cmdEdit_Executed);
            cEdit.CanExecute += new CanExecuteRoutedEventHandler(cmdEdit_CanExecute);
            this.CommandBindings.Add(cEdit);

            CommandBinding cRevert = new CommandBinding(PalSistCommands.Revert);
            cRevert.Executed += new ExecutedRoutedEventHandler(cmdRevert_Executed);
            cRevert.CanExecute += new CanExecuteRoutedEventHandler(cmdRevert_CanExecute);
            this.CommandBindings.Add(cRevert);

            CommandBinding cRecover = new CommandBinding(PalSistCommands.Recover);
            cRecover.Executed += new ExecutedRoutedEventHandler(cmdRecover_Executed);
            cRecover.CanExecute += new CanExecuteRoutedEventHandler(cmdRecover_CanExecute);
            this.CommandBindings.Add(cRecover);

            // Save and Revert close what Add, Edit, Delete and Recover open. Delete and Recover
            // only change IsDeleted inside an open edit, so they depend on Save to store the
            // change.
            CommandBinding cSave = new CommandBinding(PalSistCommands.Save);
            cSave.Executed += new ExecutedRoutedEventHandler(cmdSave_Executed);
            cSave.CanExecute += new CanExecuteRoutedEventHandler(cmdSave_CanExecute);
            this.CommandBindings.Add(cSave);

            CommandBinding cDelete = new CommandBinding(PalSistCommands.Delete);
            cDelete.Executed += new ExecutedRoutedEventHandler(cmdDelete_Executed);
            cDelete.CanExecute += new CanExecuteRoutedEventHandler(cmdDelete_CanExecute);
            this.CommandBindings.Add(cDelete);

            // The four navigation bindings move the view's current item, and each of their
            // CanExecute handlers is false while an add or edit is open on that tab.
            CommandBinding cTop = new CommandBinding(PalSistCommands.Top);
            cTop.Executed += new ExecutedRoutedEventHandler(cmdTop_Executed);
            cTop.CanExecute += new CanExecuteRoutedEventHandler(cmdTop_CanExecute);
            this.CommandBindings.Add(cTop);

            CommandBinding cNext = new CommandBinding(PalSistCommands.Next);
            cNext.Executed += new ExecutedRoutedEventHandler(cmdNext_Executed);
            cNext.CanExecute += new CanExecuteRoutedEventHandler(cmdNext_CanExecute);
            this.CommandBindings.Add(cNext);

            CommandBinding cPrevious = new CommandBinding(PalSistCommands.Previous);
            cPrevious.Executed += new ExecutedRoutedEventHandler(cmdPrevious_Executed);
            cPrevious.CanExecute +=
                new CanExecuteRoutedEventHandler(cmdPrevious_CanExecute);
            this.CommandBindings.Add(cPrevious);

            CommandBinding cBottom = new CommandBinding(PalSistCommands.Bottom);
            cBottom.Executed += new ExecutedRoutedEventHandler(cmdBottom_Executed);
            cBottom.CanExecute += new CanExecuteRoutedEventHandler(cmdBottom_CanExecute);
            this.CommandBindings.Add(cBottom);

            // Sets the page title, which Page_Loaded later copies to the hosting form's title.
            this.Title = string.Format("Preferences - {0}", Environment.UserName);

            // Loads the saved logo path. ImageSource_FromFile returns null when the image cannot
            // be built, which leaves logoEmailImg empty instead of throwing here.
            this.logoEmailImg.Source = ImageSource_FromFile(Properties.Settings.Default.LogoEmail);
        }

        #endregion
        #region Page

        /// <summary>
        /// Page-level setup that needs the hosting MainLauncherForm, which is only reachable once
        /// the page is in the visual tree.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e) {
            // Walks up the visual tree from this page. The rest of Page_Loaded and every message
            // box on this page use the form found here.
            this.mainLauncherForm = VisualTreeHelpers.FindAncestor<MainLauncherForm>(this);

            // Users are loaded here, not in the constructor, because they come from the launcher
            // form.
            this.UsersViewSource.Source = this.mainLauncherForm.CheckForRegisteredUser();

            // Captured before the combo box is filled, so later selection changes are compared
            // with the value stored in settings, not with whatever the combo box first shows.
            this.originalServerName = Properties.Settings.Default.ServerName;
            // The server list is a static field on MainLauncherForm, shared with the launcher, not
            // a copy made by this page.
            cboAvailableServers.ItemsSource = MainLauncherForm.serverList;

            // Makes the wizard buttons a separate focus scope so clicking them does not take
            // logical focus from the edit field being saved.
            FocusManager.SetIsFocusScope(this.mainLauncherForm.wizardButtons.LayoutRoot, true);
         

            // Copies this page's title, built in the constructor, onto the hosting form.
            this.mainLauncherForm.Title = this.Title;
            // Makes the launcher's recover button and its save, help, navigation and resize
            // controls visible, because the list commands on this page are reached through them.
            this.mainLauncherForm.saveButtons.recover.Visibility = System.Windows.Visibility.Visible;
            this.mainLauncherForm.saveButtons.Visibility = Visibility.Visible;
            this.mainLauncherForm.helpButtons.Visibility = Visibility.Visible;
            this.mainLauncherForm.navigationButtons.Visibility = Visibility.Visible;
            this.mainLauncherForm.resizeControl.Visibility = Visibility.Visible;

            // The grid views are read here because the grids' ItemsSource is only bound after the
            // page loads; the command handlers rely on these fields being non-null.
            this.serviceSurchargesView =
                CollectionViewSource.GetDefaultView(this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.ItemsSource) as
                ListCollectionView;
            this.usersView =
                CollectionViewSource.GetDefaultView(this.userDefinition.dataGridUserDef.ItemsSource) as
                ListCollectionView;

            // Mirrors the static login-module flag from the launcher. EditAddMode on the users tab
            // disables this control while a user is being added or edited, and enables it again
            // when the edit ends.
            this.enableUserLoginModule.IsEnabled = MainLauncherForm.EnableLoginUserModule;


            this.palletsView =
                CollectionViewSource.GetDefaultView(this.palletDefinition.dataGridConItemDef.ItemsSource) as
                ListCollectionView;
            this.parcelsView =
                CollectionViewSource.GetDefaultView(this.parcelDefinition.dataGridConItemDef.ItemsSource) as
                ListCollectionView;

            // Runs after the views are cached. It sets surcharge field visibility from the
            // PalletDistributor setting as it stands at this load.
            setupPalletDistributor();
            // Clears any wait cursor set by the launcher before navigating here.
            Mouse.OverrideCursor = null;
        }

        #endregion
        #region Commands

        /// <summary>
        /// Tab indexes 4 to 7 are pallets, parcels, service surcharges and users in the order of
        /// the TabControl; reordering tabs in the XAML breaks every command switch here. Recover is
        /// allowed only for a selected, deleted row while no add or edit is in progress.
        /// </summary>
        private void cmdRecover_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // CanExecute starts as false, so each case only computes when recovery is allowed, and
            // the default case sets false for tabs 0 to 3 explicitly.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // SelectedIndex is checked first so the SelectedItem cast below is never
                    // applied to a null selection.
                    e.CanExecute = this.palletDefinition.dataGridConItemDef.SelectedIndex != -1 && 
                        this.palletsView.IsAddingNew == false && 
                        this.palletDefinition.IsEditingRow == false &&
                        ((ConItemDef)this.palletDefinition.dataGridConItemDef.SelectedItem).IsDeleted == true;
                    break;
                case 5:
                    e.CanExecute = this.parcelDefinition.dataGridConItemDef.SelectedIndex != -1 && 
                        this.parcelsView.IsAddingNew == false && 
                        this.parcelDefinition.IsEditingRow == false &&
                        ((ConItemDef)this.parcelDefinition.dataGridConItemDef.SelectedItem).IsDeleted == true;
                    break;
                // Surcharge IDs 1 to 12 are excluded here, the same bound that
                // cmdDelete_CanExecute uses. Rows with those IDs can be neither deleted nor
                // recovered through these commands, e.g. ID 12 is refused and ID 13 is allowed.
                case 6:
                    e.CanExecute = 
                        this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.SelectedIndex != -1 &&
                        this.serviceSurchargesView.IsAddingNew == false &&
                        this.serviceSurchargeDefinition.IsEditingRow == false &&
                        ((ServiceSurcharge)this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.SelectedItem).ServiceSurchargeID > 12 &&
                        ((ServiceSurcharge)this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.SelectedItem).IsDeleted == true;
                    break;
                // Unlike cmdDelete_CanExecute, this case has no UserID bound. Any selected,
                // deleted user passes when nothing is being added or edited.
                case 7:
                    e.CanExecute = 
                        this.userDefinition.dataGridUserDef.SelectedIndex != -1 &&  
                        this.usersView.IsAddingNew == false &&
                        this.userDefinition.IsEditingRow == false && 
                        ((User)this.userDefinition.dataGridUserDef.SelectedItem).IsDeleted == true;
                    break;
                default:
                    e.CanExecute = false;
                    break;
            }
        }

        /// <summary>
        /// Recovery does not save: it opens an edit on the current item and clears IsDeleted,
        /// leaving the user to Save or Revert.
        /// </summary>
        private void cmdRecover_Executed(object sender, ExecutedRoutedEventArgs e) {
            // There is no default case, so on tabs 0 to 3 nothing happens. cmdRecover_CanExecute
            // already keeps the command disabled there.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // YesNo returns a nullable bool, and only an explicit true goes on. No, or a
                    // box closed without an answer, leaves the record and edit mode untouched.
                    bool? palletResult = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to recover the Pallet Definition?" + Environment.NewLine +
                        Environment.NewLine + this.palletDefEdit.description.Text);
                    if (palletResult == true) {
                        // includeEditFields is false, so the pallet fields stay disabled and only
                        // IsDeleted is changed. The other tabs and the filter are locked until
                        // Save or Revert.
                        EditAddMode(true, false);
                        this.palletDefEdit.description.Focus();
                        Keyboard.Focus(palletDefEdit.description);
                        // EditItem must run before CurrentEditItem is read; without it
                        // CurrentEditItem is null and the cast fails.
                        this.palletsView.EditItem(this.palletsView.CurrentItem);
                        ((ConItemDef)this.palletsView.CurrentEditItem).IsDeleted = false;
                    }
                    break;
                case 5:
                    bool? parcelResult = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to recover the Parcel Definition?" + Environment.NewLine +
                        Environment.NewLine + this.parcelDefEdit.description.Text);
                    if (parcelResult == true) {
                        EditAddMode(true, false);
                        this.parcelDefEdit.description.Focus();
                        Keyboard.Focus(parcelDefEdit.description);
                        this.parcelsView.EditItem(this.parcelsView.CurrentItem);
                        ((ConItemDef)this.parcelsView.CurrentEditItem).IsDeleted = false;
                    }
                    break;
                case 6:
                    bool? surchargeResult = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to reactivate the Service Surcharge?" + Environment.NewLine +
                        Environment.NewLine + this.serviceSurchargeEdit.cboRegion.SelectedValue + " " +
                        this.serviceSurchargeEdit.cboStatus.SelectedValue
                        + " " + this.serviceSurchargeEdit.shortText.Text + " " + this.serviceSurchargeEdit.description.Text);
                    if (surchargeResult == true) {
                        // The surcharge case of EditAddMode ignores includeEditFields, so here the
                        // whole surcharge panel becomes editable while the record is recovered.
                        EditAddMode(true, false);
                        serviceSurchargeFocusHelper();
                        this.serviceSurchargesView.EditItem(this.serviceSurchargesView.CurrentItem);
                        ((ServiceSurcharge)this.serviceSurchargesView.CurrentEditItem).IsDeleted = false;
                    }
                    break;
                case 7:
                    bool? result = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to recover the User?" + Environment.NewLine +
                        Environment.NewLine + this.userRegistration.email.Text + " " +
                        this.userRegistration.firstName.Text + " " + this.userRegistration.lastName.Text);
                    if (result == true) {
                        // As on the pallet tab, false keeps the registration fields disabled.
                        // Focus goes to firstName only through Focus(), with no Keyboard.Focus
                        // call.
                        this.EditAddMode(true, false);
                        this.userRegistration.firstName.Focus();
                        this.usersView.EditItem(this.usersView.CurrentItem);
                        ((User)this.usersView.CurrentEditItem).IsDeleted = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Add is possible while no add or edit is in progress; pallets and parcels allow it on an
        /// empty list, for the first definition.
        /// </summary>
        private void cmdAdd_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // There is no default case, so on tabs 0 to 3 CanExecute keeps its initial false.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    e.CanExecute = this.palletsView.IsAddingNew == false &&
                        this.palletDefinition.IsEditingRow == false;
                    break;
                case 5:
                    e.CanExecute = this.parcelsView.IsAddingNew == false &&
                        this.parcelDefinition.IsEditingRow == false;
                    break;
                case 6:
                    // Requires a current item, so Add stays disabled while the surcharge or user
                    // list is empty or filtered to nothing.
                    e.CanExecute = this.ServiceSurchargesViewSource.View.CurrentItem != null && 
                        this.serviceSurchargesView.IsAddingNew == false &&
                        this.serviceSurchargeDefinition.IsEditingRow == false;
                    break;
                case 7:
                    e.CanExecute = this.UsersViewSource.View.CurrentItem != null && 
                        this.usersView.IsAddingNew == false && 
                        this.userDefinition.IsEditingRow == false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each case enters edit mode, adds a new item to the view, optionally forces validation,
        /// then moves the view's current position to the new item so the edit controls bind to it.
        /// </summary>
        private void cmdAdd_Executed(object sender, ExecutedRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // Edit mode is entered before focusing and adding. The description box is
                    // disabled until EditAddMode enables it, and Focus has no effect on a disabled
                    // control.
                    this.EditAddMode(true, true);
                    this.palletDefEdit.description.Focus();
                    Keyboard.Focus(this.palletDefEdit.description);

                    // The new pallet keeps whatever ConItemDefType the ConItemDef constructor
                    // gives it. The parcel case sets ConItemDefType.Parcel explicitly.
                    ConItemDef palletNew = new ConItemDef();
                    // AddNewItem opens an add transaction. IsAddingNew stays true until CommitNew
                    // in saverHelper or CancelNew in CancelHelper, and meanwhile Add, Edit,
                    // Delete, Recover and the navigation commands on this tab are disabled.
                    this.palletsView.AddNewItem(palletNew);
                    
                    
                    // Pushing the empty values to the source runs their validation at once, so
                    // required fields show errors immediately unless HideInitialErrors is set.
                    if (!Properties.Settings.Default.HideInitialErrors) {
                        this.palletDefEdit.description.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        // weight, length, width and height are Xceed DecimalUpDown controls, so
                        // their ValueProperty binding is pushed instead of a Text binding.
                        this.palletDefEdit.weight.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                        this.palletDefEdit.length.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                        this.palletDefEdit.width.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                        this.palletDefEdit.height.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                    }

                    // MoveCurrentTo is needed because AddNewItem does not by itself make the new
                    // item current in the source's view.
                    this.palletsViewSource.View.MoveCurrentTo(palletNew);
                    // The grid's Items.CurrentItem is read after MoveCurrentTo, so the scroll
                    // targets the new row rather than the row that was current before the add.
                    this.palletDefinition.dataGridConItemDef.ScrollIntoView(
                        this.palletDefinition.dataGridConItemDef.Items.CurrentItem);
                    break;
                case 5:
                    EditAddMode(true, true);
                    this.parcelDefEdit.description.Focus();
                    Keyboard.Focus(this.parcelDefEdit.description);

                    ConItemDef parcelNew = new ConItemDef { ConItemDefType = (short)ConItemDefType.Parcel };
                    this.parcelsView.AddNewItem(parcelNew);

                    if (!Properties.Settings.Default.HideInitialErrors) {
                        this.parcelDefEdit.description.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.parcelDefEdit.weight.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                        this.parcelDefEdit.length.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                        this.parcelDefEdit.width.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                        this.parcelDefEdit.height.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateSource();
                    }

                    this.parcelsViewSource.View.MoveCurrentTo(parcelNew);
                    this.parcelDefinition.dataGridConItemDef.ScrollIntoView(
                        this.parcelDefinition.dataGridConItemDef.Items.CurrentItem);
                    break;
                case 6:
                    // false is passed because the surcharge case of EditAddMode ignores
                    // includeEditFields and always enables the whole panel.
                    EditAddMode(true, false);
                    // Focuses list order for distributor index 1 and the region combo box
                    // otherwise. Both controls were enabled by the line above.
                    serviceSurchargeFocusHelper();

                    ServiceSurcharge surchargeNew = new ServiceSurcharge();
                    this.serviceSurchargesView.AddNewItem(surchargeNew);

                    if (!Properties.Settings.Default.HideInitialErrors) {
                        // Only the four text boxes are pushed here. The combo box bindings are
                        // not, although cmdSave_CanExecute also checks them for errors.
                        this.serviceSurchargeEdit.serviceCode.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.serviceSurchargeEdit.shortText.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.serviceSurchargeEdit.surchargeCode.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.serviceSurchargeEdit.description.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }

                    this.ServiceSurchargesViewSource.View.MoveCurrentTo(surchargeNew);
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.ScrollIntoView(
                        this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem);
                    // PalletDistributor is the index into cboPalletDistributor as filled in the
                    // constructor: 0 is the first entry, 1 the second.
                    if (Properties.Settings.Default.PalletDistributor == 0) {
                        // For index 0 the region drop-down opens at once, on the control that
                        // serviceSurchargeFocusHelper has just focused.
                        this.serviceSurchargeEdit.cboRegion.IsDropDownOpen = true;
                    }
                    else { 
                        // For distributor index 1 the combo boxes are preset because
                        // setupPalletDistributor hides them for that distributor, so they cannot
                        // be chosen by hand.
                        this.serviceSurchargeEdit.cboConsignmentType.SelectedIndex = 3;
                        // The else branch runs for any PalletDistributor value other than 0, not
                        // only 1. The three combo boxes get fixed indexes after the new item has
                        // become current.
                        this.serviceSurchargeEdit.cboStatus.SelectedIndex = 1;
                        this.serviceSurchargeEdit.cboRegion.SelectedIndex = 1;
                    }

                    break;
                case 7:
                    // The users tab passes true, so the six registration fields are enabled for
                    // the new user.
                    this.EditAddMode(true, true);
                    this.userRegistration.firstName.Focus();
                    Keyboard.Focus(this.userRegistration.firstName);

                    // The new User exists only in the view until Save commits it or Revert cancels
                    // it. Nothing is stored by this handler.
                    User user = new User();
                    this.usersView.AddNewItem(user);
                    if (!Properties.Settings.Default.HideInitialErrors) {
                        this.userRegistration.email.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        // The password box is bound through the PasswordBoxAssistant.BoundPassword
                        // attached property, so its binding expression is fetched through that
                        // property rather than a Text property.
                        this.userRegistration.password.GetBindingExpression(PasswordBoxAssistant.BoundPassword).UpdateSource();
                        this.userRegistration.firstName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.userRegistration.lastName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.userRegistration.passwordHint.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                        // The confirm box is validated separately because it is not cleared by the
                        // source updates above.
                        this.userRegistration.ValidateConfirmPassword();
                    }
                    else {
                        // With initial errors hidden, any password error left from an earlier
                        // record is cleared so the new row starts without one.
                        this.removePasswordError();
                    }

                    this.UsersViewSource.View.MoveCurrentTo(user);
                    this.userDefinition.dataGridUserDef.ScrollIntoView(
                        this.userDefinition.dataGridUserDef.Items.CurrentItem);
                    // Reset after the add so later password handling sees no user change for the
                    // new record.
                    this.userRegistration.passwordChanged = false;
                    break;
            }
        }

        /// <summary>
        /// The pallet, parcel and surcharge tabs enable Edit here; the users tab leaves CanExecute
        /// at its default of false.
        /// </summary>
        private void cmdEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // There is no default case, so on tabs 0 to 3 Edit stays disabled.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // The null check on CurrentItem runs first, so the cast never sees null. This
                    // case reads the cached palletsView, whereas the surcharge case reads
                    // ServiceSurchargesViewSource.View.
                    e.CanExecute = this.palletsView.CurrentItem != null &&
                        ((ConItemDef)this.palletsView.CurrentItem).ConItemDefID > 0 &&
                        this.palletsView.IsAddingNew == false &&
                        this.palletDefinition.IsEditingRow == false;
                    break;
                case 5:
                    e.CanExecute = this.parcelsView.CurrentItem != null &&
                        ((ConItemDef)this.parcelsView.CurrentItem).ConItemDefID > 0 &&
                        this.parcelsView.IsAddingNew == false &&
                        this.parcelDefinition.IsEditingRow == false;
                    break;
                case 6:
                    // An ID of 0 or below marks a record not yet saved, so it cannot be edited.
                    e.CanExecute = this.ServiceSurchargesViewSource.View.CurrentItem !=
                        null && ((ServiceSurcharge)this.ServiceSurchargesViewSource.View.CurrentItem).ServiceSurchargeID > 0 &&
                        this.serviceSurchargesView.IsAddingNew == false &&
                        this.serviceSurchargeDefinition.IsEditingRow == false;
                    break;
                case 7:
                    break;
            }
        }

        /// <summary>
        /// Opens an edit transaction on the current item of the open tab. Values typed afterwards
        /// are either committed by Save or rolled back by CancelHelper through CancelEdit. The
        /// users tab does nothing here.
        /// </summary>
        private void cmdEdit_Executed(object sender, ExecutedRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // EditAddMode runs before Focus so the description box is already enabled.
                    // EditItem then makes the current row the CurrentEditItem and sets
                    // IsEditingItem to true.
                    EditAddMode(true, true);
                    this.palletDefEdit.description.Focus();
                    this.palletsView.EditItem(this.palletsView.CurrentItem);
                    break;
                case 5:
                    EditAddMode(true, true);
                    this.parcelDefEdit.description.Focus();
                    this.parcelsView.EditItem(this.parcelsView.CurrentItem);
                    break;
                case 6:
                    EditAddMode(true, false);
                    serviceSurchargeFocusHelper();
                    this.serviceSurchargesView.EditItem(this.serviceSurchargesView.CurrentItem);
                    break;
                case 7:
                    break;
            }
        }

        /// <summary>
        /// Revert is only possible while an add or an edit is in progress.
        /// </summary>
        private void cmdRevert_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // IsAddingNew comes from the view, and IsEditingRow from the definition control that
            // EditAddMode sets. A pending delete or recover also enables Revert, because both call
            // EditAddMode(true, false).
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    e.CanExecute = this.palletsView.IsAddingNew ||
                        this.palletDefinition.IsEditingRow;
                    break;
                case 5:
                    e.CanExecute = this.parcelsView.IsAddingNew ||
                        this.parcelDefinition.IsEditingRow;
                    break;
                case 6:
                    e.CanExecute = this.serviceSurchargesView.IsAddingNew ||
                        this.serviceSurchargeDefinition.IsEditingRow;
                    break;
                case 7:
                    e.CanExecute = this.usersView.IsAddingNew ||
                        this.userDefinition.IsEditingRow;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// All undo work is in CancelHelper, which acts on the tab selected now. EditAddMode
        /// disables every other tab during an edit, so this is the tab on which the edit started.
        /// </summary>
        private void cmdRevert_Executed(object sender, ExecutedRoutedEventArgs e) {
            this.CancelHelper();
        }

        /// <summary>
        /// On the pallet and parcel tabs Save is enabled when a row is selected and Save_Helper
        /// passes.
        /// </summary>
        private void cmdSave_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // CanExecute starts as false. Cases 4 and 5 only ever raise it to true, case 6 assigns
            // it on both branches, and case 7 assigns it only when its first condition holds.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:

                    // Unlike the surcharge and user tabs, no HasChanges check is made here. An
                    // unchanged pallet edit can reach Save, where saverHelper cancels it through
                    // NoBeginChangesExist.
                    if (this.palletDefinition.dataGridConItemDef.SelectedIndex != -1 && this.palletDefEdit.Save_Helper()) {
                        e.CanExecute = true;
                    }
                    break;
                case 5:

                    if (this.parcelDefinition.dataGridConItemDef.SelectedIndex != -1 && this.parcelDefEdit.Save_Helper()) {
                        e.CanExecute = true;
                    }
                    break;
                case 6:
                    
                    // Every edit binding must be free of validation errors; serviceCode and
                    // description must also be non-empty, and description longer than 3
                    // characters, e.g. "Tail" (4) passes, "AM" does not.
                    if (this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.SelectedIndex != -1 &&
                        this.serviceSurchargeEdit.cboRegion.GetBindingExpression(
                        System.Windows.Controls.Primitives.Selector.SelectedValueProperty).HasError == false &&
                        this.serviceSurchargeEdit.cboStatus.GetBindingExpression(
                        System.Windows.Controls.Primitives.Selector.SelectedValueProperty).HasError == false &&
                        this.serviceSurchargeEdit.cboConsignmentType.GetBindingExpression(
                        System.Windows.Controls.Primitives.Selector.SelectedValueProperty).HasError == false &&
                        this.serviceSurchargeEdit.serviceCode.GetBindingExpression(TextBox.TextProperty).HasError == false &&
                        !string.IsNullOrEmpty(this.serviceSurchargeEdit.serviceCode.Text) &&
                        this.serviceSurchargeEdit.shortText.GetBindingExpression(TextBox.TextProperty).HasError == false &&
                        this.serviceSurchargeEdit.surchargeCode.GetBindingExpression(TextBox.TextProperty).HasError == false &&
                        this.serviceSurchargeEdit.description.GetBindingExpression(TextBox.TextProperty).HasError == false &&
                        !string.IsNullOrEmpty(this.serviceSurchargeEdit.description.Text) &&
                        this.serviceSurchargeEdit.description.Text.Length > 3) {
                        // Distributor index 1 also requires a list order of at least 1.
                        if (Properties.Settings.Default.PalletDistributor == 1) {
                            // Save also needs HasChanges on the current item, so an unchanged
                            // record cannot be saved.
                            e.CanExecute = ((ServiceSurcharge)this.serviceSurchargesView.CurrentItem).HasChanges && 
                                (this.serviceSurchargeEdit.iudListOrder.Value > 0);
                        }
                        else {
                            // For index 0, and for any value other than 1, list order is not
                            // checked and only HasChanges decides.
                            e.CanExecute = ((ServiceSurcharge)this.serviceSurchargesView.CurrentItem).HasChanges;
                        }
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 7:
                    // The user-tab condition leaves CanExecute false when the selection is empty
                    // or Save_Helper fails.
                    if (this.userDefinition.dataGridUserDef.SelectedIndex != -1 &&
                        this.userRegistration.Save_Helper()) {
                        // Save_Helper runs only when a row is selected, because && short-circuits.
                        // HasChanges then decides, so an untouched user record keeps Save
                        // disabled.
                        e.CanExecute = ((User)this.usersView.CurrentItem).HasChanges;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each case cancels an unchanged edit, skips the duplicate check when the save only
        /// changes the deleted flag, warns on duplicates without saving, and otherwise saves,
        /// commits, leaves edit mode and refreshes.
        /// </summary>
        private void cmdSave_Executed(object sender, ExecutedRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // Pallets and parcels share saverHelper and pass it their own view, edit panel
                    // and grid control.
                    this.saverHelper(this.palletsView, this.palletDefEdit, this.palletDefinition);
                    break;
                case 5:
                    this.saverHelper(this.parcelsView, this.parcelDefEdit, this.parcelDefinition);
                    break;
                case 6:
                    // Focusing the grid first moves focus out of the edit controls so bindings
                    // that update on lost focus push their values before saving.
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Focus();
                    ServiceSurchargeService service = new ServiceSurchargeService(true);
                    // If no changes were made to the record, cancel the edit
                    if (this.serviceSurchargesView.IsEditingItem &&
                        ((ServiceSurcharge)this.serviceSurchargesView.CurrentEditItem).NoBeginChangesExist()) {
                        // CancelHelper rolls back the untouched edit and leaves edit mode. The
                        // break then leaves the switch, so no save, commit or refresh follows.
                        this.CancelHelper();
                        break;
                    }
                    // If record is changed and won't be deleted
                    bool deleted = false;
                    // A change of the deleted flag alone bypasses the duplicate check, so delete
                    // and recover are never blocked as duplicates.
                    if (this.serviceSurchargesView.IsEditingItem) {
                        // DeletedChanged is given the current IsDeleted. When it reports a change,
                        // the save only deletes or recovers, and result stays false.
                        deleted = ((ServiceSurcharge)this.serviceSurchargesView.CurrentEditItem).DeletedChanged(
                            ((ServiceSurcharge)this.serviceSurchargesView.CurrentEditItem).IsDeleted);
                    }
                    // deleted and result are declared in this case, but a switch section shares
                    // one scope with the whole switch block. That is why case 7 assigns them
                    // without declaring them again.
                    bool result = false;
                    // For a delete or recover, the duplicate check is skipped and the code goes
                    // straight to the save branch below.
                    if (!deleted) {
                        if (this.serviceSurchargesView.IsEditingItem) {
                            result = service.CheckForDuplicates(
                                                (ServiceSurcharge)this.serviceSurchargesView.CurrentEditItem);
                        }
                        else if (this.serviceSurchargesView.IsAddingNew) {
                            result = service.CheckForDuplicates(
                                                (ServiceSurcharge)this.serviceSurchargesView.CurrentAddItem);
                        }
                    }

                    // On a duplicate the add or edit stays open, so the user can correct it or
                    // revert.
                    if (result) {
                        MessageBoxHelper.ShowOk(this.mainLauncherForm,
                            "Duplicate Service Surcharge?" + Environment.NewLine + Environment.NewLine +
                            this.serviceSurchargeEdit.cboRegion.SelectedValue + " " +
                            this.serviceSurchargeEdit.cboStatus.SelectedValue
                            + " " + this.serviceSurchargeEdit.shortText.Text + " " +
                            this.serviceSurchargeEdit.description.Text + Environment.NewLine +
                            "Changes cannot be saved. ", MessageBoxType.Warning, 5000);
                    }
                    else {
                        // The service save runs before CommitNew or CommitEdit; if Save throws,
                        // the view still holds the open add or edit.
                        if (this.serviceSurchargesView.IsAddingNew) {
                            // For an add, CurrentAddItem is the new surcharge. CommitNew then ends
                            // the add transaction, so IsAddingNew turns false before EditAddMode
                            // runs.
                            service.Save((ServiceSurcharge)this.serviceSurchargesView.CurrentAddItem);
                            this.serviceSurchargesView.CommitNew();
                        }
                        else if (this.serviceSurchargesView.IsEditingItem) {
                            service.Save((ServiceSurcharge)this.serviceSurchargesView.CurrentEditItem);
                            this.serviceSurchargesView.CommitEdit();
                        }

                        // Leaving edit mode enables the other tabs and the filter panel again and
                        // disables every surcharge field.
                        this.EditAddMode(false, false);
                        // Refresh re-applies the Active/Deleted/Both filter, so a record whose
                        // deleted flag changed may leave the grid.
                        this.serviceSurchargesView.Refresh();
                        // After Refresh the current item may be filtered out and null, so
                        // scrolling is skipped.
                        if (this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem != null) {
                            this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.ScrollIntoView(
                                this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem);
                        }
                    }
                    
                    break;
                case 7:
                    // The same focus step as in the surcharge case, applied to the user grid, so
                    // the registration fields push their values before the checks below.
                    this.userDefinition.dataGridUserDef.Focus();
                    UserService userService = new UserService(true);

                    // If no changes were made to the record, cancel the edit
                    if (this.usersView.IsEditingItem &&
                        ((User)this.usersView.CurrentEditItem).NoBeginChangesExist()) {
                        // As for surcharges, an unchanged user edit is rolled back and the break
                        // skips the save, commit and refresh.
                        this.CancelHelper();

                        break;
                    }

                    // If record is changed and won't be deleted
                    deleted = false;
                    if (this.usersView.IsEditingItem) {
                        deleted = ((User)this.usersView.CurrentEditItem).DeletedChanged(
                            ((User)this.usersView.CurrentEditItem).IsDeleted);
                    }
                    // Assigned without a declaration because the variable is declared in case 6
                    // and shares its scope.
                    result = false;
                    if (!deleted) {
                        if (this.usersView.IsEditingItem) {
                            result = userService.CheckForDuplicates(
                                                (User)this.usersView.CurrentEditItem);
                        }

                        // Unlike the surcharge case this is a separate if; both an add and an edit
                        // cannot be open at once on a ListCollectionView, so at most one check
                        // runs.
                        if (this.usersView.IsAddingNew) {
                            result = userService.CheckForDuplicates(
                                                (User)this.usersView.CurrentAddItem);
                        }
                    }

                    if (result) {
                        MessageBoxHelper.ShowOk(this.mainLauncherForm,
                            "Duplicate User email?" + Environment.NewLine + Environment.NewLine +
                            this.userRegistration.email.Text + " " +
                            this.userRegistration.fullName.Text + Environment.NewLine +
                            "Changes cannot be saved. ", MessageBoxType.Warning, 5000);
                    }
                    else {
                        if (this.usersView.IsAddingNew) {
                            userService.Save((User)this.usersView.CurrentAddItem);
                            this.usersView.CommitNew();
                        }
                        else if (this.usersView.IsEditingItem) {
                            // A user marked deleted is removed through the service rather than
                            // saved; the other record types only save the flag.
                            if (((User)this.usersView.CurrentEditItem).IsDeleted) {
                                userService.Delete((User)this.usersView.CurrentEditItem);
                            }
                            else {
                                userService.Save((User)this.usersView.CurrentEditItem);
                            }
                            // CommitEdit follows either the Delete or the Save call and ends the
                            // edit transaction in both cases.
                            this.usersView.CommitEdit();
                        }

                        // includeEditFields is true here so the user text boxes are disabled again
                        // after saving.
                        this.EditAddMode(false, true);
                        // Refresh runs UsersViewSource_Filter again, which drops a user whose
                        // delete has just been saved.
                        this.usersView.Refresh();

                        if (this.userDefinition.dataGridUserDef.Items.CurrentItem != null) {
                            this.userDefinition.dataGridUserDef.ScrollIntoView(this.userDefinition.dataGridUserDef.Items.CurrentItem);
                        }
                    }
                    // Runs whether or not the save succeeded.
                    this.userRegistration.passwordChanged = false;
                    break;
                default:
                    break;
            }
        }

        #region Delete Command

        /// <summary>
        /// Delete marks a record; deleting is disabled for surcharge IDs 12 or below and for user
        /// IDs 1 or below.
        /// </summary>
        private void cmdDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Follows cmdRecover_CanExecute with IsDeleted == false instead of true. Pallets and
            // parcels have no ID bound, so any selected, active definition can be deleted.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    e.CanExecute =
                        this.palletDefinition.dataGridConItemDef.SelectedIndex != -1 &&
                        this.palletsView.IsAddingNew == false &&
                        this.palletDefinition.IsEditingRow == false &&
                        ((ConItemDef)this.palletDefinition.dataGridConItemDef.SelectedItem).IsDeleted == false;
                    break;
                case 5:
                    e.CanExecute =
                        this.parcelDefinition.dataGridConItemDef.SelectedIndex != -1 &&
                        this.parcelsView.IsAddingNew == false &&
                        this.parcelDefinition.IsEditingRow == false &&
                        ((ConItemDef)this.parcelDefinition.dataGridConItemDef.SelectedItem).IsDeleted == false;
                    break;
                case 6:
                    e.CanExecute = 
                        this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.SelectedIndex != -1 &&
                        this.serviceSurchargesView.IsAddingNew == false &&
                        this.serviceSurchargeDefinition.IsEditingRow == false &&
                        ((ServiceSurcharge)this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.SelectedItem).ServiceSurchargeID > 12 &&
                        ((ServiceSurcharge)this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.SelectedItem).IsDeleted == false;
                    break;
                case 7:
                    // UserID 1 and below can never be deleted here, e.g. UserID 1 is refused and
                    // UserID 2 is allowed, provided that user is not already deleted.
                    e.CanExecute =
                        this.userDefinition.dataGridUserDef.SelectedIndex != -1 && 
                        this.usersView.IsAddingNew == false &&
                        this.userDefinition.IsEditingRow == false && 
                        ((User)this.userDefinition.dataGridUserDef.SelectedItem).UserID > 1 &&
                        ((User)this.userDefinition.dataGridUserDef.SelectedItem).IsDeleted == false;
                    break;
                default:
                    e.CanExecute = false;
                    break;
            }
        }

        /// <summary>
        /// Deletion does not save: it opens an edit and sets IsDeleted, and Save completes it.
        /// </summary>
        private void cmdDelete_Executed(object sender, ExecutedRoutedEventArgs e) {
            // The record is not removed here. IsDeleted is set inside an open edit, and the Active
            // filter hides the row only after Save has committed and refreshed the view.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    bool? palletResult = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to delete the Pallet?" + Environment.NewLine +
                        Environment.NewLine + this.palletDefEdit.description.Text);
                    if (palletResult == true) {
                        // includeEditFields is false, so the pallet fields stay disabled and the
                        // user can only Save or Revert the flag change.
                        EditAddMode(true, false);
                        // EditItem must come first, because CurrentEditItem is null until an edit
                        // is open and the cast on the next line would fail.
                        this.palletsView.EditItem(this.palletsView.CurrentItem);
                        ((ConItemDef)this.palletsView.CurrentEditItem).IsDeleted = true;
                    }
                    break;
                case 5:
                    bool? parcelResult = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to delete the Parcel?" + Environment.NewLine +
                        Environment.NewLine + this.parcelDefEdit.description.Text);
                    if (parcelResult == true) {
                        EditAddMode(true, false);
                        this.parcelsView.EditItem(this.parcelsView.CurrentItem);
                        ((ConItemDef)this.parcelsView.CurrentEditItem).IsDeleted = true;
                    }
                    break;
                case 6:
                    bool? surchargeResult = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to deactivate the Service Surcharge?" + Environment.NewLine +
                        Environment.NewLine + this.serviceSurchargeEdit.cboRegion.SelectedValue + " " +
                        this.serviceSurchargeEdit.cboStatus.SelectedValue
                        + " " + this.serviceSurchargeEdit.shortText.Text + " " + this.serviceSurchargeEdit.description.Text);
                    if (surchargeResult == true) {
                        EditAddMode(true, false);
                        // Only the surcharge case moves focus here, to the first field of the
                        // distributor's layout. That panel is editable, since its EditAddMode case
                        // ignores includeEditFields.
                        serviceSurchargeFocusHelper();
                        this.serviceSurchargesView.EditItem(this.serviceSurchargesView.CurrentItem);
                        ((ServiceSurcharge)this.serviceSurchargesView.CurrentEditItem).IsDeleted = true;
                    }
                    break;
                case 7:
                    bool? result = MessageBoxHelper.YesNo(this.mainLauncherForm,
                        "Do want to delete the User?" + Environment.NewLine +
                        Environment.NewLine + this.userRegistration.email.Text + " " +
                        this.userRegistration.firstName.Text +  " " + this.userRegistration.lastName.Text);
                    if (result == true) {
                        // Unlike recover, the user case leaves focus where it was.
                        this.EditAddMode(true, false);
                        this.usersView.EditItem(this.usersView.CurrentItem);
                        ((User)this.usersView.CurrentEditItem).IsDeleted = true;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Bottom Command

        /// <summary>
        /// Bottom is disabled when already on the last row; with an empty grid, CurrentPosition -1
        /// equals Count - 1 = -1, so it is disabled too.
        /// </summary>
        private void cmdBottom_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Each case first needs the view source and its View to exist, and no add or edit to
            // be open, so navigation cannot leave a record half-edited.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // Example: with 5 rows, position 4 gives 4 != 4, so Bottom is disabled.
                    // Position 2 or -1 gives a value other than 4, so it is enabled.
                    if (this.palletsViewSource != null && this.palletsViewSource.View != null &&
                                this.palletsView.IsAddingNew == false && this.palletDefinition.IsEditingRow == false) {
                        // Position comes from the view source while Count comes from the grid's
                        // items; both reflect the same filtered view.
                        e.CanExecute = this.palletsViewSource.View.CurrentPosition != this.palletDefinition.dataGridConItemDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 5:
                    if (this.parcelsViewSource != null && this.parcelsViewSource.View != null &&
                                this.parcelsView.IsAddingNew == false && this.parcelDefinition.IsEditingRow == false) {
                        e.CanExecute = this.parcelsViewSource.View.CurrentPosition != this.parcelDefinition.dataGridConItemDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 6:
                    if (this.ServiceSurchargesViewSource != null && this.ServiceSurchargesViewSource.View != null &&
                                this.serviceSurchargesView.IsAddingNew == false && this.serviceSurchargeDefinition.IsEditingRow == false) {
                        e.CanExecute = this.ServiceSurchargesViewSource.View.CurrentPosition != this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 7:
                    if (this.UsersViewSource != null && this.UsersViewSource.View != null && this.usersView.IsAddingNew == false
                                && this.userDefinition.IsEditingRow == false) {
                        e.CanExecute = this.UsersViewSource.View.CurrentPosition != this.userDefinition.dataGridUserDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Focus goes to the grid before the move, which takes it out of the edit panel.
        /// </summary>
        private void cmdBottom_Executed(object sender, ExecutedRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    this.palletDefinition.dataGridConItemDef.Focus();
                    // CanExecute has already ruled out an empty view and the last row, so this
                    // move always lands on a real item.
                    this.palletsViewSource.View.MoveCurrentToLast();
                    this.palletDefinition.dataGridConItemDef.ScrollIntoView(
                        this.palletDefinition.dataGridConItemDef.Items.CurrentItem);
                    break;
                case 5:
                    this.parcelDefinition.dataGridConItemDef.Focus();
                    this.parcelsViewSource.View.MoveCurrentToLast();
                    this.parcelDefinition.dataGridConItemDef.ScrollIntoView(
                        this.parcelDefinition.dataGridConItemDef.Items.CurrentItem);
                    break;
                case 6:
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Focus();
                    this.ServiceSurchargesViewSource.View.MoveCurrentToLast();
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.ScrollIntoView(
                        this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem);
                    break;
                case 7:
                    this.userDefinition.dataGridUserDef.Focus();
                    this.UsersViewSource.View.MoveCurrentToLast();
                    this.userDefinition.dataGridUserDef.ScrollIntoView(
                        this.userDefinition.dataGridUserDef.Items.CurrentItem);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Next Command

        /// <summary>
        /// With an empty grid Count - 1 is -1 and CurrentPosition is -1, so Next is disabled.
        /// </summary>
        private void cmdNext_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // < is used rather than !=, so a position past the end also disables Next. Example:
            // with 5 rows, position 3 gives 3 < 4 and Next is enabled. Position 4 or 5 disables
            // it.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    if (this.palletsViewSource != null && this.palletsViewSource.View != null &&
                                this.palletsView.IsAddingNew == false && this.palletDefinition.IsEditingRow == false) {
                        e.CanExecute = this.palletsViewSource.View.CurrentPosition < this.palletDefinition.dataGridConItemDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 5:
                    if (this.parcelsViewSource != null && this.parcelsViewSource.View != null &&
                                this.parcelsView.IsAddingNew == false && this.parcelDefinition.IsEditingRow == false) {
                        e.CanExecute = this.parcelsViewSource.View.CurrentPosition < this.parcelDefinition.dataGridConItemDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 6:
                    if (this.ServiceSurchargesViewSource != null && this.ServiceSurchargesViewSource.View != null &&
                                this.serviceSurchargesView.IsAddingNew == false && this.serviceSurchargeDefinition.IsEditingRow == false) {
                        e.CanExecute = this.ServiceSurchargesViewSource.View.CurrentPosition < this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 7:
                    if (this.UsersViewSource != null && this.UsersViewSource.View != null && this.usersView.IsAddingNew == false 
                                && this.userDefinition.IsEditingRow == false) {
                        e.CanExecute = this.UsersViewSource.View.CurrentPosition < this.userDefinition.dataGridUserDef.Items.Count - 1;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The pallet and parcel cases also call Keyboard.Focus on the grid. The surcharge and user
        /// cases call Focus alone.
        /// </summary>
        private void cmdNext_Executed(object sender, ExecutedRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    this.palletDefinition.dataGridConItemDef.Focus();
                    Keyboard.Focus(this.palletDefinition.dataGridConItemDef);
                    this.palletsViewSource.View.MoveCurrentToNext();
                    // Guarded because the view can move past the last item, leaving no current
                    // item to scroll to.
                    if (this.palletDefinition.dataGridConItemDef.Items.CurrentItem != null) {
                        this.palletDefinition.dataGridConItemDef.ScrollIntoView(
                            this.palletDefinition.dataGridConItemDef.Items.CurrentItem);
                    }
                    break;
                case 5:
                    this.parcelDefinition.dataGridConItemDef.Focus();
                    Keyboard.Focus(this.parcelDefinition.dataGridConItemDef);
                    this.parcelsViewSource.View.MoveCurrentToNext();
                    if (this.parcelDefinition.dataGridConItemDef.Items.CurrentItem != null) {
                        this.parcelDefinition.dataGridConItemDef.ScrollIntoView(
                            this.parcelDefinition.dataGridConItemDef.Items.CurrentItem);
                    }
                    break;
                case 6:
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Focus();
                    this.ServiceSurchargesViewSource.View.MoveCurrentToNext();
                    if (this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem != null) {
                        this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.ScrollIntoView(
                            this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem);
                    }
                    break;
                case 7:
                    this.userDefinition.dataGridUserDef.Focus();
                    this.UsersViewSource.View.MoveCurrentToNext();
                    if (this.userDefinition.dataGridUserDef.Items.CurrentItem != null) {
                        this.userDefinition.dataGridUserDef.ScrollIntoView(
                            this.userDefinition.dataGridUserDef.Items.CurrentItem);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Previous Command

        /// <summary>
        /// Previous and Top are disabled on the first row and on an empty view; -1 alone would not
        /// be 0, hence the IsEmpty check.
        /// </summary>
        private void cmdPrevious_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Example: position 0 disables Previous. Position -1 with rows present gives -1 != 0
            // and a view that is not empty, so Previous stays enabled.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    if (this.palletsViewSource != null && this.palletsViewSource.View != null &&
                                this.palletsView.IsAddingNew == false && this.palletDefinition.IsEditingRow == false) {
                        e.CanExecute = this.palletsViewSource.View.CurrentPosition != 0 &&
                                !this.palletsViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 5:
                    if (this.parcelsViewSource != null && this.parcelsViewSource.View != null &&
                                this.parcelsView.IsAddingNew == false && this.parcelDefinition.IsEditingRow == false) {
                        e.CanExecute = this.parcelsViewSource.View.CurrentPosition != 0 &&
                                !this.parcelsViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 6:
                    if (this.ServiceSurchargesViewSource != null && this.ServiceSurchargesViewSource.View != null &&
                                this.serviceSurchargesView.IsAddingNew == false && this.serviceSurchargeDefinition.IsEditingRow == false) {
                        e.CanExecute = this.ServiceSurchargesViewSource.View.CurrentPosition != 0 &&
                                !this.ServiceSurchargesViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 7:
                    if (this.UsersViewSource != null && this.UsersViewSource.View != null && this.usersView.IsAddingNew == false 
                                && this.userDefinition.IsEditingRow == false) {
                        e.CanExecute = this.UsersViewSource.View.CurrentPosition != 0 &&
                                !this.UsersViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// From position -1 the move finds no earlier item and CurrentItem stays null, which is why
        /// the scroll is guarded.
        /// </summary>
        private void cmdPrevious_Executed(object sender, ExecutedRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    this.palletDefinition.dataGridConItemDef.Focus();
                    Keyboard.Focus(this.palletDefinition.dataGridConItemDef);
                    this.palletsViewSource.View.MoveCurrentToPrevious();
                    if (this.palletDefinition.dataGridConItemDef.Items.CurrentItem != null) {
                        this.palletDefinition.dataGridConItemDef.ScrollIntoView(
                            this.palletDefinition.dataGridConItemDef.Items.CurrentItem);
                    }
                    break;
                case 5:
                    this.parcelDefinition.dataGridConItemDef.Focus();
                    Keyboard.Focus(this.parcelDefinition.dataGridConItemDef);
                    this.parcelsViewSource.View.MoveCurrentToPrevious();
                    if (this.parcelDefinition.dataGridConItemDef.Items.CurrentItem != null) {
                        this.parcelDefinition.dataGridConItemDef.ScrollIntoView(
                            this.parcelDefinition.dataGridConItemDef.Items.CurrentItem);
                    }
                    break;
                case 6:
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Focus();
                    this.ServiceSurchargesViewSource.View.MoveCurrentToPrevious();
                    if (this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem != null) {
                        this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.ScrollIntoView(
                            this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem);
                    }
                    break;
                case 7:
                    this.userDefinition.dataGridUserDef.Focus();
                    this.UsersViewSource.View.MoveCurrentToPrevious();
                    if (this.userDefinition.dataGridUserDef.Items.CurrentItem != null) {
                        this.userDefinition.dataGridUserDef.ScrollIntoView(
                            this.userDefinition.dataGridUserDef.Items.CurrentItem);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Top Command

        /// <summary>
        /// Uses the same condition as cmdPrevious_CanExecute, so Top and Previous are always
        /// enabled or disabled together.
        /// </summary>
        private void cmdTop_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    if (this.palletsViewSource != null && this.palletsViewSource.View != null &&
                                this.palletsView.IsAddingNew == false && this.palletDefinition.IsEditingRow == false) {
                        e.CanExecute = this.palletsViewSource.View.CurrentPosition != 0 && !this.palletsViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 5:
                    if (this.parcelsViewSource != null && this.parcelsViewSource.View != null &&
                                this.parcelsView.IsAddingNew == false && this.parcelDefinition.IsEditingRow == false) {
                        e.CanExecute = this.parcelsViewSource.View.CurrentPosition != 0 && !this.parcelsViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 6:
                    if (this.ServiceSurchargesViewSource != null && this.ServiceSurchargesViewSource.View != null &&
                                this.serviceSurchargesView.IsAddingNew == false && this.serviceSurchargeDefinition.IsEditingRow == false) {
                        e.CanExecute = this.ServiceSurchargesViewSource.View.CurrentPosition != 0 && !this.ServiceSurchargesViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                case 7:
                    if (this.UsersViewSource != null && this.UsersViewSource.View != null && this.usersView.IsAddingNew == false &&
                                this.userDefinition.IsEditingRow == false) {
                        e.CanExecute = this.UsersViewSource.View.CurrentPosition != 0 && !this.UsersViewSource.View.IsEmpty;
                    }
                    else {
                        e.CanExecute = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// MoveCurrentToFirst leaves a null current item only on an empty view, and the guard
        /// before each scroll covers that case.
        /// </summary>
        private void cmdTop_Executed(object sender, ExecutedRoutedEventArgs e) {
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    this.palletDefinition.dataGridConItemDef.Focus();
                    Keyboard.Focus(this.palletDefinition.dataGridConItemDef);
                    this.palletsViewSource.View.MoveCurrentToFirst();
                    if (this.palletDefinition.dataGridConItemDef.Items.CurrentItem != null) {
                        this.palletDefinition.dataGridConItemDef.ScrollIntoView(
                            this.palletDefinition.dataGridConItemDef.Items.CurrentItem);
                    }
                    break;
                case 5:
                    this.parcelDefinition.dataGridConItemDef.Focus();
                    Keyboard.Focus(this.parcelDefinition.dataGridConItemDef);
                    this.parcelsViewSource.View.MoveCurrentToFirst();
                    if (this.parcelDefinition.dataGridConItemDef.Items.CurrentItem != null) {
                        this.parcelDefinition.dataGridConItemDef.ScrollIntoView(
                            this.parcelDefinition.dataGridConItemDef.Items.CurrentItem);
                    }
                    break;
                case 6:
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Focus();
                    this.ServiceSurchargesViewSource.View.MoveCurrentToFirst();
                    if (this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem != null) {
                        this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.ScrollIntoView(
                            this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Items.CurrentItem);
                    }
                    break;
                case 7:
                    this.userDefinition.dataGridUserDef.Focus();
                    this.UsersViewSource.View.MoveCurrentToFirst();
                    if (this.userDefinition.dataGridUserDef.Items.CurrentItem != null) {
                        this.userDefinition.dataGridUserDef.ScrollIntoView(
                            this.userDefinition.dataGridUserDef.Items.CurrentItem);
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #endregion

        #region Document

        /// <summary>
        /// The chosen path is stored in settings and the preview reloaded from it; cancelling
        /// leaves both unchanged.
        /// </summary>
        private void btnlogoEmail_Click(object sender, RoutedEventArgs e) {
            // Uses the Windows Forms OpenFileDialog, whose ShowDialog returns a DialogResult
            // rather than the nullable bool of the WPF dialog.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            // Starts in PalSist\Assets under the common application data folder, for example
            // C:\ProgramData\PalSist\Assets on a default Windows install.
            dlg.InitialDirectory =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "PalSist\\Assets");
            // The filter string holds two entries separated by pipes. FilterIndex is one-based, so
            // 1 selects the jpg entry and All files stays available.
            dlg.Filter = "jpg files (*.jpg)|*.jpg|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so relative paths elsewhere are not moved by the browse.
            dlg.RestoreDirectory = true;
            dlg.Multiselect = false;
            dlg.Title = "Select Document Logo";

            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK) {
                // The chosen path is assigned to the setting here, and Settings.Default.Save is
                // not called by this handler.
                Properties.Settings.Default.LogoEmail = dlg.FileName;
                // The preview reloads from the same path. If loading fails, ImageSource_FromFile
                // returns null and the image goes blank.
                this.logoEmailImg.Source = ImageSource_FromFile(Properties.Settings.Default.LogoEmail);
            }
        }

        #endregion

        /// <summary>
        /// Tag being null acts as a guard; any code that sets Tag suppresses this handler. The
        /// IsLoaded check skips selection changes raised while the binding is first applied.
        /// </summary>
        private void cboAvailableServers_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            if (cboAvailableServers.IsLoaded && cboAvailableServers.Tag == null) {
                string serverConnect = "";
                // A change back to the original server name gives no message.
                if (this.originalServerName != cboAvailableServers.SelectedValue.ToString()) {
                    serverConnect = "Please restart PalSist™ to confirm server name change.";
                }

                // This empty-string check is what keeps the message from showing when the name is
                // unchanged.
                if (!String.IsNullOrEmpty(serverConnect)) {
                    MessageBoxHelper.ShowOk(this.mainLauncherForm, serverConnect, MessageBoxType.Information, 0);
                }

                // Runs on every change that passes the guard, whether or not a message was shown.
                cboAvailableServers.IsEnabled = true;
            }
        }

        #region Grid Focus
        /// <summary>
        /// Return jumps to the previous wizard button instead of moving down the grid. Tab leaves
        /// the grid to a fixed control, and Shift+Tab goes to the last edit field when editing, or
        /// the filter radio button otherwise.
        /// </summary>
        private void dataGridDefinition_PreviewKeyDown(object sender, KeyEventArgs e) {
            DataGrid grid = sender as DataGrid;

            // PreviewKeyDown tunnels before the DataGrid handles the key, so marking Return as
            // handled stops the grid's own move to the next row.
            if (Key.Return == e.Key) {
                e.Handled = true;
                // Focus goes to the launcher's previous wizard button, which Page_Loaded placed in
                // its own focus scope.
                this.mainLauncherForm.wizardButtons.previous.Focus();
                Keyboard.Focus(this.mainLauncherForm.wizardButtons.previous);
            }
            else if (Key.Tab == e.Key) {
                e.Handled = true;
                // Shift is read from the live keyboard state rather than from the event's
                // modifiers, and either shift key counts.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
                    switch (this.preferenceTabs.SelectedIndex) {
                        case 4:
                            // While editing, Shift+Tab goes back to the last field of the panel:
                            // height for pallets and parcels, description for surcharges, and
                            // passwordHint for users.
                            if (this.palletDefinition.IsEditingRow) {
                                this.palletDefEdit.height.Focus();
                                Keyboard.Focus(this.palletDefEdit.height);
                            }
                            else {
                                this.palletDefEdit.rbBoth.Focus();
                                Keyboard.Focus(this.palletDefEdit.rbBoth);
                            }
                            break;
                        case 5:
                            if (this.parcelDefinition.IsEditingRow) {
                                this.parcelDefEdit.height.Focus();
                                Keyboard.Focus(this.parcelDefEdit.height);
                            }
                            else {
                                this.parcelDefEdit.rbBoth.Focus();
                                Keyboard.Focus(this.parcelDefEdit.rbBoth);
                            }
                            break;
                        case 6:
                            if (this.serviceSurchargeDefinition.IsEditingRow) {
                                this.serviceSurchargeEdit.description.Focus();
                                Keyboard.Focus(this.serviceSurchargeEdit.description);
                            }
                            else {
                                this.serviceSurchargeEdit.rbBothSS.Focus();
                                Keyboard.Focus(this.serviceSurchargeEdit.rbBothSS);
                            }
                            break;
                        case 7:
                            if (this.userDefinition.IsEditingRow) {
                                this.userRegistration.passwordHint.Focus();
                                Keyboard.Focus(this.userRegistration.passwordHint);
                            }
                            else {
                                this.mainLauncherForm.wizardButtons.previous.Focus();
                                Keyboard.Focus(this.mainLauncherForm.wizardButtons.previous);
                            }
                            break;
                        default:
                            break;
                    }
                }
                else {
                    // Plain Tab always goes to the previous wizard button, whatever the tab.
                    this.mainLauncherForm.wizardButtons.previous.Focus();
                    Keyboard.Focus(this.mainLauncherForm.wizardButtons.previous);
                }
            }
            else {
                // Every other key is passed on to the grid unhandled, so arrows and paging keep
                // their normal behaviour.
                e.Handled = false;
            }
        }
        #endregion

        #region EdiAddMode

        /// <summary>
        /// Locks every other tab while a record is being added or edited and toggles the filter and
        /// edit controls. includeEditFields only affects pallets, parcels and users; service
        /// surcharges always toggle all fields.
        /// </summary>
        public void EditAddMode(bool isEnabled, bool includeEditFields) {
            // isEnabled true locks the page and false unlocks it. Callers pair a true call when an
            // add, edit, delete or recover starts with a false call from a save or from
            // CancelHelper.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // IsEditingRow is the flag that every CanExecute handler for this tab reads
                    // alongside the view's IsAddingNew.
                    this.palletDefinition.IsEditingRow = isEnabled;
                    // The current tab is left enabled on purpose, so each case lists the other
                    // seven tabs.
                    this.generalTab.IsEnabled = !isEnabled;
                    this.applicationTab.IsEnabled = !isEnabled;
                    this.wizardsTab.IsEnabled = !isEnabled;
                    this.addressingTab.IsEnabled = !isEnabled;
                    this.usersTab.IsEnabled = !isEnabled;
                    this.parcelsTab.IsEnabled = !isEnabled;
                    this.serviceTab.IsEnabled = !isEnabled;
                    // The filter control is set opposite to the fields: it is disabled while a
                    // record is open, so the Active/Deleted/Both choice cannot change during an
                    // edit.
                    this.palletDefEdit.FilterConItemDef.IsEnabled = !isEnabled;
                    // With includeEditFields false, as from delete and recover, the fields keep
                    // their current state. The closing call from saverHelper or CancelHelper
                    // passes true and disables them either way.
                    if (includeEditFields) {
                        this.palletDefEdit.isEditable.IsEnabled = isEnabled;
                        this.palletDefEdit.description.IsEnabled = isEnabled;
                        this.palletDefEdit.weight.IsEnabled = isEnabled;
                        this.palletDefEdit.length.IsEnabled = isEnabled;
                        this.palletDefEdit.width.IsEnabled = isEnabled;
                        this.palletDefEdit.height.IsEnabled = isEnabled;
                    }
                    break;
                case 5:
                    this.parcelDefinition.IsEditingRow = isEnabled;
                    this.generalTab.IsEnabled = !isEnabled;
                    this.applicationTab.IsEnabled = !isEnabled;
                    this.wizardsTab.IsEnabled = !isEnabled;
                    this.addressingTab.IsEnabled = !isEnabled;
                    this.palletsTab.IsEnabled = !isEnabled;
                    this.usersTab.IsEnabled = !isEnabled;
                    this.serviceTab.IsEnabled = !isEnabled;
                    this.parcelDefEdit.FilterConItemDef.IsEnabled = !isEnabled;
                    if (includeEditFields) {
                        this.parcelDefEdit.isEditable.IsEnabled = isEnabled;
                        this.parcelDefEdit.description.IsEnabled = isEnabled;
                        this.parcelDefEdit.weight.IsEnabled = isEnabled;
                        this.parcelDefEdit.length.IsEnabled = isEnabled;
                        this.parcelDefEdit.width.IsEnabled = isEnabled;
                        this.parcelDefEdit.height.IsEnabled = isEnabled;
                    }
                    break;
                case 6:
                    this.serviceSurchargeDefinition.IsEditingRow = isEnabled;
                    this.generalTab.IsEnabled = !isEnabled;
                    this.applicationTab.IsEnabled = !isEnabled;
                    this.wizardsTab.IsEnabled = !isEnabled;
                    this.addressingTab.IsEnabled = !isEnabled;
                    this.palletsTab.IsEnabled = !isEnabled;
                    this.parcelsTab.IsEnabled = !isEnabled;
                    this.usersTab.IsEnabled = !isEnabled;
                    // As on the pallet and parcel tabs, the surcharge filter panel is disabled
                    // while a record is open.
                    this.serviceSurchargeEdit.stkpFilterSS.IsEnabled = !isEnabled;
                    // There is no includeEditFields check here. All thirteen surcharge controls
                    // follow isEnabled, whichever flag the caller passed.
                    this.serviceSurchargeEdit.cboRegion.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.cboStatus.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.cboConsignmentType.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.serviceCode.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.shortText.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.chkDaySpecific.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.chkTimeSpecific.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.cboWeekDays.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.surchargeCode.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.description.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.chkAllowBookin.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.cboReceiptDisplay.IsEnabled = isEnabled;
                    this.serviceSurchargeEdit.iudListOrder.IsEnabled = isEnabled;
                    break;
                case 7:
                    this.userDefinition.IsEditingRow = isEnabled;
                    this.generalTab.IsEnabled = !isEnabled;
                    this.applicationTab.IsEnabled = !isEnabled;
                    this.wizardsTab.IsEnabled = !isEnabled;
                    this.addressingTab.IsEnabled = !isEnabled;
                    this.palletsTab.IsEnabled = !isEnabled;
                    this.parcelsTab.IsEnabled = !isEnabled;
                    this.serviceTab.IsEnabled = !isEnabled;
                    this.enableUserLoginModule.IsEnabled = !isEnabled;
                    if (includeEditFields) {
                        this.userRegistration.firstName.IsEnabled = isEnabled;
                        this.userRegistration.lastName.IsEnabled = isEnabled;
                        this.userRegistration.email.IsEnabled = isEnabled;
                        this.userRegistration.password.IsEnabled = isEnabled;
                        this.userRegistration.confirmPassword.IsEnabled = isEnabled;
                        this.userRegistration.passwordHint.IsEnabled = isEnabled;
                    }
                    break;
                // Tabs 0 to 3 fall through and nothing changes.
                default:
                    break;
            }
        }

        #endregion

        #region Filter Views

        /// <summary>
        /// Filter handler for the surcharge view source. It runs for each item whenever the view is
        /// built or refreshed, and decides visibility from the surcharge panel's radio buttons.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e) {

            ServiceSurcharge ss = e.Item as ServiceSurcharge;
            if (ss != null) {
                // Radio buttons are read with == true because IsChecked is a nullable bool; an
                // unset (null) state falls through to the deleted-only branch.
                if (this.serviceSurchargeEdit.rbBothSS.IsChecked == true) {
                    e.Accepted = true;
                }
                else if (this.serviceSurchargeEdit.rbActiveSS.IsChecked == true) {
                    if (ss.IsDeleted == false) {
                        e.Accepted = true;
                    }
                    else {
                        e.Accepted = false;
                    }
                }
                else {
                    // Reached when neither Both nor Active is explicitly checked, and then only
                    // deleted rows pass.
                    if (ss.IsDeleted == true) {
                        e.Accepted = true;
                    }
                    else {
                        e.Accepted = false;
                    }
                }
            }
            else {
                // Items that are not ServiceSurcharge instances are always hidden from this view.
                e.Accepted = false;
            }
        }

        /// <summary>
        /// The order matters: CancelEdit first restores source values, then UpdateTarget pulls them
        /// back into controls, then CancelNew removes an unsaved new item; EditAddMode is called
        /// last because it clears the IsEditingRow flag checked above.
        /// </summary>
        private void CancelHelper() {
            // Works on the tab selected now, which must be the tab on which the edit started.
            // EditAddMode keeps the other tabs disabled while a record is open.
            switch (this.preferenceTabs.SelectedIndex) {
                case 4:
                    // CancelEdit applies only to an edit. An add is undone by CancelNew below, so
                    // both states are checked rather than just one.
                    if (this.palletsView.IsEditingItem) {
                        this.palletsView.CancelEdit();
                    }
                    // IsEditingRow is also true during an add, so the controls are resynced after
                    // a cancelled add as well as after a cancelled edit.
                    if (this.palletDefinition.IsEditingRow) {
                        this.palletDefEdit.description.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        this.palletDefEdit.weight.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        this.palletDefEdit.length.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        this.palletDefEdit.width.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        this.palletDefEdit.height.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        // isEditable is a toggle, so its IsChecked binding is resynced together
                        // with the text and number fields.
                        this.palletDefEdit.isEditable.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
                    }
                    if (this.palletsView.IsAddingNew) {
                        this.palletsView.CancelNew();
                    }

                    // Passing true disables the pallet fields whether the cancelled action was an
                    // add, an edit, a delete or a recover.
                    this.EditAddMode(false, true);
                    // Refresh applies PalletsViewSource_Filter again, so a restored row appears or
                    // disappears to match the radio buttons.
                    this.palletsView.Refresh();
                    this.palletDefinition.dataGridConItemDef.Focus();
                    break;
                case 5:
                    if (this.parcelsView.IsEditingItem) {
                        this.parcelsView.CancelEdit();
                    }
                    if (this.parcelDefinition.IsEditingRow) {
                        this.parcelDefEdit.description.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        this.parcelDefEdit.weight.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        this.parcelDefEdit.length.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        this.parcelDefEdit.width.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        this.parcelDefEdit.height.GetBindingExpression(Xceed.Wpf.Toolkit.DecimalUpDown.ValueProperty).UpdateTarget();
                        this.parcelDefEdit.isEditable.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
                    }
                    if (this.parcelsView.IsAddingNew) {
                        this.parcelsView.CancelNew();
                    }

                    this.EditAddMode(false, true);
                    this.parcelsView.Refresh();
                    this.parcelDefinition.dataGridConItemDef.Focus();
                    break;
                case 6:
                    if (this.serviceSurchargesView.IsEditingItem) {
                        this.serviceSurchargesView.CancelEdit();
                    }
                    if (this.serviceSurchargeDefinition.IsEditingRow) {
                        // Combo boxes are resynced through SelectedValue and the two check boxes
                        // through IsChecked.
                        this.serviceSurchargeEdit.cboRegion.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedValueProperty).UpdateTarget();
                        this.serviceSurchargeEdit.cboStatus.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedValueProperty).UpdateTarget();
                        this.serviceSurchargeEdit.cboConsignmentType.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedValueProperty).UpdateTarget();
                        this.serviceSurchargeEdit.serviceCode.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        this.serviceSurchargeEdit.shortText.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        this.serviceSurchargeEdit.surchargeCode.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        this.serviceSurchargeEdit.chkDaySpecific.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
                        this.serviceSurchargeEdit.chkTimeSpecific.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateTarget();
                        this.serviceSurchargeEdit.cboWeekDays.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedValueProperty).UpdateTarget();
                        this.serviceSurchargeEdit.description.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                    }
                    if (this.serviceSurchargesView.IsAddingNew) {
                        this.serviceSurchargesView.CancelNew();
                    }

                    // false is enough here, because the surcharge case of EditAddMode always
                    // disables its fields.
                    this.EditAddMode(false, false);
                    this.serviceSurchargesView.Refresh();
                    this.serviceSurchargeDefinition.dataGridServiceSurchargeDef.Focus();
                    break;
                case 7:
                    if (this.usersView.IsEditingItem) {
                        this.usersView.CancelEdit();
                    }
                    if (this.userDefinition.IsEditingRow) {
                        this.userRegistration.email.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        // The password box is restored through its attached BoundPassword binding.
                        this.userRegistration.password.GetBindingExpression(PasswordBoxAssistant.BoundPassword).UpdateTarget();
                        // The confirm box has no bound source to restore from, so it is emptied
                        // explicitly.
                        this.userRegistration.ClearConfirmPasswordBox();
                        this.userRegistration.firstName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        this.userRegistration.lastName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                        this.userRegistration.passwordHint.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                    }
                    if (this.usersView.IsAddingNew) {
                        this.usersView.CancelNew();
                    }

                    this.EditAddMode(false, true);
                    this.usersView.Refresh();
                    this.userDefinition.dataGridUserDef.Focus();
                    // Runs last, after the confirm box has been emptied, so no confirm error is
                    // left on the record that was cancelled.
                    this.removeConfirmPasswordError();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Users have no radio-button filter, so acceptance depends on IsDeleted alone.
        /// </summary>
        private void UsersViewSource_Filter(object sender, FilterEventArgs e) {
            User u = e.Item as User;
            if (u != null) {
                // Deleted users are never shown, so a user flagged deleted and saved drops out of
                // the grid after Refresh.
                if (u.IsDeleted == false) {
                    e.Accepted = true;
                }
                else {
                    e.Accepted = false;
                }
            }
            else {
                // Items that are not User instances are always hidden.
                e.Accepted = false;
            }
        }
        #endregion

        #region Window size event
        /// <summary>
        /// Forwards the page's window-scale value to the launcher's resize control, so both
        /// controls show the same value.
        /// </summary>
        private void defaultWindowScaleUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            Xceed.Wpf.Toolkit.IntegerUpDown iud = sender as Xceed.Wpf.Toolkit.IntegerUpDown;

            // The IsLoaded check skips the value set while the page loads, before mainLauncherForm
            // is assigned.
            if (iud.IsLoaded)
                this.mainLauncherForm.resizeControl.uiIntegerUpDown.Value = iud.Value;
        }
        #endregion

        #region Grid Row Helper

        /// <summary>
        /// Selects the first row when nothing is selected; the row may not be realized yet, so
        /// GetRow can return null.
        /// </summary>
        public void selectDataGridRowHelper(DataGrid dataGrid) {
            // An index below zero means nothing is selected, and the first row is chosen instead,
            // e.g. -1 becomes 0.
            if (dataGrid.SelectedIndex < 0) {
                dataGrid.SelectedIndex = 0;
            }
            DataGridRow firstRow = DataGridHelper.GetRow(dataGrid, dataGrid.SelectedIndex);
            if (firstRow != null) {
                firstRow.Focus();
            }
        }
        #endregion

        #region Password Helper Methods

        /// <summary>
        /// Clears any validation error left on the password box binding. cmdAdd_Executed calls it
        /// when initial errors are hidden, so a new user does not inherit an earlier record's
        /// error.
        /// </summary>
        private void removePasswordError() {
            BindingExpression be = this.userRegistration.password.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
            if (be.HasError) {
                System.Windows.Controls.Validation.ClearInvalid(be);
            }
        }

        /// <summary>
        /// The same clearing for the confirm box. CancelHelper calls it at the end of a revert on
        /// the users tab.
        /// </summary>
        private void removeConfirmPasswordError() {
            BindingExpression be = this.userRegistration.confirmPassword.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
            if (be.HasError) {
                System.Windows.Controls.Validation.ClearInvalid(be);
            }
        }

        #endregion

        #region Image Source

        /// <summary>
        /// Builds a BitmapImage from a file path by turning the path into a file URI. It returns
        /// null on any exception, so callers can assign the result straight to an Image's Source.
        /// </summary>
        public ImageSource ImageSource_FromFile(string strFullyQualifiedFilename) {
            BitmapImage bitmap = new BitmapImage();
            try {
                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(@"file:///" + strFullyQualifiedFilename.Replace(@"\", @"/"));
                bitmap.EndInit();
            }
            catch (Exception ex) {
                // A logo that can't be loaded shows no image rather than a half-built one.
                bitmap = null;
                // The exception is passed to ErrorEmail.SendError, and the null bitmap is returned
                // afterwards.
                ErrorEmail.SendError(ex);
            }

            return bitmap;
        }

        #endregion

        #region View Filters

        /// <summary>
        /// Filter for the pallet view source. It uses the same three-way rule as the surcharge
        /// filter, but reads palletDefEdit's rbBoth and rbActive.
        /// </summary>
        private void PalletsViewSource_Filter(object sender, FilterEventArgs e) {
            ConItemDef cid = e.Item as ConItemDef;
            if (cid != null) {
                // IsChecked is nullable; only an explicit true selects the "both" or "active"
                // branch, so a null state shows deleted rows only.
                if (this.palletDefEdit.rbBoth.IsChecked == true) {
                    e.Accepted = true;
                }
                else if (this.palletDefEdit.rbActive.IsChecked == true) {
                    if (cid.IsDeleted == false) {
                        e.Accepted = true;
                    }
                    else {
                        e.Accepted = false;
                    }
                }
                else {
                    if (cid.IsDeleted == true) {
                        e.Accepted = true;
                    }
                    else {
                        e.Accepted = false;
                    }
                }
            }
            else {
                // Items that are not ConItemDef instances are always hidden.
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Filter for the parcel view source. It is identical to the pallet filter but reads
        /// parcelDefEdit's radio buttons, so the two tabs filter independently.
        /// </summary>
        private void ParcelsViewSource_Filter(object sender, FilterEventArgs e) {
            ConItemDef cid = e.Item as ConItemDef;
            if (cid != null) {
                if (this.parcelDefEdit.rbBoth.IsChecked == true) {
                    e.Accepted = true;
                }
                else if (this.parcelDefEdit.rbActive.IsChecked == true) {
                    if (cid.IsDeleted == false) {
                        e.Accepted = true;
                    }
                    else {
                        e.Accepted = false;
                    }
                }
                else {
                    if (cid.IsDeleted == true) {
                        e.Accepted = true;
                    }
                    else {
                        e.Accepted = false;
                    }
                }
            }
            else {
                // Items that are not ConItemDef instances are always hidden.
                e.Accepted = false;
            }
        }

        #endregion
        #region Saver Method
        /// <summary>
        /// Shared by the pallet and parcel tabs. Like the surcharge save, it cancels an unchanged
        /// edit, skips the duplicate check for delete-flag changes, and only commits after the
        /// service save.
        /// </summary>
        private void saverHelper(ListCollectionView view, 
            ConItemDefEdit conItemDefEdit, ConItemDefinition conItemDefinition) {
            // CancelHelper and EditAddMode switch on the selected tab, so view, conItemDefEdit and
            // conItemDefinition must belong to the tab now open, tab 4 or tab 5.
            ConItemDefService service = new ConItemDefService(true);

            // If no changes were made to the record, cancel the edit
            if (view.IsEditingItem &&
                ((ConItemDef)view.CurrentEditItem).NoBeginChangesExist()) {
                // Here an if/else ends the unchanged-edit path, where cmdSave_Executed uses break,
                // so nothing else runs for an unchanged edit.
                this.CancelHelper();
            }
            else {
                // If record is changed and won't be deleted
                bool deleted = false;
                // Only an edit can carry a delete or recover. For an add, deleted stays false and
                // the duplicate check always runs.
                if (view.IsEditingItem) {
                    deleted = ((ConItemDef)view.CurrentEditItem).DeletedChanged(
                        ((ConItemDef)view.CurrentEditItem).IsDeleted);
                }
                bool result = false;
                if (!deleted) {
                    if (view.IsEditingItem) {
                        result = service.CheckForDuplicates(
                                            (ConItemDef)view.CurrentEditItem);
                    }
                    if (view.IsAddingNew) {
                        result = service.CheckForDuplicates(
                                            (ConItemDef)view.CurrentAddItem);
                    }
                }

                if (result) {
                    // On a duplicate nothing is committed and edit mode stays on, so the user can
                    // correct the fields or Revert.
                    MessageBoxHelper.ShowOk(this.mainLauncherForm,
                        "Duplicate?" + Environment.NewLine +
                        Environment.NewLine + conItemDefEdit.description.Text +
                        Environment.NewLine +
                        "Changes cannot be saved. ",
                        MessageBoxType.Warning, 5000);
                }
                else {
                    if (view.IsAddingNew) {
                        service.Save((ConItemDef)view.CurrentAddItem);
                        view.CommitNew();
                    }
                    else if (view.IsEditingItem) {
                        service.Save((ConItemDef)view.CurrentEditItem);
                        view.CommitEdit();
                    }

                    // true disables again the six edit fields that Add and Edit enabled.
                    this.EditAddMode(false, true);

                    // Refresh applies the Active/Deleted/Both filter again, so a pallet or parcel
                    // just marked deleted leaves the grid when Active is checked.
                    view.Refresh();

                    // The current item may have been filtered out by Refresh, in which case it is
                    // null and the scroll is skipped.
                    if (conItemDefinition.dataGridConItemDef.Items.CurrentItem != null) {
                        conItemDefinition.dataGridConItemDef.ScrollIntoView(conItemDefinition.dataGridConItemDef.Items.CurrentItem);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Distributor index 1 hides region, status, consignment type, short text, surcharge code
        /// and weekdays, and shows service code and the day, time and booking options; otherwise
        /// the reverse, with list order hidden.
        /// </summary>
        private void setupPalletDistributor() {

            // Reads the setting at each page load. Both branches collapse cboConsignmentType with
            // its label and rectangle, so consignment type is hidden in either layout.
            if (Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 1) {
                this.serviceSurchargeEdit.lblRegion.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.cboRegion.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.lblSurchargeCode.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.surchargeCode.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectSurchargeCode.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.stkpShortText.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.shortText.Visibility = Visibility.Collapsed;;
                this.serviceSurchargeEdit.rectShortText.Visibility = Visibility.Collapsed;
                // The booking option is shown only in this branch, and the else branch collapses
                // it.
                this.serviceSurchargeEdit.chkAllowBookin.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.rectAllowBookin.Visibility = Visibility.Visible;

                this.serviceSurchargeEdit.lblConsignmentType.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.cboConsignmentType.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectConsignmentType.Visibility = Visibility.Collapsed;

                this.serviceSurchargeEdit.stkpStatus.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.cboStatus.Visibility = Visibility.Collapsed;

                this.serviceSurchargeEdit.lblWeekDays.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.cboWeekDays.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectWeekDays.Visibility = Visibility.Collapsed;

                this.serviceSurchargeEdit.stkpServiceCode.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.serviceCode.Visibility = Visibility.Visible;
                // Thickness(0) gives service code a zero margin on all four sides in this layout.
                this.serviceSurchargeEdit.serviceCode.Margin = new Thickness(0);

                this.serviceSurchargeEdit.chkDaySpecific.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.rectDaySpecific.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.chkTimeSpecific.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.rectTimeSpecific.Visibility = Visibility.Visible;
            }
            else {
                // Taken for any PalletDistributor value other than 1.
                this.serviceSurchargeEdit.lblRegion.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.cboRegion.Visibility = Visibility.Visible;

                this.serviceSurchargeEdit.lblConsignmentType.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.cboConsignmentType.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectConsignmentType.Visibility = Visibility.Collapsed;

                this.serviceSurchargeEdit.stkpShortText.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.shortText.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.rectShortText.Visibility = Visibility.Visible;

                this.serviceSurchargeEdit.lblSurchargeCode.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.surchargeCode.Visibility = Visibility.Visible;
                this.serviceSurchargeEdit.rectSurchargeCode.Visibility = Visibility.Visible;

                this.serviceSurchargeEdit.chkAllowBookin.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectAllowBookin.Visibility = Visibility.Collapsed;

                this.serviceSurchargeEdit.chkDaySpecific.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectDaySpecific.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.chkTimeSpecific.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectTimeSpecific.Visibility = Visibility.Collapsed;

                this.serviceSurchargeEdit.lblWeekDays.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.cboWeekDays.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.rectWeekDays.Visibility = Visibility.Collapsed;

                // List order is only made visible elsewhere; this branch hides it because the list
                // order check in Save is only applied for distributor index 1.
                this.serviceSurchargeEdit.iudListOrder.Visibility = Visibility.Collapsed;
                this.serviceSurchargeEdit.lblListOrder.Visibility = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// Focus goes to the first visible field for the distributor layout, since cboRegion is
        /// collapsed for index 1.
        /// </summary>
        private void serviceSurchargeFocusHelper() {
            // Called in the surcharge cases after EditAddMode and before AddNewItem or EditItem,
            // so the control being focused is already enabled.
            if (Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor == 1) {
                this.serviceSurchargeEdit.iudListOrder.Focus();
                Keyboard.Focus(this.serviceSurchargeEdit.iudListOrder);
            }
            else {
                this.serviceSurchargeEdit.cboRegion.Focus();
                Keyboard.Focus(this.serviceSurchargeEdit.cboRegion);

            }
        }
    }
}
