using System;
using System.Net;
using System.Net.Sockets;

namespace Teltebex.PalSist.Data.DataAccess
{
    /// <summary>
    /// Reads the time from an internet time server (SNTP), so the trial period does not follow the
    /// machine's own clock. When the server can't be reached it throws, as its caller expects.
    /// </summary>
    public static class NetworkTime
    {
        public static string TimeServer = "time.windows.com";

        public static DateTime GetNetworkDateTime()
        {
            // Mode 3 (client), version 3.
            byte[] ntpData = new byte[48];
            ntpData[0] = 0x1B;

            IPAddress[] addresses = Dns.GetHostEntry(TimeServer).AddressList;
            IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);

            using (Socket socket = new Socket(ipEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = 3000;
                socket.Connect(ipEndPoint);
                socket.Send(ntpData);
                socket.Receive(ntpData);
            }

            // The transmit time stamp: seconds and fraction since 1900, big-endian, at byte 40.
            ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
            ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];
            ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

            DateTime networkDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)milliseconds);
            return networkDateTime.ToLocalTime();
        }
    }
}
