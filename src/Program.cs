/*
 * Runs the upgrade form on the first command-line argument, a cab file path.
 */
using System;
using System.Windows.Forms;

namespace ZaltaLio
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new FormZenvotia(args[0]));
        }
    }
}
