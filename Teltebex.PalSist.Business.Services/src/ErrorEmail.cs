/*
 * Builds a plain-text error report from an exception and mails it over SMTP to a fixed support
 * address. The body holds the exception message, up to two inner messages, the stack trace, the
 * host name and its local IP list, the public address from NetworkAddress.GetInternetAddress, the
 * executing assembly's version, the user, the machine name and the OS version. The SMTP password
 * comes from setting PasswordService.EncryptedPassword and then calling DecryptWithByteArray, so
 * the property must be assigned before the decrypt call.
 */
using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.Business.Services
{
    public static class ErrorEmail
    {
        public static string errorMessage;
        /// <summary>
        /// Failures while building or sending the report are not swallowed. They reach the caller
        /// as a new exception whose message holds the failure's own message plus up to two inner
        /// ones, with the failure itself as its inner exception.
        /// </summary>
        public static void SendError(Exception exception)
        {

            try
            {
                MailMessage message = new MailMessage();
                SmtpClient smtpClient = new SmtpClient();

                message.From = new MailAddress("errors@mail.example", "PalSist Error");

                message.To.Add(new MailAddress("palsist-errors@mail.example", "Support Team"));

                message.Subject = "Error Message";
                message.IsBodyHtml = false;
                string errormessage=null;
                errormessage = errormessage + "PalSist Error - Occurred on " + DateTime.Now.ToLongDateString() + " @ " + DateTime.Now.ToLongTimeString() + Environment.NewLine + Environment.NewLine;
                // The outer message is appended with no separator, so the first inner message
                // follows it on the same line.
                errormessage +=exception.Message;
                if (exception.InnerException != null)
                {
                    errormessage = errormessage + exception.InnerException.Message + Environment.NewLine + Environment.NewLine;
                    if (exception.InnerException.InnerException != null)
                    {
                        errormessage = errormessage + (exception.InnerException.InnerException.Message + Environment.NewLine);
                    }
                }

                // StackTrace is null for an exception that was never thrown, and concatenating
                // null adds nothing, so only the newline is added.
                errormessage = errormessage + (Environment.NewLine + exception.StackTrace);

                string hostName = System.Net.Dns.GetHostName();
                errormessage += Environment.NewLine + string.Format("Local Machine's Host Name: " + hostName);

                // Then using host name, get the IP address list..
                IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(hostName);
                IPAddress[] addresses = ipEntry.AddressList;

                // Addresses are numbered from zero, so two addresses give the lines "IP Address 0:
                // ..." and "IP Address 1: ...".
                for (int i = 0; i < addresses.Length; i++)
                {
                    errormessage = errormessage + Environment.NewLine + string.Format("IP Address {0}: {1} ", i, addresses[i].ToString());
                }
                // GetInternetAddress returns an empty string on any failure, so this line can end
                // right after the colon.
                errormessage = errormessage + Environment.NewLine + string.Format("Internet Address: {0}", NetworkAddress.GetInternetAddress());

                System.Version version;
                version = Assembly.GetExecutingAssembly().GetName().Version;

                errormessage = errormessage + Environment.NewLine + string.Format("Version: v{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);

                errormessage = errormessage + Environment.NewLine + string.Format("Current Logged UserName: " + Environment.UserName);

                errormessage = errormessage + Environment.NewLine + string.Format("Local Machine Name: " + Environment.MachineName);

                errormessage = errormessage + Environment.NewLine + string.Format("OS Version: " + Environment.OSVersion.VersionString);

                //add the errormessage content to the emailbody
                message.Body = errormessage;

                // With EnableSsl set before Send, SmtpClient upgrades the port 587 connection with
                // STARTTLS before it authenticates.
                smtpClient.Host = "smtp.gmail.com";
                smtpClient.Port = 587;

                PasswordService myencrypt = new PasswordService();
                myencrypt.EncryptedPassword = "ENCRYPTED_PASSWORD_PLACEHOLDER";
                smtpClient.Credentials = new System.Net.NetworkCredential("smtp-user@mail.example", myencrypt.DecryptWithByteArray());

                smtpClient.EnableSsl = true;

                smtpClient.Send(message);
            }
            catch (Exception ex)
            {
                // This repeats the same two-level walk over inner exceptions that the report body
                // uses, so the rethrown message has the same layout.
                string errormessage = null;
                errormessage += ex.Message;
                if (ex.InnerException != null)
                {
                    errormessage = errormessage + ex.InnerException.Message + Environment.NewLine + Environment.NewLine;
                    if (ex.InnerException.InnerException != null)
                    {
                        errormessage = errormessage + ex.InnerException.InnerException.Message + Environment.NewLine;
                    }
                }
                // A caller that sends a report from inside its own error handler receives this
                // second exception whenever DNS, decryption or sending fails.
                throw new NotImplementedException(errormessage, ex);
            }
        }
    }

}
