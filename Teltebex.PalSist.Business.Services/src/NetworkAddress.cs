/*
 * Finds the machine's public IP address by fetching a remote IP-check page and cutting the address
 * out of its text, and returns an empty string on any failure.
 */
using System;
using System.IO;
using System.Net;

namespace Teltebex.PalSist.Business.Services
{
    public static class NetworkAddress
    {
        public static string GetInternetAddress()
        {
            string url = "http://checkip.dyndns.org";
            string ip = string.Empty;

            try
            {
                WebRequest request = WebRequest.Create(url);
                using (WebResponse webResponse = request.GetResponse())
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    string response = reader.ReadToEnd().Trim();
                    string[] parts = response.Split(':');
                    string afterColon = parts[1].Substring(1);
                    string[] ipParts = afterColon.Split('<');
                    ip = ipParts[0];
                }
            }
            catch
            {
            }
            return ip;
        }
    }
}
