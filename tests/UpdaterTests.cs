/*
 * Runs the updater against the settings' service URL inside the test folder. The cases are a
 * refused finish-installation, a database download that only counts as installed once the remote
 * settings are saved, a missing file that stops a download, banners with no URLs, and a saved
 * refusal message.
 */
using System.IO;
using Privodex;
using Xunit;

namespace Privodex.Tests
{
    public class UpdaterTests : Install
    {
        [Fact]
        public void finishingTheInstallationShowsTheRefusalAndLeavesItIncomplete(){
            Updater updater = new Updater();
            UpdaterWindow window = new UpdaterWindow(updater, Updater.Operation.FINISH_INSTALATION);
            window.Show();
            window.txtUserId.Text = "1";
            window.txtCode.Text   = "abc";
            window.btnAceptar.PerformClick();
            // The button comes back on only through failed(), so this waits for the refusal to be
            // handled.
            waitFor(() => window.btnAceptar.Enabled);

            Assert.Same(window.txtLog, updater.txtLog);
            Assert.Contains("no son válidos", window.txtLog.Text);
            Assert.False(updater.IsInstallComplete());
            window.Close();
        }

        [Fact]
        public void downloadsTheDatabaseIntoPlaceAndKeepsTheSettings(){
            Updater updater = downloadDatabase("database.mdb");

            Assert.Equal("", updater.Error);
            Assert.True(File.Exists(folder + "\\database.mdb"));
            // No temporary download file may remain next to the database.
            Assert.False(File.Exists(folder + "\\database.mdb.tmp"));
            Assert.False(updater.IsInstallComplete());

            updater.SaveRemoteSettingsFile();
            Assert.True(updater.IsInstallComplete());
            updater.LoadLocalSettingsFile();
            Assert.Equal("", updater.Error);
            Assert.Equal(1, updater.localSettingsFile.database_version);
        }

        [Fact]
        public void aFileThatTheServiceDoesNotHaveStopsTheDownload(){
            Updater updater = new Updater();
            updater.remoteSettingsFile = new Updater.SettingsFile { splash_url = stubUrl("no_existe.jpg"), database_url = stubUrl("database.mdb") };
            updater.updateBanners  = true;
            updater.updateDatabase = true;
            bool called = false;
            updater.DownloadFilesAssets(() => called = true);
            waitFor(() => called);

            // The missing splash image must stop the chain before any database file appears.
            Assert.Contains("splash screen", updater.Error);
            Assert.False(File.Exists(folder + "\\database.mdb"));
        }

        [Fact]
        public void newBannersWithoutAnyUrlStillCallBack(){
            Updater updater = new Updater();
            updater.remoteSettingsFile = new Updater.SettingsFile();
            updater.updateBanners = true;
            bool called = false;
            updater.DownloadFilesAssets(() => called = true);
            // Passing means only that the callback arrived; otherwise waitFor fails the test after
            // 20 seconds.
            waitFor(() => called);
        }

        [Fact]
        public void savedSettingsWhoseMessageRefusesEndInError(){
            Updater updater = downloadDatabase("database.mdb");
            // A message other than the "OK" set by downloadDatabase is saved and comes back as
            // Error on load.
            updater.remoteSettingsFile.message = "Licencia vencida";
            updater.SaveRemoteSettingsFile();

            updater.LoadLocalSettingsFile();
            Assert.Equal("Licencia vencida", updater.Error);
        }
    }
}
