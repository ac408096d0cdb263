/*
 * Collects a user id and code, then drives the updater through a chain of callbacks: fetch the
 * remote settings, pick which assets to download, download them, register the install on a first
 * installation, and save settings before closing. Each step begins with failed(), which ends the
 * chain when updater.Error is set, logs the error and re-enables the button for another try. In
 * update mode the boxes start with the saved id and code, so local settings must be loaded first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Privodex
{
    public class UpdaterWindow : Form
    {
        Updater           updater;
        Updater.Operation operation;

        public TextBox txtUserId  = new TextBox();
        public TextBox txtCode    = new TextBox();
        public Button  btnAceptar = new Button();
        public TextBox txtLog     = new TextBox();

        public UpdaterWindow(Updater updater, Updater.Operation operation)
        {
            this.updater        = updater;
            this.operation      = operation;
            // The updater writes its own progress into this same box.
            this.updater.txtLog = txtLog;

            Text       = operation == Updater.Operation.UPDATE ? "Actualizar" : "Finalizar la instalación";
            ClientSize = new Size(420, 300);

            Controls.Add(new Label { Text = "Usuario:", Location = new Point(10, 13), AutoSize = true });
            Controls.Add(new Label { Text = "Código:",  Location = new Point(10, 43), AutoSize = true });
            txtUserId.SetBounds(80, 10, 200, 20);
            txtCode.SetBounds(80, 40, 200, 20);
            btnAceptar.Text = "Aceptar";
            btnAceptar.SetBounds(300, 38, 100, 24);
            btnAceptar.Click += new EventHandler(Aceptar_Click);
            txtLog.Multiline  = true;
            txtLog.ReadOnly   = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            txtLog.SetBounds(10, 75, 400, 215);
            Controls.AddRange(new Control[] { txtUserId, txtCode, btnAceptar, txtLog });
            AcceptButton = btnAceptar;

            if(operation == Updater.Operation.UPDATE){
                txtUserId.Text = updater.localSettingsFile.local_user_id;
                txtCode.Text   = updater.localSettingsFile.local_user_code;
            }
        }

        void log(string s){
            txtLog.AppendText(s + Environment.NewLine);
        }

        // Any Error stops the steps; the user may try again.
        bool failed(){
            if(string.IsNullOrEmpty(updater.Error)) return false;
            log(updater.Error);
            btnAceptar.Enabled = true;
            return true;
        }

        bool anyUpdate(){
            return updater.updateBanners || updater.updateDatabase || updater.updateProgram;
        }

        private void Aceptar_Click(object sender, EventArgs e){
            btnAceptar.Enabled = false;
            updater.userId = txtUserId.Text;
            updater.code   = txtCode.Text;
            log("Descargando la configuración...");
            updater.DownloadSettingsFile(SettingsFileDownloaded);
        }

        private object SettingsFileDownloaded(){
            if(failed()) return null;

            Updater.SettingsFile remote = updater.remoteSettingsFile;
            if(operation == Updater.Operation.FINISH_INSTALATION){
                // A first installation always fetches banners and database; updateProgram keeps
                // whatever value the updater already had.
                updater.updateBanners  = true;
                updater.updateDatabase = true;
            }else{
                // Only newer remote versions trigger downloads: with local database version 3 and
                // remote 4, updateDatabase becomes true, while equal banner versions leave
                // updateBanners false.
                updater.updateBanners  = remote.banners_version  > updater.localSettingsFile.banners_version;
                updater.updateDatabase = remote.database_version > updater.localSettingsFile.database_version;
                // The program version is compared with the number compiled in, not with the local
                // settings file.
                updater.updateProgram  = remote.program_version  > Settings.INTERNAL_ENGINE_VERSION;
            }

            if(anyUpdate()){
                log("Descargando los archivos...");
                updater.DownloadFilesAssets(FilesAssetsDownloaded);
            }else{
                // With nothing to fetch, the next step is called directly, on the same thread.
                FilesAssetsDownloaded();
            }
            return null;
        }

        private object FilesAssetsDownloaded(){
            if(failed()) return null;

            if(operation == Updater.Operation.FINISH_INSTALATION){
                log("Registrando la instalación...");
                updater.RegisterInstallTime(SaveRemoteSettings);
            }else if(anyUpdate()){
                SaveRemoteSettings();
            }else{
                // With no new files, only the validation date in the local settings is refreshed,
                // and the remote settings stay unsaved.
                updater.localSettingsFile.local_last_validation_date = DateTime.Now;
                updater.SaveLocalSettingsFile();
                finish();
            }
            return null;
        }

        private object SaveRemoteSettings(){
            if(failed()) return null;

            // The remote settings are saved with the entered id and code, so the next update
            // dialog can prefill them.
            updater.remoteSettingsFile.local_user_id              = updater.userId;
            updater.remoteSettingsFile.local_user_code            = updater.code;
            updater.remoteSettingsFile.local_last_validation_date = DateTime.Now;
            updater.SaveRemoteSettingsFile();
            finish();
            return null;
        }

        void finish(){
            // Error is checked once more, so any Error left by the save keeps the window open with
            // the button enabled.
            if(failed()) return;
            log("Listo.");
            Close();
        }
    }
}
