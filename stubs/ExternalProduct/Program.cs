// Stand-in for the external products that RenteTix sends its layers to (EtSurfaceWin.exe,
// EtGeoWizardsWin.exe, DummyExtAppWinForms.exe are all this program): it writes the command line
// it received to standard output and to received.txt beside itself.
using System;
using System.IO;
using Microsoft.Win32;

namespace ExternalProduct
{
    internal static class Program
    {
        /// <summary>
        /// "--register NAME" records this program's folder as the InstallPath of the product whose
        /// configuration path is NAME (e.g. ETSurface), in the current user's key that RenteTix reads.
        /// </summary>
        private static int Main(string[] args)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            if (args.Length == 2 && args[0] == "--register")
            {
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\PrivaLinTechniques\" + args[1]))
                    key.SetValue("InstallPath", folder);
                Console.WriteLine("Registered " + args[1] + " at " + folder);
                return 0;
            }

            var received = string.Join(" ", args);
            Console.WriteLine(received);
            File.WriteAllText(Path.Combine(folder, "received.txt"), received);
            return 0;
        }
    }
}
