/*
 * Starts the program by running the new-project dialog as its main window.
 */
using System;
using System.Windows.Forms;

namespace MyWorkTimer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmNewProjDialog());
        }
    }
}
