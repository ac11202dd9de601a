using System;
using System.Windows;
using System.Windows.Threading;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.Data.DataAccess;
using Teltebex.PalSist.UI.PalSist.Forms;
using Teltebex.PalSist.UI.PalSist.Properties;

namespace Teltebex.PalSist.UI.PalSist
{
    /// <summary>
    /// The start: splash, the database server the user chose, the licensed modules, the company,
    /// then the launcher, behind the login when the login module is on.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The company's details, read once at the start.
        /// </summary>
        public static Company Company { get; set; }

        /// <summary>
        /// The launcher skips the licence check when set; nothing in this program sets it.
        /// </summary>
        public static bool ExcludeLicenceCheck { get; set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SplashForm splash = null;
            if (Settings.Default.ShowSplashScreen)
            {
                splash = new SplashForm();
                splash.Show();
            }

            if (!string.IsNullOrEmpty(Settings.Default.ServerName))
                CustomConnectionFactory.ServerName = Settings.Default.ServerName;

            GetCloudData.ReadUserModules("PalSist");

            // The launcher is the main window before any warning box, so closing that box does
            // not end the program.
            var mainLauncherForm = new MainLauncherForm();
            MainWindow = mainLauncherForm;

            try
            {
                Company = new CompanyService(true).GetCompany();
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowOk(null, "The database cannot be read." +
                                              Environment.NewLine + Environment.NewLine + ex.Message, MessageBoxType.Warning);
                // The login reads its users from the same database, so it has nothing to show.
                if (Settings.Default.UserLoginModule && GetCloudData.LoginUserModule)
                {
                    Shutdown();
                    return;
                }
            }

            if (splash != null)
                splash.Close();

            if (Settings.Default.UserLoginModule && GetCloudData.LoginUserModule)
            {
                mainLauncherForm.Visibility = Visibility.Hidden;
                new LoginForm(mainLauncherForm).Show();
            }
            else
            {
                mainLauncherForm.Show();
            }
        }

        /// <summary>
        /// An error nothing else caught is mailed to support and shown.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                ErrorEmail.SendError(e.Exception);
            }
            catch (Exception)
            {
                // The report could not be sent; the error is still shown below.
            }
            MessageBoxHelper.ShowOk(MainWindow != null && MainWindow.IsVisible ? MainWindow : null, e.Exception.Message, MessageBoxType.Warning);
            e.Handled = true;
        }
    }
}
