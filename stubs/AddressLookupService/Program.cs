// STAND-IN: starts the address look-up server (see AddressLookupServer.cs).
// Usage: AddressLookupService prefix address-file credit key [key ...]
// e.g.   AddressLookupService http://127.0.0.1:8090/ addresses.csv 1000 MY-PREMISES-KEY MY-STREET-KEY
using System;
using System.Linq;

namespace AddressLookupService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new AddressLookupServer(args[0], args[1], args.Skip(3), int.Parse(args[2])))
            {
                server.Start();
                Console.WriteLine("Address look-up stand-in on " + args[0] + "; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
