// Stand-in for the device's CAB installer \Windows\wceload.exe (a program of the Windows CE host,
// not of this project). It installs nothing: it takes about a second, as an install does, and
// exits 0 for a package that starts with a cabinet header ("MSCF"), else 1.
// Called as: wceload.exe [/delete N] [/noui] "<path of the .cab file>"
using System;
using System.IO;
using System.Threading;

namespace WceLoad
{
    static class Program
    {
        static int Main(string[] args)
        {
            // The package is the last argument (on this machine its path starts with "/" too).
            string package = args.Length > 0 ? args[args.Length - 1] : "";

            Thread.Sleep(1000);

            byte[] header = new byte[4];
            try
            {
                using (FileStream cab = File.OpenRead(package))
                {
                    if (cab.Read(header, 0, 4) == 4 && System.Text.Encoding.ASCII.GetString(header) == "MSCF")
                    {
                        Console.WriteLine("wceload: installed " + package);
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("wceload: " + e.Message);
                return 1;
            }
            Console.Error.WriteLine("wceload: not a cabinet file: " + package);
            return 1;
        }
    }
}
