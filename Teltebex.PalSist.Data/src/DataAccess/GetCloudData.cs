/*
 * Works out licence state from the local registry and a remote FTP server, and leaves the results
 * in static properties that other code reads. ReadUserModules first loads the registered user from
 * the registry. It then downloads a per-machine module file whose name joins the registry entry,
 * user and machine fingerprint, and reads module flags from it. FTPwithinTrial reads only the
 * timestamp of a trial file to count remaining trial days. LicenceCheckEnabled checks whether the
 * server answers at all. All state is shared and static, and FTPwithinTrial needs RegUser already
 * set, as ReadUserModules does.
 */
using System;

namespace Teltebex.PalSist.Data.DataAccess
{
    using System.Linq;
    using System.Net;
    using System.IO;
    using System.Net.NetworkInformation;

    using Microsoft.Win32;

    using Teltebex.PalSist.Business.Model;

    public class GetCloudData
    {
        public static string RegUser { get; set; }
        /// <summary>
        /// Calls FingerPrint.Value() on every read rather than caching the result.
        /// </summary>
        public static string ComputerFingerPrint
        {
            get
            {
                return FingerPrint.Value();
            }
        }
        public static string DatabaseName { get; set; }
        public static bool TrialLicenceFileFound { get; set; }
        public static int TrialDaysRemaining { get; set; }
        /// <summary>
        /// Defaults hold until a method below runs: the check counts as enabled and the licence as
        /// unpaid.
        /// </summary>
        public static bool LicenceCheckIsEnabled = true;
        public static bool PaidLicence = false;
        public static bool LoginUserModule = false;

        /// <summary>
        /// Win32 call that returns true when the system reports an internet connection; the flags
        /// it writes to Description are not used here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll")]
        extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        public static void ReadUserModules(string regEntry)
        {
            // Read Installed modules
            getUserFromRegistry(regEntry);

            int Desc;

            if (InternetGetConnectedState(out Desc, 0))
            {
                // When connected but no user is registered, nothing is changed, so PaidLicence
                // keeps whatever value it already had.
                if (!string.IsNullOrEmpty(RegUser)) // If registered then look for User modules
                {
                    FtpWebResponse response = null;

                    FtpWebRequest request;

                    // Example: regEntry "PalSist", RegUser "u@h" and fingerprint "F1" give the
                    // file name "palsist_u_h_F1_p.html" at the server root.
                    string CloudFile = @"ftp://203.0.113.10/" + regEntry.ToLower() + @"_" + RegUser.Replace('@', '_') + @"_" + ComputerFingerPrint + "_p.html";

                    try
                    {
                        request = (FtpWebRequest)WebRequest.Create(new Uri(CloudFile));

                        PasswordService passwordService = new PasswordService();

                        passwordService.EncryptedPassword = "<encrypted-password>";
                       
                        request.Credentials = new NetworkCredential("users@licensing.example", passwordService.DecryptWithByteArray());
                        request.Method = WebRequestMethods.Ftp.DownloadFile;
                        request.Timeout = 5000;  // only wait 5 seconds for approx 1k of data

                        using (StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream()))
                        {
                            string line;

                            // Reads until end of stream or the "End Of Modules" marker. The
                            // else-if lets one line set only one value. "Database Name = Foo"
                            // stores "Foo", the trimmed text after the last '='.
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (line.Contains("Login User Module"))
                                {
                                    LoginUserModule = true;
                                }
                                else if (line.Contains("Database Name"))
                                {
                                    DatabaseName = line.Split('=').Last().Trim();
                                }

                                if (line.Contains("End Of Modules"))
                                {
                                    break;
                                }
                            }
                        }

                        // Reached only when the download and the read both succeed; the file's
                        // presence alone makes the licence paid, even if it names no modules.
                        PaidLicence = true;
                    }
                    catch
                    {
                        // Any failure, such as a missing file, a timeout or refused credentials,
                        // also records whether the server itself is reachable before the licence
                        // is marked unpaid.
                        LicenceCheckEnabled();

                        PaidLicence = false;
                    }

                    finally
                    {
                        if (response != null)
                        {
                            response.Close();
                        }
                    }
                }
            }
            else
            {
                PaidLicence = false;
            }
        }

        /// <summary>
        /// Reads the Email value under HKLM\SOFTWARE\&lt;regEntry&gt;, using the Wow6432Node branch
        /// on 64-bit systems. A missing key leaves RegUser empty. An existing key without Email
        /// yields the default "Not Exist", which is non-empty. Any exception leaves RegUser
        /// unchanged.
        /// </summary>
        private static void getUserFromRegistry(string regEntry)
        {
            // Read Local Registry for user
            object value = null;

            string sSubKey = string.Empty;

            try
            {
                if (OperatingSystemVersion.Is64Bit())
                {
                    RegistryKey sk1 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\" + regEntry);

                    if (sk1 != null)
                    {
                        sSubKey = sk1.Name;
                    }
                }
                else
                {
                    RegistryKey sk1 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + regEntry);

                    if (sk1 != null)
                    {
                        sSubKey = sk1.Name;
                    }
                }

                if(!string.IsNullOrEmpty(sSubKey))
                {
                    value = Registry.GetValue(sSubKey, @"Email", "Not Exist");
                }

                if (value == null)
                {
                    RegUser = string.Empty;
                }
                else
                {
                    RegUser = value.ToString();
                }
            }
            catch
            {
                // Do nothing
            }
        }

        public static void FTPwithinTrial()
        {
            FtpWebResponse response = null;

            FtpWebRequest request;

            // Both results are reset first, so any failure reads as no trial file and zero days.
            TrialLicenceFileFound = false;

            // Just to get the trial file - No errors
            string cloudFile = @"ftp://203.0.113.10/" + "palsist" + @"_" + RegUser.Replace('@', '_') + @"_" + ComputerFingerPrint + @".html";

            TrialDaysRemaining = 0;

            try
                {
                    request = (FtpWebRequest)WebRequest.Create(new Uri(cloudFile));

                    PasswordService passwordService = new PasswordService();

                    passwordService.EncryptedPassword = @"<encrypted-password>";

                    request.Credentials = new NetworkCredential(@"users@licensing.example", passwordService.DecryptWithByteArray());
                    // Fetches only the file's last-modified time, not its contents.
                    request.Method = WebRequestMethods.Ftp.GetDateTimestamp;

                    request.Timeout = 5000;  // only wait 5 seconds

                    response = (FtpWebResponse)request.GetResponse();

                    // Trial Period
                    TrialDaysRemaining = 30 - NetworkTime.GetNetworkDateTime().Subtract(response.LastModified).Days;

                    TrialLicenceFileFound = true;
                }
                catch
                {
                    TrialLicenceFileFound = false;
                }

                finally
                {
                    if (response != null)
                    {
                        response.Close();
                    }
                }
        }

        public static void LicenceCheckEnabled()
        {
            try
            {
                // Any response to the HEAD request counts as enabled; an error status, a timeout
                // after 5 seconds or no network throws and counts as disabled.
                WebRequest Webrequest = WebRequest.Create("http://203.0.113.10/");
                Webrequest.Timeout = 5000;
                Webrequest.Method = "HEAD";
                Webrequest.GetResponse();

                LicenceCheckIsEnabled = true;
            }
            catch
            {
                LicenceCheckIsEnabled = false;
            }
        }
    }
}
