/*
 * Builds the machine identifier on the first call and keeps it in a static field for the rest of
 * the process. The inputs are joined with '|' and hashed with SHA-256. Only the first eight bytes
 * of the hash are kept, as sixteen hex digits in four groups of four.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Teltebex.PalSist.Data.DataAccess
{
    /// <summary>
    /// Identifies this machine for the licence files: a hash of the machine name, the processor
    /// count and the first physical network address, as "XXXX-XXXX-XXXX-XXXX".
    /// </summary>
    public static class FingerPrint
    {
        private static string fingerPrint;

        public static string Value()
        {
            if (fingerPrint == null)
            {
                // Takes the alphabetically first non-empty physical address among the non-loopback
                // interfaces, so the choice does not depend on the order of enumeration; with
                // none, an empty string is used.
                string mac = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(a => !String.IsNullOrEmpty(a))
                    .OrderBy(a => a)
                    .FirstOrDefault() ?? String.Empty;
                string machine = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + mac;

                using (SHA256 sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(machine));
                    // BitConverter gives uppercase pairs such as "AB-CD"; removing the dashes
                    // leaves 16 hex digits from the first 8 bytes.
                    string hex = BitConverter.ToString(hash, 0, 8).Replace("-", String.Empty);
                    // Cuts those digits at 0, 4, 8 and 12 and joins the four groups with dashes.
                    fingerPrint = String.Join("-", Enumerable.Range(0, 4).Select(i => hex.Substring(i * 4, 4)));
                }
            }
            return fingerPrint;
        }
    }
}
