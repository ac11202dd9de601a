/*
 * Runs the launcher window. One Frame, FrmManifest, shows a reused start page. The Next command
 * reads which start-page radio button is checked and either opens a settings page or creates a
 * wizard controller (manifest, trailer or inbound) and navigates to that controller's first page.
 * Every wizard command is bound on this window and forwarded to whichever controller or page is
 * live. Those references are non-null only between leaving the start page and loading it again,
 * when FrmManifest_LoadCompleted drops them and clears the back stack. Resizing is tied to a scale
 * slider through a debounce timer and shared static flags. At load, two background workers list
 * database servers and run a licence check, sending UI work back through the Dispatcher.
 */
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.Data;
using Teltebex.PalSist.Data.DataAccess;
using Teltebex.PalSist.UI.PalSist.Controllers;
using Teltebex.PalSist.UI.PalSist.Forms.CombinedWizard;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Teltebex.PalSist.UI.PalSist.Commands;
using Teltebex.PalSist.UI.PalSist.Properties;

namespace Teltebex.PalSist.UI.PalSist.Forms
{
    /// <summary>
    /// Interaction logic for MainLauncherForm.xaml
    /// </summary>
    public partial class MainLauncherForm : Window
    {
        /// <summary>
        /// Set only by the Next command when the manifest option leaves the start page, and set to
        /// null again when the start page reloads. Every handler checks it for null before
        /// forwarding a command.
        /// </summary>
        private ManifestController _manifestController;
        /// <summary>
        /// Same lifetime as the manifest controller: created by Next for the trailer option and
        /// dropped when the start page reloads.
        /// </summary>
        private TrailerController _trailerController;
        /// <summary>
        /// Created by Next for the inbound option. When the start page reloads, its Closing handler
        /// is detached from this window before the reference is dropped.
        /// </summary>
        private InboundController _inboundController;
        /// <summary>
        /// The three settings pages are created fresh each time Next opens them and set to null on
        /// return to the start page. NavigationHelper and closing_Helper treat a non-null page as
        /// "this page is open".
        /// </summary>
        private CompanyPage companyPage;
        private AccountsPage accountsPage;
        private UserPreferencesPage userPreferencesPage;
        /// <summary>
        /// Base window height and width at scale 1.0 (420 by 560, set in the constructor). The
        /// minimum size, the aspect ratio kept while resizing, and every slider-to-size conversion
        /// are derived from these two values.
        /// </summary>
        private static double minHeight;
        private static double minWidth;
        /// <summary>
        /// Raised to true by any change to Settings.Default and cleared only by
        /// SavePropertyChanges. The preferences Finish ("Apply") button is enabled only while it is
        /// true, and closing_Helper saves settings when it is set.
        /// </summary>
        public static bool propertyChanged;
        /// <summary>
        /// Filled by bw_DoWork with server names, ending with a fixed "(LocalDb)" entry. Created on
        /// the UI thread in the constructor and changed only through Dispatcher.Invoke.
        /// </summary>
        public static ObservableCollection<string> serverList;
        /// <summary>
        /// Debounce timer for window resizing. SizeChanged restarts it, so the Tick runs only after
        /// half a second with no further size change.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer resizeTimer;
        /// <summary>
        /// Set just before code changes the window size or slider itself. The next SizeChanged or
        /// slider ValueChanged handler skips its own resize step and resets the flag. This stops
        /// the two handlers from feeding each other in a loop.
        /// </summary>
        private static bool inhibitSizeChange;
        /// <summary>
        /// True when the last SizeChanged altered width by a larger fraction than height. The timer
        /// tick uses it to decide which side to keep when it restores the aspect ratio.
        /// </summary>
        private static bool widthChanged;
        /// <summary>
        /// Size recorded by the last SizeChanged, or the base size on the first layout pass. It is
        /// read when syncing the slider to a maximized or restored window.
        /// </summary>
        private static Size newSize;
        private static BackgroundWorker bw;
        private static BackgroundWorker bw_LicenceCheck;
        /// <summary>
        /// True while the window is maximized. On the first SizeChanged after restoring, it
        /// triggers one slider resync and is cleared. While it is true, slider changes rescale the
        /// content without resizing the window.
        /// </summary>
        private static bool hasGoneFullScreen;
        /// <summary>
        /// These five hold the registration values read from the registry by
        /// CheckForRegisteredUser, which addUserHelper later turns into a User. They start as null
        /// in the constructor.
        /// </summary>
        private object checkExistsFirstName;
        private object checkExistsLastName;
        private object checkExistsEmail;
        private object checkExistsPassword;
        private object checkExistsPasswordHint;
        /// <summary>
        /// Result of ManifestService.Save when a partial manifest is kept on close. While it is
        /// non-zero, the manifest and trailer close prompts in closing_Helper are skipped. The
        /// constructor resets it to 0.
        /// </summary>
        public static int saveCount;
        /// <summary>
        /// Created once and reused for every return to the start screen. Its radio buttons choose
        /// the branch in nearly every handler. Its IsLoaded tells whether the frame is currently
        /// showing it rather than a wizard or settings page.
        /// </summary>
        public StartPage startPage;
        /// <summary>
        /// The single help window opened by F1. It stays null until first use and is set back to
        /// null by its own Closed handler, so the next F1 builds a new one.
        /// </summary>
        public HelpForm HelpForm;

        /// <summary>
        /// Win32 wininet call that reports whether the machine sees a network connection. Only the
        /// licence check uses it; the connection description output is ignored.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// Starts true in the constructor. The licence check sets it to false when a paid licence
        /// does not include the login user module.
        /// </summary>
        public static bool EnableLoginUserModule { get; set; }

        /// <summary>
        /// Wires all routed commands, the resize and scale handlers, the timer and the workers,
        /// then shows the start page. No background work starts until Window_Loaded.
        /// </summary>
        public MainLauncherForm()
        {            
            InitializeComponent();

            // Each binding lives on the window. Commands raised by buttons or pages inside the
            // frame bubble up to these handlers, which then pick the live controller.
            CommandBinding previousPageCommand = new CommandBinding(PalSistCommands.PreviousPage);
            previousPageCommand.Executed += new ExecutedRoutedEventHandler(cmdPreviousPage_Executed);
            previousPageCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdPreviousPage_CanExecute);
            CommandBindings.Add(previousPageCommand);

            CommandBinding nextPageCommand = new CommandBinding(PalSistCommands.NextPage);
            nextPageCommand.Executed += new ExecutedRoutedEventHandler(cmdNextPage_Executed);
            nextPageCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdNextPage_CanExecute);
            // Subscribes to the command's own CanExecuteChanged, which WPF raises on every
            // requery. Command_CanExecuteChanged uses this to keep keyboard focus on an enabled
            // wizard button.
            nextPageCommand.Command.CanExecuteChanged += new EventHandler(Command_CanExecuteChanged);
            CommandBindings.Add(nextPageCommand);

