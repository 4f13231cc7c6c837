using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MinoTia.Security.ResourceSecurityProperties;

namespace Example
{
    /// <summary>
    /// Opens the security properties dialog for the resources named on the command line, as
    /// "type root extension" triples; several triples use the list overload.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0 || args.Length % 3 != 0)
            {
                Console.Error.WriteLine("usage: Example.exe TYPE ROOT EXTENSION [TYPE ROOT EXTENSION ...]");
                return 2;
            }

            Application.EnableVisualStyles();
            SecurityProperties securityProperties = new SecurityProperties();

            if (args.Length == 3)
            {
                securityProperties.Show(args[0], args[1], args[2]);
                return 0;
            }

            List<string> types = new List<string>(), roots = new List<string>(), extensions = new List<string>();
            for (int i = 0; i < args.Length; i += 3)
            {
                types.Add(args[i]);
                roots.Add(args[i + 1]);
                extensions.Add(args[i + 2]);
            }
            securityProperties.Show(types, roots, extensions);
            return 0;
        }
    }
}
