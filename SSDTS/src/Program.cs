/*
 * Entry point: runs frmMain on a single-threaded apartment thread, as Windows Forms requires.
 */
using System;
using System.Windows.Forms;
namespace SSDTS
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
