/*
 * Starts the programmer window on an STA thread, with visual styles turned on first.
 */
using System;
using System.Windows.Forms;

namespace Obsaro.FPGAProgrammer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FPGAProgrammerForm());
        }
    }
}
