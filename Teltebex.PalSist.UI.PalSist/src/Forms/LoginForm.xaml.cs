/*
 * A login window that suggests registered users' emails as the user types, checks the typed email
 * and password against those users, and on success hides itself and shows the launcher window. The
 * constructor binds a CollectionViewSource to the launcher's user list. Each text change resets a
 * counter and refreshes the filter, which admits at most ten prefix matches into the suggestion
 * grid. Arrow keys and clicks copy a suggestion into the email box, and they set a flag first so
 * that the next text-change event skips the refresh. A window-message hook keeps the window from
 * being moved.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Interop;
    using Business.Model;
    using Teltebex.PalSist.UI.PalSist.CustomClasses;

    /// <summary>
    /// Interaction logic for LoginForm.xaml
    /// </summary>
    public partial class LoginForm
    {
        /// <summary>
        /// Set just before the email text is changed from code, so the next email_TextChanged skips
        /// refiltering and clears the flag instead.
        /// </summary>
        private bool inhibitTextChange;
        private CollectionViewSource cvs;
        /// <summary>
        /// Counts suggestions accepted in the current filter pass. It is reset to zero before every
        /// refresh, and that reset is what caps the list at ten.
        /// </summary>
        private int maxViewCount;
        private MainLauncherForm mainLauncherForm;
        #region const
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MOVE = 0xF010;
        #endregion
        public LoginForm(MainLauncherForm _mainLauncherForm)
        {
            this.InitializeComponent();
            mainLauncherForm = _mainLauncherForm;
            SourceInitialized += this.LoginForm_SourceInitialized;
            dgEmailAutoComplete.Visibility = Visibility.Hidden;
            this.inhibitTextChange = false;
            // The user list is loaded once, at construction, and every later filter pass works on
            // it.
            cvs = this.Resources["dataViewSource"] as CollectionViewSource;
            cvs.Source = mainLauncherForm.CheckForRegisteredUser();
            this.maxViewCount = 0;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            email.Focus();
            Keyboard.Focus(email);
        }
        private void LoginForm_SourceInitialized(object sender, EventArgs e)
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            HwndSource hwndSource = HwndSource.FromHwnd(windowInteropHelper.Handle);
            // The hook can only be added here because the native window handle does not exist
            // before SourceInitialized.
            hwndSource.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
            IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_SYSCOMMAND:
                    // Windows uses the low four bits of a system-command value internally, so they
                    // are masked off before comparing. For example, 0xF012 masks to 0xF010 and is
                    // blocked as a move too.
                    int command = wParam.ToInt32() & 0xfff0;
                    if (command == SC_MOVE)
                    {
                        // Marking the move command handled stops the default handling, so the
                        // window cannot be repositioned. All other messages pass through.
                        handled = true;
                    }
                    break;
            }
            return IntPtr.Zero;
        }
        private void btnLogin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Handled is set so that Return runs the login once here and is not processed
                // further by the button.
                e.Handled = true;
                loginHelper();
            }
        }
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            loginHelper();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Deferred through the dispatcher so the message box and the launcher shutdown run
            // after the click handler has returned.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBoxHelper.ShowOk(this, "Login Cancelled.", MessageBoxType.Information);
                this.Visibility = Visibility.Collapsed;
                mainLauncherForm.Close();
            }));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (this.mainLauncherForm != null)
            {
                if (this.mainLauncherForm.Visibility == System.Windows.Visibility.Visible)
                {
                    // After a successful login the launcher is visible, and closing this window is
                    // refused so it stays alive as the launcher's owned window.
                    e.Cancel = true;
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBoxHelper.ShowOk(null, "Login Cancelled.", MessageBoxType.Information);
                        mainLauncherForm.Close();
                    }));
                }
            }
        }
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            User user = e.Item as User;
            // A user is suggested only when the text is non-empty, is at least the box's Threshold
            // long, and prefixes the email, ignoring case. Once ten items are accepted in a pass,
            // every later item is rejected.
            if (!string.IsNullOrEmpty(email.Text) && user.Email.StartsWith(email.Text, StringComparison.InvariantCultureIgnoreCase) && this.maxViewCount < 10 && email.Text.Length >= email.Threshold)
            {
                this.maxViewCount++;
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }
        private void dgEmailAutoComplete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridCell ClickedCell = DataGridHelper.CellClicked(sender, e);

            if (ClickedCell != null)
            {
                DataGridRow clickedRow = VisualTreeHelpers.FindAncestor<DataGridRow>(ClickedCell);
                dgEmailAutoComplete.SelectedIndex = dgEmailAutoComplete.Items.IndexOf(clickedRow.Item);
                // The flag makes email_TextChanged skip refiltering when the chosen email is
                // written into the box.
                this.inhibitTextChange = true;
                this.email.Text = (this.dgEmailAutoComplete.SelectedItem as User).Email;

                this.dgEmailAutoComplete.Visibility = System.Windows.Visibility.Hidden;
                this.dgEmailAutoComplete.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        private void email_TextChanged(object sender, TextChangedEventArgs e)
        {
            cTextBox txtEmail = sender as cTextBox;
            if (!this.inhibitTextChange)
            {
                this.maxViewCount = 0;
                // Refresh reruns CollectionViewSource_Filter over every user, and that needs
                // maxViewCount at zero first.
                this.cvs.View.Refresh();
                // The grid is shown only when at least one user passed the filter.
                if ((this.cvs.View as ListCollectionView).Count > 0 && !string.IsNullOrEmpty(txtEmail.Text))
                {
                    this.dgEmailAutoComplete.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.dgEmailAutoComplete.Visibility = System.Windows.Visibility.Hidden;
                }
                // Selection is cleared so that the next Down key starts at the first suggestion.
                this.dgEmailAutoComplete.SelectedIndex = -1;
                txtEmail.TypedText = txtEmail.Text;
            }
            else
            {
                this.inhibitTextChange = false;
            }
        }
        private void email_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool isListBoxVisible = this.dgEmailAutoComplete.Visibility == System.Windows.Visibility.Visible;
            if ((e.Key == Key.Down || e.Key == Key.Up) && isListBoxVisible)
            {
                if (e.Key == Key.Down)
                {
                    // Down wraps from the last row to the first. With three rows at index 2, it
                    // goes to 0, and from -1 it also goes to 0.
                    if (dgEmailAutoComplete.Items.Count == dgEmailAutoComplete.SelectedIndex + 1)
                    {
                        dgEmailAutoComplete.SelectedIndex = 0;
                    }
                    else
                    {
                        dgEmailAutoComplete.SelectedIndex++;
                    }
                }
                else
                {
                    // Up from no selection jumps to the last row. Up from row 0 drops to -1, which
                    // leaves the email text unchanged.
                    if (dgEmailAutoComplete.SelectedIndex == -1)
                    {
                        dgEmailAutoComplete.SelectedIndex = dgEmailAutoComplete.Items.Count - 1;
                    }
                    else
                    {
                        dgEmailAutoComplete.SelectedIndex--;
                    }
                }

                if (dgEmailAutoComplete.SelectedIndex != -1)
                {
                    // Only a text change made here skips the suggestion refresh.
                    this.inhibitTextChange = true;
                    email.Text = (this.dgEmailAutoComplete.SelectedItem as User).Email;
                    // Puts the caret at the end of the filled-in email with nothing selected.
                    email.Select(email.Text.ToString().Length, 0);
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (isListBoxVisible)
                    this.dgEmailAutoComplete.Visibility = System.Windows.Visibility.Hidden;
                email.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (Key.Tab == e.Key)
            {
                e.Handled = true;
                if (isListBoxVisible)
                    this.dgEmailAutoComplete.Visibility = System.Windows.Visibility.Hidden;

                // Tab is handled by hand so focus still moves, backward when either Shift key is
                // down and forward otherwise.
                if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)
                         || Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                {
                    email.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    email.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            else if (Key.Up == e.Key || Key.Down == e.Key)
            {
                e.Handled = true;
                if (Key.Up == e.Key)
                {
                    email.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    email.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }
        #region Helper Methods
        private void loginHelper()
        {
            // The credential check scans the entries reached through the suggestion grid's item
            // source.
            ListCollectionView data = CollectionViewSource.GetDefaultView(dgEmailAutoComplete.ItemsSource) as ListCollectionView;
            bool isValidUser = false;
            foreach (User user in data)
            {
                // The email and password must match exactly, case included, unlike the
                // case-insensitive suggestion filter, and deleted users are always rejected.
                if (user.Email.Equals(email.Text, StringComparison.Ordinal) && user.Password.Equals(password.Password, StringComparison.Ordinal) && !user.IsDeleted)
                {
                    isValidUser = true;
                    break;
                }
            }
            if (isValidUser)
            {
                this.Hide();
                mainLauncherForm.Visibility = Visibility.Visible;
                mainLauncherForm.Show();
                // Making the launcher this window's owner ties the hidden login window to the
                // launcher's lifetime.
                this.Owner = mainLauncherForm;
            }
            else
            {
                // Deferred so the failure message appears after the current click or key handling
                // finishes.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBoxHelper.ShowOk(this, "Login failed.", MessageBoxType.Information);
                }));
            }
            if (isValidUser)
            {
                btnCancel.Focus();
            }
            else
            {
                // After a failed login, focus goes to the email box if it is empty and to the
                // password box otherwise.
                if (string.IsNullOrEmpty(email.Text))
                {
                    email.Focus();
                }
                else
                {
                    password.Focus();
                }
            }


        }
        #endregion
    }
}