            CommandBinding cancelPageCommand = new CommandBinding(PalSistCommands.CancelPage);
            cancelPageCommand.Executed += new ExecutedRoutedEventHandler(cmdCancelPage_Executed);
            cancelPageCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdCancelPage_CanExecute);                       
            CommandBindings.Add(cancelPageCommand);

            CommandBinding finishPageCommand = new CommandBinding(PalSistCommands.FinishPage);
            finishPageCommand.Executed += new ExecutedRoutedEventHandler(cmdFinishPage_Executed);
            finishPageCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdFinishPage_CanExecute);
            CommandBindings.Add(finishPageCommand);

            CommandBinding addConsignmentCommand = new CommandBinding(PalSistCommands.AddConsignment);
            addConsignmentCommand.Executed += new ExecutedRoutedEventHandler(cmdAddConsignment_Executed);
            addConsignmentCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdAddConsignment_CanExecute);
            CommandBindings.Add(addConsignmentCommand);

            CommandBinding editConsignmentCommand = new CommandBinding(PalSistCommands.EditConsignment);
            editConsignmentCommand.Executed += new ExecutedRoutedEventHandler(cmdEditConsignment_Executed);
            editConsignmentCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdEditConsignment_CanExecute);
            CommandBindings.Add(editConsignmentCommand);
            
            CommandBinding deleteConsignmentCommand = new CommandBinding(PalSistCommands.DeleteConsignment);
            deleteConsignmentCommand.Executed += new ExecutedRoutedEventHandler(cmdDeleteConsignment_Executed);
            deleteConsignmentCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdDeleteConsignment_CanExecute);
            CommandBindings.Add(deleteConsignmentCommand);

            CommandBinding deleteManifestCommand = new CommandBinding(PalSistCommands.DeleteManifest);
            deleteManifestCommand.Executed += new ExecutedRoutedEventHandler(cmdDeleteManifest_Executed);
            deleteManifestCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdDeleteManifest_CanExecute);
            CommandBindings.Add(deleteManifestCommand);

            CommandBinding trailerCompletedCommand = new CommandBinding(PalSistCommands.TrailerCompleted);
            trailerCompletedCommand.Executed += new ExecutedRoutedEventHandler(cmdTrailerCompleted_Executed);
            trailerCompletedCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdTrailerCompleted_CanExecute);
            CommandBindings.Add(trailerCompletedCommand);

            CommandBinding useAccountAddressCommand = new CommandBinding(PalSistCommands.UseAccountAddress);
            useAccountAddressCommand.Executed += new ExecutedRoutedEventHandler(cmdUseAccountAddress_Executed);
            useAccountAddressCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdUseAccountAddress_CanExecute);
            CommandBindings.Add(useAccountAddressCommand);

            CommandBinding useSearchFacilityCommand = new CommandBinding(PalSistCommands.UseSearchFacility);
            useSearchFacilityCommand.Executed += new ExecutedRoutedEventHandler(cmdUseSearchFacility_Executed);
            useSearchFacilityCommand.CanExecute += new CanExecuteRoutedEventHandler(cmdUseSearchFacility_CanExecute);
            CommandBindings.Add(useSearchFacilityCommand);
              
            // The slider drives the layout scale transform. Right-clicking it resets the window to
            // the default scale.
            resizeControl.uiScaleSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(uiScaleSlider_ValueChanged);
            resizeControl.uiScaleSlider.MouseRightButtonUp += new MouseButtonEventHandler(uiScaleSlider_MouseRightButtonUp);
            
            minHeight = 420;
            minWidth = 560; 
                        
            resizeControl.scale.IsChecked = Settings.Default.ScaleWindowSizeChanges;            
            
            // The minimum size is the base size times the slider's minimum. For example, a slider
            // minimum of 0.8 gives a floor of 448 by 336.
            MinHeight = minHeight * resizeControl.uiScaleSlider.Minimum;
            MinWidth = minWidth * resizeControl.uiScaleSlider.Minimum;

            // Any settings change marks propertyChanged, which enables Apply on the preferences
            // page.
            Settings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
            
            startPage = new StartPage();
            saveCount = 0;
            // The frame keeps its own journal, so CanGoBack and GoBack track only pages in this
            // frame. Its navigation bar is hidden because the wizard buttons drive navigation.
            FrmManifest.JournalOwnership = JournalOwnership.OwnsJournal;
            FrmManifest.Navigate(startPage);
            FrmManifest.NavigationUIVisibility = NavigationUIVisibility.Hidden;

            helpButtons.help.Click += new RoutedEventHandler(help_Click);
            
            // Starts disabled; Window_SizeChanged turns it on and restarts it on each resize.
            resizeTimer = new System.Windows.Threading.DispatcherTimer();
            resizeTimer.Interval = TimeSpan.FromMilliseconds(500);
            resizeTimer.IsEnabled = false;
            resizeTimer.Tick += new EventHandler(resizeTimer_Tick);

            EnableLoginUserModule = true;

            // Server discovery and the licence check run on separate workers. Both are started
            // together in Window_Loaded.
            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);

            bw_LicenceCheck = new BackgroundWorker();           
            bw_LicenceCheck.DoWork += new DoWorkEventHandler(bw_LicenceCheck_DoWork);
            serverList = new ObservableCollection<string>();
            HelpForm = null;

            // Shows the assembly version as v, then Major.Minor.Build.Revision separated by dots.
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            wizardButtons.version.Text = string.Format("v{0}.{1}.{2}.{3}",
                version.Major, version.Minor, version.Build, version.Revision);

            hasGoneFullScreen = false;            

            checkExistsFirstName = null;
            checkExistsLastName = null;
            checkExistsEmail = null;
            checkExistsPassword = null;
            checkExistsPasswordHint = null;
        }
                
        /// <summary>
        /// Restores the saved scale, starts both background workers, and puts focus on the manifest
        /// radio button.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the slider raises ValueChanged. That applies the scale transform and, when
            // scaling is on, resizes the window to match.
            resizeControl.uiScaleSlider.Value = Settings.Default.WindowScale;
            // The licence check and server discovery then run concurrently on thread-pool threads;
            // neither waits for the other.
            bw_LicenceCheck.RunWorkerAsync();
            bw.RunWorkerAsync();
            startPage.rbManifest.Focus();

            showResetFormSize_Helper();
        }

        /// <summary>
        /// Runs on every command requery. It moves focus only when focus is on the wizard buttons
        /// control or the window itself, so focus inside page fields is left alone. It prefers
        /// Next, then Finish, then Previous; if none is enabled, it tabs on to the next element.
        /// </summary>
        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {            
            if (Keyboard.FocusedElement != null && 
                (Keyboard.FocusedElement.GetType().Name == "WizardButtons" ||
                Keyboard.FocusedElement.GetType().Name == "MainLauncherForm"))
            {
                if (wizardButtons.next.IsEnabled)
                {
                    wizardButtons.next.Focus();
                }
                else if (wizardButtons.finish.IsEnabled)
                {
                    wizardButtons.finish.Focus();
                }
                else if (wizardButtons.previous.IsEnabled)
                {
                    wizardButtons.previous.Focus();
                }
                else wizardButtons.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
                          
        /// <summary>
        /// Records the new size and restarts the debounce timer. It also tracks which side changed
        /// most and whether the window was maximized, for later use by the timer tick.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Enabling and then stopping resets any pending interval. The Start below then waits a
            // full 500 ms from this change.
            resizeTimer.IsEnabled = true;
            resizeTimer.Stop();

            // On the first layout pass the previous size is zero. The window is forced to the base
            // 560 by 420 size instead of the size it opened with.
            if ((e.PreviousSize.Width == 0) || (e.PreviousSize.Height == 0))
            {
                newSize = new Size(minWidth, minHeight);
                Width = minWidth;
                Height = minHeight;
            }
            else newSize = e.NewSize;

            // A size change made by the code itself (flag set) does not restart the timer. It
            // consumes the flag and, when maximized, syncs the slider. For example, a maximized
            // height of 840 gives 840 / 420 = 2.0.
            if (inhibitSizeChange == false)
            {
                resizeTimer.Start();
            }
            else
            {
                if (WindowState == WindowState.Maximized)
                {
                    resizeControl.uiScaleSlider.Value = newSize.Height / minHeight;
                }                
                inhibitSizeChange = false;                
            }
            
            // These are relative changes. For example, width 560→700 is 140/560 = 0.25 and height
            // 420→441 is 21/420 = 0.05, so width counts as the side that changed.
            double widthChange = Math.Abs(e.NewSize.Width - e.PreviousSize.Width) / e.PreviousSize.Width;
            double heightChange = Math.Abs(e.NewSize.Height - e.PreviousSize.Height) / e.PreviousSize.Height;
                
            if (widthChange > heightChange)
                widthChanged = true;
            else
                widthChanged = false;

            if (WindowState == WindowState.Maximized)
                hasGoneFullScreen = true;
            else
            {
                // On the first size change after leaving maximized, the slider is resynced once to
                // the restored height, but only when scaling is enabled.
                if(hasGoneFullScreen)
                {
                    if (Settings.Default.ScaleWindowSizeChanges)
                    resizeControl.uiScaleSlider.Value = newSize.Height / minHeight;
                    hasGoneFullScreen = false;                    
                }
            }                        
        }
        
        /// <summary>
        /// Runs once after resizing settles. With scaling on, it snaps the window back to the base
        /// aspect ratio, updates the slider, and applies the spinner zoom to any open report
        /// previews.
        /// </summary>
        private void resizeTimer_Tick(object sender, EventArgs e)
        {
            // Turns the timer off, so each burst of resizing produces only one tick.
            resizeTimer.IsEnabled = false;                       

            if (resizeControl.scale.IsChecked == true)
            {
                if (WindowState == WindowState.Maximized)
                {
                    resizeControl.uiScaleSlider.Value = newSize.Height / minHeight;                    
                }
                else
                {                    
                    // 420 / 560 = 0.75, so a scaled window is always three quarters as tall as it
                    // is wide.
                    double aspectRatio = minHeight / minWidth;

                    // Example: after a width drag to 800 by 500, Height becomes 800 × 0.75 = 600
                    // and the slider becomes 600 / 420 ≈ 1.43. After a height drag to 500, Width
                    // becomes 500 / 0.75 ≈ 667.
                    if ((Height / Width) != aspectRatio)
                    {
                        // Whichever of SizeChanged or ValueChanged sees this flag first consumes
                        // it. That handler then skips its own resize, so this correction does not
                        // trigger another one.
                        inhibitSizeChange = true;

                        if (widthChanged == true)
                            Height = Width * aspectRatio;
                        else
                            Width = Height / aspectRatio;

                        resizeControl.uiScaleSlider.Value = Height / minHeight;
                    }
                }

                // Each live controller's report preview is zoomed to the spinner value. The
                // spinner must hold a value, because .Value on an empty nullable throws.
                if (_manifestController != null)
                {
                    _manifestController.reportPreviewPage.ZoomReport(resizeControl.uiIntegerUpDown.Value.Value);
                }
                if (_trailerController != null)
                {
                    _trailerController.reportPreviewPage.ZoomReport(resizeControl.uiIntegerUpDown.Value.Value);
                }

                if (_inboundController != null)
                {
                    _inboundController.reportPreviewPage.ZoomReport(resizeControl.uiIntegerUpDown.Value.Value);
                }
            }
        }

        /// <summary>
        /// Always applies the slider value to the content scale. It resizes the window only when
        /// the change came from the user (flag clear), the window is not maximized, and scaling is
        /// on.
        /// </summary>
        private void uiScaleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            scaleTransform.ScaleX = resizeControl.uiScaleSlider.Value;
            scaleTransform.ScaleY = resizeControl.uiScaleSlider.Value;
                       
            if (inhibitSizeChange == false)
            {                
                if (hasGoneFullScreen == false)
                {
                    if(resizeControl.scale.IsChecked == true)
                    {
                        // Example: a slider value of 1.5 gives a window of 420 × 1.5 = 630 high by
                        // 560 × 1.5 = 840 wide.
                        Height = minHeight * resizeControl.uiScaleSlider.Value;
                        Width = minWidth * resizeControl.uiScaleSlider.Value;
                    }
                }
            }
            else
                inhibitSizeChange = false;
        }

        /// <summary>
        /// Shows the About dialog modally, with the help buttons disabled until ShowDialog returns.
        /// </summary>
        private void help_Click(object sender, RoutedEventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.Owner = this;
            helpButtons.IsEnabled = false;
            aboutForm.ShowDialog();
            helpButtons.IsEnabled = true;
        }
                
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            propertyChanged = true;
        }

        /// <summary>
        /// Right-click reset. The window is restored from maximized first so the Height and Width
        /// assignments take effect. With scaling on, the slider and window then return to the
        /// default scale from settings.
        /// </summary>
        private void uiScaleSlider_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }

            if (resizeControl.scale.IsChecked == true)
            {
                resizeControl.uiScaleSlider.Value = Convert.ToDouble(Settings.Default.DefaultWindowScale);
                Height = minHeight * resizeControl.uiScaleSlider.Value;
                Width = minWidth * resizeControl.uiScaleSlider.Value;
            }
        }
                      
        /// <summary>
        /// The trailer-only commands forward to the trailer controller. When it is null, CanExecute
        /// keeps its default of false and the command stays disabled.
        /// </summary>
        private void cmdTrailerCompleted_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {                        
            if (_trailerController != null)
                _trailerController.EnableTrailerCompleted(e);
        }

        private void cmdTrailerCompleted_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_trailerController != null)
                _trailerController.trailerCompletedCheck();            
        }
                
        private void cmdDeleteManifest_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {            
            if (_trailerController != null)
                _trailerController.EnableDeleteManifest(e);            
        }

        private void cmdDeleteManifest_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_trailerController != null)
                _trailerController.DeleteManifest();
        }
        
        private void cmdDeleteConsignment_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {                        
            if (_trailerController != null)
                _trailerController.EnableDeleteConsignment(e);            
        }

        private void cmdDeleteConsignment_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_trailerController != null)
                _trailerController.DeleteConsignment();
        }
                
        private void cmdEditConsignment_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_trailerController != null)
                _trailerController.EnableEditConsignment(e);
        }

        private void cmdEditConsignment_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_trailerController != null)
                _trailerController.EditConsignment();
        }

        /// <summary>
        /// Hides the collectionAddress element when this page loads.
        /// </summary>
        private void manifestWizardPage4_UseSearchFacility_Loaded(object sender, RoutedEventArgs e)
        {
            collectionAddress.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The first checked radio button wins. The empty branches leave CanExecute at its default
        /// false, so only the manifest and trailer wizards can enable this command.
        /// </summary>
        private void cmdUseSearchFacility_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (startPage.rbAccounts.IsChecked.Value == true)
            { }
            else if (startPage.rbCompany.IsChecked.Value == true)
            { }
            else if (startPage.rbInbound.IsChecked.Value == true)
            { }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {
                if (_manifestController != null)
                    _manifestController.EnableUseSearchFacility(e);
            }
            else if (startPage.rbPreferences.IsChecked.Value == true)
            { }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                if (_trailerController != null)
                    _trailerController.EnableUseSearchFacility(e);
            }
        }

        /// <summary>
        /// Uses the same radio-button order as CanExecute, so the command runs on the same
        /// controller that enabled it.
        /// </summary>
        private void cmdUseSearchFacility_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (startPage.rbAccounts.IsChecked.Value == true)
            { }
            else if (startPage.rbCompany.IsChecked.Value == true)
            { }
            else if (startPage.rbInbound.IsChecked.Value == true)
            { }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {
                if (_manifestController != null)
                    _manifestController.UseSearchFacility();
            }
            else if (startPage.rbPreferences.IsChecked.Value == true)
            { }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                if (_trailerController != null)
                    _trailerController.UseSearchFacility();
            }
        }
                
        /// <summary>
        /// Only the manifest and trailer controllers decide this command; all other options leave
        /// it disabled.
        /// </summary>
        private void cmdUseAccountAddress_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (startPage.rbAccounts.IsChecked.Value == true)
            { }
            else if (startPage.rbCompany.IsChecked.Value == true)
            { }
            else if (startPage.rbInbound.IsChecked.Value == true)
            { }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {                
                if (_manifestController != null)
                    _manifestController.EnableUseAccountAddress(e);                                                                                                                                      
            }
            else if (startPage.rbPreferences.IsChecked.Value == true)
            { }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                if (_trailerController != null)
                    _trailerController.EnableUseAccountAddress(e);
            }
        }

        private void cmdUseAccountAddress_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (startPage.rbAccounts.IsChecked.Value == true)
            { }
            else if (startPage.rbCompany.IsChecked.Value == true)
            { }
            else if (startPage.rbInbound.IsChecked.Value == true)
            { }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {
                if (_manifestController != null)
                    _manifestController.UseAccountAddress();
            }
            else if (startPage.rbPreferences.IsChecked.Value == true)
            { }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                if (_trailerController != null)
                    _trailerController.UseAccountAddress();
            }
        }

        /// <summary>
        /// Both controllers are asked in turn. When both exist, the trailer controller's answer is
        /// written last.
        /// </summary>
        private void cmdAddConsignment_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_manifestController != null)
                _manifestController.EnableAddConsignment(e);

            if (_trailerController != null)
                _trailerController.EnableAddConsignment(e);
        }

        /// <summary>
        /// Clears any earlier error text before the trailer controller adds a consignment. The
        /// manifest controller is not called here.
        /// </summary>
        private void cmdAddConsignment_Executed(object sender, ExecutedRoutedEventArgs e)
        {
                        
            wizardButtons.errorDetails.Text = string.Empty;

            if (_trailerController != null)
                _trailerController.AddConsignment();
        }

        /// <summary>
        /// Inbound, manifest and trailer delegate to their controllers. The preferences page
        /// enables Finish, relabelled "Apply", only when a setting has changed, the page is open,
        /// and its server check has not failed; otherwise the button is hidden. The label returns
        /// to "Finish" when the start page reloads.
        /// </summary>
        private void cmdFinishPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (startPage.rbAccounts.IsChecked.Value == true)
            { }
            else if (startPage.rbCompany.IsChecked.Value == true)
            { }
            else if (startPage.rbInbound.IsChecked.Value == true)
            {                
                if (_inboundController != null)                
                    _inboundController.EnableFinishPage(e);
            }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {                                                
                if (_manifestController != null)                
                    _manifestController.EnableFinishPage(e);
            }
            else if (startPage.rbPreferences.IsChecked.Value == true)
            {
                if (propertyChanged == true && userPreferencesPage != null && userPreferencesPage.serverFailed == false)                
                {
                    e.CanExecute = true;
                    wizardButtons.finish.Content = "Apply";
                    wizardButtons.finish.Visibility = Visibility.Visible;
                }
                else
                {
                    e.CanExecute = false;
                    wizardButtons.finish.Visibility = Visibility.Hidden;
                }
            }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                if (_trailerController != null)
                    _trailerController.EnableFinishPage(e);
            }
        }

        /// <summary>
        /// Controllers are called without null checks. CanExecute enables Finish only while the
        /// matching controller exists.
        /// </summary>
        private void cmdFinishPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (startPage.rbAccounts.IsChecked.Value == true)
            { }
            else if (startPage.rbCompany.IsChecked.Value == true)
            { }
            else if (startPage.rbInbound.IsChecked.Value == true)
            {
                _inboundController.FinishPage();                
            }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {
                _manifestController.FinishPage();                
            }            
            else if (startPage.rbPreferences.IsChecked.Value == true)
            {
                // If the server check failed, the original server name is restored before saving.
                // The user then returns to the start page.
                if (userPreferencesPage != null && userPreferencesPage.serverFailed == true)
                    Settings.Default.ServerName = userPreferencesPage.originalServerName;

                SavePropertyChanges();
                FrmManifest.Navigate(startPage);                
            }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                _trailerController.FinishPage();
            }
        }
        
        /// <summary>
        /// Cancel stays available except while a row in one of the preferences grids is being
        /// edited.
        /// </summary>
        private void cmdCancelPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (userPreferencesEditMode() == true)            
            {
                e.CanExecute = false;
            }            
            else            
                e.CanExecute = true;            
        }

        /// <summary>
        /// With CancelExit set, Cancel always closes the window. Otherwise it closes only from the
        /// start page. Elsewhere it runs closing_Helper and returns to the start page unless the
        /// helper vetoes. Close also raises Window_Closing, which runs closing_Helper again.
        /// </summary>
        private void cmdCancelPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Settings.Default.CancelExit)
            {
                Close();
            }
            else
            {
                if (startPage.IsLoaded == true)
                {
                    Close();
                }                
                else
                {
                    if (closing_Helper() == false)
                        FrmManifest.Navigate(startPage);
                }
            }
        }
          
        /// <summary>
        /// From the start page, creates the chosen page or controller and navigates to its first
        /// page under a wait cursor. Inside a wizard, hands navigation to the live controller's
        /// next_Helper. Accounts and company always open a fresh page.
        /// </summary>
        private void cmdNextPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {            
            bool canGoForward = false;

            if (startPage.rbAccounts.IsChecked.Value == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                accountsPage = new AccountsPage();
                FrmManifest.Navigate(accountsPage);
            }
            else if (startPage.rbCompany.IsChecked.Value == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                companyPage = new CompanyPage();
                FrmManifest.Navigate(companyPage);
            }
            else if (startPage.rbInbound.IsChecked.Value == true)
            {
                if (startPage.IsLoaded == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    _inboundController = new InboundController(this);
                    FrmManifest.Navigate(_inboundController.inboundReceiptWizardPage1);
                }
                else
                {
                    // Both branches only pass the frame's CanGoForward to next_Helper. It is true
                    // after the user has gone back, so a forward journal entry exists.
                    if (FrmManifest.CanGoForward == true)
                    {
                        canGoForward = true;
                        _inboundController.next_Helper(canGoForward);
                    }
                    else
                    {
                        canGoForward = false;
                        _inboundController.next_Helper(canGoForward);
                    }
                }
            }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {
               if (startPage.IsLoaded == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    _manifestController = new ManifestController(this);
                    FrmManifest.Navigate(_manifestController.manifestWizardPage1);                    
                }
                else
                {
                    if (FrmManifest.CanGoForward == true)
                    {
                        canGoForward = true;
                        _manifestController.next_Helper(canGoForward);
                    }
                    else
                    {
                        canGoForward = false;
                        _manifestController.next_Helper(canGoForward);
                    }   
                }                
            }
            else if (startPage.rbPreferences.IsChecked.Value == true)
            {
                // Preferences is a single page, so Next does nothing once it is showing.
                if (startPage.IsLoaded == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    userPreferencesPage = new UserPreferencesPage();
                    FrmManifest.Navigate(userPreferencesPage);                    
                }                
            }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                if (startPage.IsLoaded == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    _trailerController = new TrailerController(this);
                    FrmManifest.Navigate(_trailerController.trailerArrivesWizardPage1);                    
                }
                else
                {
                    if (FrmManifest.CanGoForward == true)
                    {
                        canGoForward = true;
                        _trailerController.next_Helper(canGoForward);
                    }
                    else
                    {
                        canGoForward = false;
                        _trailerController.next_Helper(canGoForward);
                    }   
                }                
            }
        }

        /// <summary>
        /// On the start page, Next is enabled once any option is checked, and Finish is hidden.
        /// Inside a wizard, the controller decides. Options without a controller leave Next
        /// disabled.
        /// </summary>
        private void cmdNextPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (startPage.IsLoaded == true)
            {
                if (startPage.rbAccounts.IsChecked.Value == true ||
                    startPage.rbCompany.IsChecked.Value == true ||
                    startPage.rbInbound.IsChecked.Value == true ||
                    startPage.rbManifest.IsChecked.Value == true ||
                    startPage.rbPreferences.IsChecked.Value == true ||
                    startPage.rbTrailer.IsChecked.Value == true)
                {
                    wizardButtons.finish.Visibility = Visibility.Hidden;
                    e.CanExecute = true;                    
                }
            }
            else
            {
                if (startPage.rbAccounts.IsChecked.Value == true)
                { }
                else if (startPage.rbCompany.IsChecked.Value == true)
                { }
                else if (startPage.rbInbound.IsChecked.Value == true)
                {                    
                    if (_inboundController != null)
                    {
                        _inboundController.EnableNextPage(e);
                    }
                }
                else if (startPage.rbManifest.IsChecked.Value == true)
                {                    
                    if (_manifestController != null)
                    {
                        _manifestController.EnableNextPage(e);
                    }
                }
                else if (startPage.rbPreferences.IsChecked.Value == true)
                { }
                else if (startPage.rbTrailer.IsChecked.Value == true)
                {
                    if (_trailerController != null)
                    {
                        _trailerController.EnableNextPage(e);
                    }
                }
            }
        }

        /// <summary>
        /// Back is enabled only when the frame journal has an entry and no preferences grid row is
        /// being edited. Otherwise CanExecute stays false.
        /// </summary>
        private void cmdPreviousPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (FrmManifest.CanGoBack)
            {
                if (userPreferencesEditMode() == true)
                {
                    e.CanExecute = false;
                }
                else
                    e.CanExecute = true;
            }
        }

        /// <summary>
        /// Leaving the preferences page with Back saves settings exactly as Apply does, including
        /// restoring the server name after a failed server check.
        /// </summary>
        private void cmdPreviousPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (startPage.rbPreferences.IsChecked.Value == true)
            {
                if (userPreferencesPage != null && userPreferencesPage.serverFailed == true)
                    Settings.Default.ServerName = userPreferencesPage.originalServerName;

                SavePropertyChanges();
            }

            if (FrmManifest.CanGoBack)
                FrmManifest.GoBack();
        }
                        
        /// <summary>
        /// Each wheel notch moves the zoom spinner by one in the wheel's direction. The timer tick
        /// passes that value to report previews.
        /// </summary>
        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
                resizeControl.uiIntegerUpDown.Value = resizeControl.uiIntegerUpDown.Value + 1;
            else
                resizeControl.uiIntegerUpDown.Value = resizeControl.uiIntegerUpDown.Value - 1;
        }
                
        /// <summary>
        /// closing_Helper may veto first. If it does not, and CancelExit is off, a close from
        /// inside a wizard is turned into a return to the start page. A hidden window is always
        /// allowed to close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = closing_Helper();                                                                       

            if (!e.Cancel)
            {
                if (Settings.Default.CancelExit == false)
                {
                    if (startPage.IsLoaded == false)
                    {
                        e.Cancel = true;
                        FrmManifest.Navigate(startPage);
                    }
                }
            }

            // An owned window closes with its owner, so the help window goes away with this one.
            if (!e.Cancel && HelpForm != null)
                HelpForm.Owner = this;

            // The licence and registration checks hide the window when they fail. This line makes
            // sure such a window closes even if a step above vetoed it.
            if (Visibility == Visibility.Hidden)
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Runs after each frame navigation. Reloading the start page resets the shell: the back
        /// stack is cleared, controllers and pages are dropped, and the Finish label is restored.
        /// Any other page collapses the reset button, dims the image and, for wizards, tells the
        /// controller which page loaded.
        /// </summary>
        private void FrmManifest_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (e.Content.GetType().Name == "StartPage")
            {             
                Title = "PalSist Launcher";
                imgPalSist.Opacity = 0.25;

                resetFormSize.Visibility = Visibility.Visible;

                // Emptying the back stack leaves Previous disabled on the start page and releases
                // the old wizard pages from the journal.
                while (FrmManifest.NavigationService.CanGoBack)
                {
                    FrmManifest.NavigationService.RemoveBackEntry();
                }

                wizardButtons.errorDetails.Text = string.Empty;

                // The inbound controller's Closing handler is removed before the controller is
                // dropped, so it no longer runs on window close.
                if (_inboundController != null)
                    Closing -= _inboundController.Window_Closing;
                _manifestController = null;
                _trailerController = null;                
                _inboundController = null;
                
                // Focus is cleared before dropping a settings page, so keyboard focus is not left
                // on an element of a discarded page.
                if(companyPage != null)
                {
                    Keyboard.ClearFocus();                                    
                    companyPage = null;
                }

                if (accountsPage != null)
                {
                    Keyboard.ClearFocus();                                        
                    accountsPage = null;
                }

                if (userPreferencesPage != null)
                {
                    Keyboard.ClearFocus();                                        
                    userPreferencesPage = null;
                }

                wizardButtons.finish.Content = "Finish";
            }
            else if (startPage.rbAccounts.IsChecked.Value == true)
            {
                resetFormSize.Visibility = Visibility.Collapsed;                  
                imgPalSist.Opacity = 0.15;
            }
            else if (startPage.rbCompany.IsChecked.Value == true)
            {
                resetFormSize.Visibility = Visibility.Collapsed;                                
                imgPalSist.Opacity = 0.15;
            }
            else if (startPage.rbInbound.IsChecked.Value == true)
            {
                // The wizard branches act only while their controller exists; the controller is
                // passed the page that just loaded.
                if (_inboundController != null)
                {
                    resetFormSize.Visibility = Visibility.Collapsed;                  
                    imgPalSist.Opacity = 0.15;

                    _inboundController.pageLoad_Completed(e.Content as Page);                    
                }
            }
            else if (startPage.rbManifest.IsChecked.Value == true)
            {
                if (_manifestController != null)
                {
                    resetFormSize.Visibility = Visibility.Collapsed;                    
                    imgPalSist.Opacity = 0.15;

                    _manifestController.pageLoad_Completed(e.Content as Page);                    
                }
            }
            else if (startPage.rbPreferences.IsChecked.Value == true)
            {
                resetFormSize.Visibility = Visibility.Collapsed;                                
                imgPalSist.Opacity = 0.15;
            }
            else if (startPage.rbTrailer.IsChecked.Value == true)
            {
                if (_trailerController != null)
                {
                    resetFormSize.Visibility = Visibility.Collapsed;                                        
                    imgPalSist.Opacity = 0.15;

                    _trailerController.pageLoad_Completed(e.Content as Page);                    
                }
            }
        }

        /// <summary>
        /// Copies the scale setting into the checkbox, writes all settings to disk, clears
        /// propertyChanged, and refreshes the reset button state.
        /// </summary>
        private void SavePropertyChanges()
        {            
            resizeControl.scale.IsChecked = Settings.Default.ScaleWindowSizeChanges;
            Settings.Default.Save();                       
            propertyChanged = false;
            showResetFormSize_Helper();
        }
               
        /// <summary>
        /// Runs on the worker thread. A "Searching..." entry is shown while GetDataSources blocks
        /// during network discovery. It is then replaced by every server whose instance name
        /// matches the fixed filter, followed by "(LocalDb)".
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {            
            SqlDataSourceEnumerator sources = SqlDataSourceEnumerator.Instance;

            Dispatcher.Invoke(new Action(() => { serverList.Add("Searching..."); }));
                          
            DataTable table = sources.GetDataSources();

            Dispatcher.Invoke(new Action(() => serverList.Clear()));
            
            // Column 0 of the table returned by SqlDataSourceEnumerator is the server name.
            DataRow[] foundRows = table.Select("InstanceName = 'SQLPalSist'");

            for (int i = 0; i < foundRows.Length; i++)
            {                             
                // Invoke waits for the UI thread to finish each add, so the row at the current
                // index is read before the loop moves on.
                Dispatcher.Invoke(new Action(() => serverList.Add(foundRows[i][0].ToString())));
            }      
      
            Dispatcher.Invoke(new Action(() => serverList.Add("(LocalDb)")));           
        }

        /// <summary>
        /// Skips the licence check completely when App.ExcludeLicenceCheck is set.
        /// </summary>
        private void bw_LicenceCheck_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!App.ExcludeLicenceCheck)
            {
                VaildUserCheck();
            }
        }
        
        /// <summary>
        /// Returns true to keep the window open (veto) and false to let it close or leave the page.
        /// Each option can prompt to save or discard. In every case it stores the current slider
        /// value as WindowScale and saves any changed settings.
        /// </summary>
        private bool closing_Helper()
        {
            bool shutDown = false;

            // Accounts: with unsaved changes, Yes saves only when the fields are valid; otherwise
            // it warns and stays open. No discards the changes. Closing the dialog without an
            // answer (null) stays open.
            if (startPage.rbAccounts.IsChecked == true)
            {
                if (accountsPage != null && accountsPage.formHasChanges == true)
                {
                    var msgResult = MessageBoxHelper.YesNo(this, "Do want to save changes?");
                    if (msgResult == true)
                    {
                        // Saving is refused when any of the three postcodes or the account ID has
                        // a binding error, or when the name does.
                        if (!(accountsPage.accountAddresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError == false &&
                            accountsPage.collectionAddresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError == false &&
                            accountsPage.deliveryAddresses.postcode.GetBindingExpression(TextBox.TextProperty).HasError == false &&
                            accountsPage.accountID.GetBindingExpression(TextBox.TextProperty).HasError == false) || accountsPage.name.GetBindingExpression(TextBox.TextProperty).HasError == true)
                        {
                            MessageBoxHelper.ShowOk(this, "You are not able to save changes when the account is incomplete.", MessageBoxType.Warning);                            
                            shutDown = true;
                        }
                        else
                        {
                            accountsPage.save_Helper();
                            shutDown = false;
                        }
                    }
                    else
                    {
                        if (msgResult == false)
                        {
                            shutDown = false;
                        }
                        else
                        {
                            shutDown = true;
                        }
                    }
                }
            }
            else if (startPage.rbCompany.IsChecked == true)
            {
                // Company: same prompt as accounts, but Yes saves with no field checks.
                Company company = null;

                if (companyPage != null)
                    company = companyPage.DataContext as Company;
                
                if (company != null && company.HasChanges)
                {
                    var msgResult = MessageBoxHelper.YesNo(this, "Do want to save changes?");
                    if (msgResult == true)
                    {
                        companyPage.save_Helper();
                        shutDown = false;
                    }
                    else
                    {
                        if (msgResult == false)
                        {
                            shutDown = false;
                        }
                        else
                        {
                            shutDown = true;
                        }
                    }
                }
            }
            else if (startPage.rbInbound.IsChecked == true)
            {
                // While the window is disabled, the close is vetoed without a prompt.
                if (IsEnabled == false)
                {
                    shutDown = true;
                }
                else
                {
                    // The prompt appears only until the controller reports the email as sent. Yes
                    // deletes any saved manifest file and clears the report preview. No or
                    // dismissing the prompt stays open.
                    if (_inboundController != null && _inboundController.emailSent == false)
                    {
                        var msgResult = MessageBoxHelper.YesNo(this, "Do want to cancel and close the Inbound Trailer Receipt Wizard?");
                        if (msgResult == true)
                        {
                            if (string.IsNullOrEmpty(_inboundController.ManifestFileSaved) == false &&
                                File.Exists(_inboundController.ManifestFileSaved))
                            {
                                try
                                {
                                    File.Delete(_inboundController.ManifestFileSaved);
                                    _inboundController.ManifestFileSaved = string.Empty;
                                    _inboundController.reportPreviewPage.reportPreview.Source = null;
                                }
                                catch (Exception ex)
                                {
                                    // A failed delete is rethrown as InvalidOperationException
                                    // with the same message.
                                    throw new InvalidOperationException(ex.Message, ex.InnerException);
                                }  
                            }                                                       
                            shutDown = false;
                        }
                        else
                        {
                            if (msgResult == false)
                            {
                                shutDown = true;
                            }
                            else
                            {
                                shutDown = true;
                            }
                        }
                    }
                }
            }
            else if (startPage.rbManifest.IsChecked == true)
            {
                // The prompt appears only when the new manifest has consignments and nothing has
                // been saved yet. Yes can store a partial manifest, and the saved result goes into
                // saveCount so later closes skip this prompt. The report is cleaned up whenever
                // Yes is chosen.
                if (_manifestController != null && _manifestController.newManifest.Consignments.Count > 0 && saveCount == 0)
                {
                    bool? msgResult = MessageBoxHelper.YesNo(this, "Do want to cancel and close the Manifest Wizard?");
                    if (msgResult == true)
                    {
                        shutDown = false;
                        if (savePartialManifests.IsChecked == true)
                        {
                            var manifestService = new ManifestService(true);
                            saveCount = manifestService.Save(_manifestController.newManifest);                            
                        }

                        _manifestController.CleanUpReportHelper();
                    }
                    else
                    {
                        shutDown = true;
                    }
                }
                else shutDown = false;
            }
            else if (startPage.rbPreferences.IsChecked == true)
            {
            }
            else if (startPage.rbTrailer.IsChecked == true)
            {
                // The prompt appears only when nothing has been saved, the controller exists, and
                // the user is past the first two wizard pages.
                if (saveCount == 0 &&
                   (_trailerController != null &&
                    (_trailerController.trailerArrivesWizardPage1.IsLoaded == false &&
                    _trailerController.trailerArrivesWizardPage2.IsLoaded == false)))
                {
                    bool? msgResult = MessageBoxHelper.YesNo(this, "Do want to cancel and close the Trailer Arrives Wizard?");
                    if (msgResult == true)
                    {
                        shutDown = false;

                        // With partial saving on, incomplete added consignments are removed first.
                        // If completed ones remain, page 3's manifest is saved with Completed set
                        // to false. If none remain, the close is vetoed, although the report
                        // cleanup below still runs.
                        if (savePartialManifests.IsChecked == true)
                        {
                            _trailerController.RemoveIncompleteAddedConsignments();
                            if (_trailerController.CheckForCompletedConsignments() == true)
                            {
                                var manifestService = new ManifestService(true);                                
                                ((Manifest)_trailerController.trailerArrivesWizardPage3.DataContext).Completed = false;
                                manifestService.Save(_trailerController.trailerArrivesWizardPage3.DataContext as Manifest);
                            }
                            else
                            {
                                shutDown = true;
                            }
                        }
                        _trailerController.CleanUpReportHelper();
                    }
                    else
                    {
                        shutDown = true;
                    }

                }
                else shutDown = false;
            }

            // Runs for every branch, including a veto, so the current scale is always kept.
            Settings.Default.WindowScale = resizeControl.uiScaleSlider.Value;
            if (propertyChanged == true) { SavePropertyChanges(); }                                                  
            
            return shutDown;
        }
        
        /// <summary>
        /// Picks a help topic address. Priority goes to a live wizard controller's own topic, then
        /// the open settings page and its selected tab, then the start-page radio button. If
        /// nothing matches, for example a preferences tab index above 7, it keeps the introduction
        /// topic.
        /// </summary>
        public string NavigationHelper()
        {            
            var helpFileToDisplay = "http://www.product.example/help/Help.html?Introduction.html";

            if (_manifestController != null)
            {                
                helpFileToDisplay = _manifestController.HelpFileToDisplay;
            }
            else if (_trailerController != null)
            {
                helpFileToDisplay = _trailerController.HelpFileToDisplay;
            }
            else if (_inboundController != null)
            {
                helpFileToDisplay = _inboundController.HelpFileToDisplay;
            }
            else if (companyPage != null)
            {
                if (companyPage.companyTabs.SelectedIndex == 0)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Details1.html";
                }
                else
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?AddressTab.html";
                }
            }
            else if (accountsPage != null)
            {
                // Accounts tab 0 is details and tab 4 chooses by its inner tab index (0, 1 or
                // other). Every other tab falls back to the address-tabs topic.
                if (accountsPage.accountTabs.SelectedIndex == 0)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Details.html";
                }
                else if (accountsPage.accountTabs.SelectedIndex == 4)
                {
                    if (accountsPage.pODSistTabs.SelectedIndex == 0)
                    {
                        helpFileToDisplay = "http://www.product.example/help/Help.html?PODSistAPIKey.html";
                    }
                    else if (accountsPage.pODSistTabs.SelectedIndex == 1)
                    {
                        helpFileToDisplay = "http://www.product.example/help/Help.html?PODSistFTP.html";
                    }
                    else
                    {
                        helpFileToDisplay = "http://www.product.example/help/Help.html?PODSistSettings.html";
                    }
                }
                else
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?AddressTabs.html";
                }
            }
            else if (userPreferencesPage != null)
            {
                if (userPreferencesPage.preferenceTabs.SelectedIndex == 0)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?General.html";
                }
                else if (userPreferencesPage.preferenceTabs.SelectedIndex == 1)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Application.html";
                }
                else if (userPreferencesPage.preferenceTabs.SelectedIndex == 2)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Wizards.html";
                }
                else if (userPreferencesPage.preferenceTabs.SelectedIndex == 3)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Addressing.html";
                }
                else if (userPreferencesPage.preferenceTabs.SelectedIndex == 4 || userPreferencesPage.preferenceTabs.SelectedIndex == 5)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Pallets.html";
                }
                else if (userPreferencesPage.preferenceTabs.SelectedIndex == 6)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Service.html";
                }
                else if (userPreferencesPage.preferenceTabs.SelectedIndex == 7)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Users.html";                    
                }
            }
            else
            {
                if (startPage.rbManifest.IsChecked.Value == true)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?ManifestWizard.html";
                }
                else if (startPage.rbTrailer.IsChecked.Value == true)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Trailerarriveswizard.html";
                }
               else if (startPage.rbInbound.IsChecked.Value == true)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Inboundreceiptwizard.html";
                }
               else if (startPage.rbAccounts.IsChecked.Value == true)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Accounts.html";
                }
               else if (startPage.rbCompany.IsChecked.Value == true)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Company.html";
                }
               else if (startPage.rbPreferences.IsChecked.Value == true)
                {
                    helpFileToDisplay = "http://www.product.example/help/Help.html?Preferences.html";                    
                }
            }

            return helpFileToDisplay;
        }

        /// <summary>
        /// Runs on the licence worker thread, so every UI action goes through
        /// Dispatcher.BeginInvoke. Checks run in order: registered user, connection with checking
        /// enabled, paid licence, then trial file. Each failure that blocks use hides the window,
        /// which lets Window_Closing allow the close.
        /// </summary>
        private void VaildUserCheck()
        {
            try
            {
                // Without a registered user, the window is hidden and no other check runs.
                if (string.IsNullOrEmpty(GetCloudData.RegUser))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBoxHelper.ShowOk(this, "Not a registered user." +
                            Environment.NewLine + Environment.NewLine +
                            "Please contact sales on 01632 960000 to register your application.", MessageBoxType.Information);
                        Visibility = Visibility.Hidden;
                    }));

                    return;
                }

                int description;

                // A full check needs both a connection and LicenceCheckIsEnabled. Otherwise the
                // else branch below only shows a message and leaves the window visible.
                if (InternetGetConnectedState(out description, 0) && GetCloudData.LicenceCheckIsEnabled)
                {
                    if (GetCloudData.PaidLicence)
                    {
                        // A paid licence that lacks the login module while the setting requests it
                        // resets and saves the setting, then hides the window. Separately, a
                        // missing module always turns EnableLoginUserModule off.
                        if (GetCloudData.LoginUserModule == false && Settings.Default.UserLoginModule == true)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MessageBoxHelper.ShowOk(this, "You have selected the 'Login User Module' which has not been purchased." +
                                    Environment.NewLine + Environment.NewLine +
                                    "The 'Login User Module' will be reset." +
                                    Environment.NewLine + Environment.NewLine +
                                    "Please contact sales on 01632 960000 to register your module.", MessageBoxType.Information);
                                Settings.Default.UserLoginModule = false;
                                Settings.Default.Save();

                                Visibility = Visibility.Hidden;
                            }));
                        }
                        if (GetCloudData.LoginUserModule == false)
                        {
                            EnableLoginUserModule = false;
                        }

                        return;
                    }

                    // Called before the trial properties below are read.
                    GetCloudData.FTPwithinTrial();

                    if (GetCloudData.TrialLicenceFileFound)
                    {
                        // Trial days decide the outcome. Below 0 hides the window and 0 only warns
                        // that today is the last day. Above 30 hides the window. From 1 to 30 it
                        // shows the count and date, for example 12 days shows the date 12 days
                        // from today.
                        if (GetCloudData.TrialDaysRemaining < 0)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MessageBoxHelper.ShowOk(this, "30 day trial licence period expired. " +
                                                                                        Environment.NewLine + Environment.NewLine +
                                                                                        "Please contact sales on 01632 960000 to register your application.", MessageBoxType.Information);
                                Visibility = Visibility.Hidden;
                            }));
                            return;
                        }

                        if (GetCloudData.TrialDaysRemaining == 0)
                        {
                            Dispatcher.BeginInvoke(new Action(() => MessageBoxHelper.ShowOk(this, "30 day trial licence will expire today" +
                                                                                                                               Environment.NewLine + Environment.NewLine +
                                                                                                                               "Please contact sales on 01632 960000 to register your application.", MessageBoxType.Information)));
                        }
                        else
                        {
                            if (GetCloudData.TrialDaysRemaining > 30)
                            {
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MessageBoxHelper.ShowOk(this, "You are only allowed a 30 day trial licence" +
                                                                                       Environment.NewLine + Environment.NewLine +
                                                                                       "Please contact sales on 01632 960000 to register your application.", MessageBoxType.Information);
                                    Visibility = Visibility.Hidden;
                                }));
                            }
                            else
                            {
                                Dispatcher.BeginInvoke(new Action(() => MessageBoxHelper.ShowOk(this, string.Format("30 day trial licence will expire in {0} days on the {1}." +
                                                                                                                   Environment.NewLine + Environment.NewLine +
                                                                                                                   "Please contact sales on 01632 960000 to register your application.", GetCloudData.TrialDaysRemaining, DateTime.Now.AddDays(GetCloudData.TrialDaysRemaining).ToShortDateString()), MessageBoxType.Information)));
                            }
                        }
                    }
                    else
                    {
                        // No trial file for a user without a paid licence hides the window.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBoxHelper.ShowOk(this, "Licence not available for User - " + GetCloudData.RegUser +
                                               Environment.NewLine + Environment.NewLine +
                                               "Please contact sales on 01632 960000 to register your application.", MessageBoxType.Information);
                            Visibility = Visibility.Hidden;
                        }));
                    }
                }
                else
                {
                    // Both messages here only inform the user; the window stays usable without
                    // verification.
                    if (!GetCloudData.LicenceCheckIsEnabled)
                    {
                        Dispatcher.BeginInvoke(new Action(() => MessageBoxHelper.ShowOk(this, "Licence not available for User - " + GetCloudData.RegUser +
                                                                                                                           Environment.NewLine + Environment.NewLine +
                                                                                                                           "Licence cannot be verified.", MessageBoxType.Information)));
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(new Action(() => MessageBoxHelper.ShowOk(this, "No Internet connection for user - " + GetCloudData.RegUser +
                                                                                                                           Environment.NewLine + Environment.NewLine +
                                                                                                                           "Licence cannot be verified.", MessageBoxType.Information)));
                    }

                }
            }
            catch
            {
                // Any exception during the check is treated as an invalid licence and hides the
                // window.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBoxHelper.ShowOk(this, "Licence not valid or expired. " +
                            Environment.NewLine + Environment.NewLine +
                            "Please contact sales on 01632 960000 to register your application.", MessageBoxType.Information);

                    Visibility = Visibility.Hidden;
                }));
            }
        }
               
        /// <summary>
        /// True while a row in the surcharge grid or the user grid is being edited. Cancel and
        /// Previous use it to stay disabled during an edit. Returns false when the preferences page
        /// is not open.
        /// </summary>
        private bool userPreferencesEditMode()
        {
            bool bReturn = false;

            if (userPreferencesPage != null)
            {
                if (userPreferencesPage.serviceSurchargeDefinition.IsEditingRow ||
                    userPreferencesPage.userDefinition.IsEditingRow)
                    bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// F1 is marked handled here so no inner control also acts on it. The single help window is
        /// created on first use, re-pointed at the current topic each time, then shown and brought
        /// to the front.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                e.Handled = true;
                if (HelpForm == null)
                {                    
                    HelpForm = new HelpForm();                    
                    HelpForm.Closed += (s, a) => HelpForm = null;
                    HelpForm.palSistHelp.Navigate(NavigationHelper());
                }
                else
                {
                    HelpForm.palSistHelp.Navigate(NavigationHelper());
                }
                HelpForm.Show();
                HelpForm.Activate();
            }
        }

        /// <summary>
        /// Loads users and reads the registration values from the local machine registry. If any
        /// value comes back null, it hides the window and returns the list unchanged. If there are
        /// no users, or no non-deleted user whose email matches exactly (ordinal, case-sensitive),
        /// it adds the registry user. Errors go to ErrorEmail.SendError and the list is still
        /// returned.
        /// </summary>
        public ObservableCollection<User> CheckForRegisteredUser()
        {
            var userService = new UserService(true);
            var users = userService.GetUsers(true);

            string subkey = string.Empty;
            RegistryKey rsubkey;
            bool userMatch;
            
            try
            {
                // On 64-bit systems the Wow6432Node path is used. CreateSubKey opens the key or
                // creates it when it is absent.
                if (OperatingSystemVersion.Is64Bit())
                {
                    rsubkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\PalSist");
                }
                else
                {
                    rsubkey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PalSist");
                }

                if (rsubkey != null)
                {
                    // rsubkey.Name is the full path starting with the HKEY_LOCAL_MACHINE root,
                    // which is the form Registry.GetValue expects. Registry.GetValue returns null
                    // only when the key is not found; a missing value gives the "Not Exist"
                    // default.
                    subkey = rsubkey.Name;
                    checkExistsFirstName = Registry.GetValue(subkey, "FirstName", "Not Exist");
                    checkExistsLastName = Registry.GetValue(subkey, "LastName", "Not Exist");
                    checkExistsEmail = Registry.GetValue(subkey, "Email", "Not Exist");
                    checkExistsPassword = Registry.GetValue(subkey, "Password", "Not Exist");
                    checkExistsPasswordHint = Registry.GetValue(subkey, "PasswordHint", "Not Exist");
                }

                if ((checkExistsFirstName == null || checkExistsLastName == null || checkExistsEmail == null || checkExistsPassword == null || checkExistsPasswordHint == null))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBoxHelper.ShowOk(this, "Not a registered user." +
                            Environment.NewLine + Environment.NewLine +
                            "Please contact sales on 01632 960000 to register your application.", MessageBoxType.Information);
                        Visibility = Visibility.Hidden;
                    }));
                    return users;
                }

                if (users.Count == 0)
                {
                    addUserHelper(userService, users);
                }
                else
                {
                    userMatch = false;
                    foreach (User user in users)
                    {
                        if (user.Email.Equals(checkExistsEmail.ToString(), StringComparison.Ordinal))
                        {
                            if (user.IsDeleted == false)
                            {
                               userMatch = true;
                               break;
                            }
                        }
                    }

                    if (!userMatch)
                    {
                         addUserHelper(userService, users);                        
                    }
                }              
            }
            catch (Exception ex)
            {                                
                ErrorEmail.SendError(ex);
            }

            return users;
        }

        /// <summary>
        /// Builds a User from the registry values, with the password decrypted by PasswordService.
        /// It is saved through the service and added to the list only when the returned ID is
        /// positive.
        /// </summary>
        private void addUserHelper(UserService userService, ObservableCollection<User> users)
        {            
            var password = new PasswordService();
            password.EncryptedPassword = checkExistsPassword.ToString();

            var registryUser = new User
            {
                FirstName = checkExistsFirstName.ToString(),
                LastName = checkExistsLastName.ToString(),
                Email = checkExistsEmail.ToString(),
                Password = password.DecryptWithByteArray(),
                PasswordHint = checkExistsPasswordHint.ToString()
            };

            registryUser.UserID = userService.Save(registryUser);

            if (registryUser.UserID > 0)
            {
                users.Add(registryUser);
            }                                                             
        }

        /// <summary>
        /// Enables the right-click reset only when scaling is on and shows the default scale as a
        /// percentage. For example, a default scale of 1.25 shows as 125%.
        /// </summary>
        private void showResetFormSize_Helper()
        {
            if (Settings.Default.ScaleWindowSizeChanges)
            {
                resetFormSize.IsEnabled = true;
                resetFormSize.ToolTip = string.Format("Use mouse right click to reset form size to the Default Window Scale {0:###}%.", Settings.Default.DefaultWindowScale * 100);
            }
            else
                resetFormSize.IsEnabled = false;
        }
    }
}
