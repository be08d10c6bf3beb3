/*
 * Runs the FSXAP form as the application's main window.
 */
using System;
using System.Windows.Forms;

namespace FSXAP_DriverUI
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FSXAP());
        }
    }
}
