/*
 * Gives each test a throwaway application data folder, plus helpers for waiting on asynchronous
 * callbacks and for downloading a database through the updater. Tests run one at a time because
 * the folder is chosen through a process-wide environment variable.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Privodex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Privodex.Tests
{
    // Each test runs in a temporary ApplicationData (Mono takes it from XDG_CONFIG_HOME).
    public class Install : IDisposable
    {
        public readonly string appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
        public readonly string folder;

        public Install(){
            Directory.CreateDirectory(appData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            // Built with the same string as DB.connect, so the checks here name the file the app
            // writes.
            folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privodex.Net";
        }

        public void Dispose(){
            Directory.Delete(appData, true);
        }

        public static string stubUrl(string file){
            // Uses relative resolution: a service URL ending in "/svc/" gives
            // ".../svc/database.mdb", while one ending in "/svc" gives ".../database.mdb".
            return new Uri(new Uri(Settings.UPDATE_SERVICE_URL), file).ToString();
        }

        public static void waitFor(Func<bool> done){
            DateTime limit = DateTime.Now.AddSeconds(20);
            while(!done() && DateTime.Now < limit){
                // Pumping messages lets completion callbacks posted to this thread run; done() is
                // tested once more after the loop, so success right at the deadline still passes.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done(), "timed out");
        }

        // Behind the licence check: the test sets the settings file that the stand-in refuses to give.
        public static Updater downloadDatabase(string databaseFile){
            Updater updater = new Updater();
            updater.remoteSettingsFile = new Updater.SettingsFile { message = "OK", database_url = stubUrl(databaseFile), database_version = 1 };
            updater.updateDatabase = true;
            bool called = false;
            // The settings are left unsaved, so each caller decides whether to call
            // SaveRemoteSettingsFile.
            updater.DownloadFilesAssets(() => called = true);
            waitFor(() => called);
            return updater;
        }
    }
}
