/*
 * Starts the Windows Forms message loop on one simulator form, picked by the first command-line
 * argument.
 */
using System;
using System.Windows.Forms;

namespace CSharpExample
{
    static class Program
    {
        /// <summary>
        /// Opens the form named by the argument: HeadlessSimulator (the default),
        /// HealthpointSimulator or MedicareEasyclaimSimulator.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Both setup calls must run before any form is created, because the text-rendering
            // default cannot change once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // No argument gives an empty string, which falls to the default; matching is
            // case-sensitive.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "HealthpointSimulator":
                    Application.Run(new HealthpointSimulator());
                    break;
                case "MedicareEasyclaimSimulator":
                    Application.Run(new MedicareEasyclaimSimulator());
                    break;
                default:
                    Application.Run(new HeadlessSimulator());
                    break;
            }
        }
    }
}
