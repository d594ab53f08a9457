using System;
using System.Windows.Forms;

namespace FIUReporting
{
    static class Program
    {
        //The main entry point of the program: opens the main window
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmCreateXml());
        }
    }
}
