/*
 * Runs the finish-installation dialog when installation is incomplete and quits if it stays
 * incomplete. Then it loads local settings, shows any error and quits; otherwise it initializes
 * Interacciones before opening the main window.
 */
using System;
using System.Windows.Forms;

namespace Privodex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            Updater updater = new Updater();
            if(!updater.IsInstallComplete()){
                Application.Run(new UpdaterWindow(updater, Updater.Operation.FINISH_INSTALATION));
                if(!updater.IsInstallComplete()) return;
            }

            updater.LoadLocalSettingsFile();
            if(updater.Error != ""){
                MessageBox.Show(updater.Error);
                return;
            }

            Interacciones.Init();
            Application.Run(new MainWindow(updater));
        }
    }
}
