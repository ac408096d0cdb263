/*
 * Runs install and update steps against a remote service: it registers the install, fetches a JSON
 * settings document, downloads the files that document points to, and keeps settings in
 * settings.txt under the user's application-data folder. Network steps run on BackgroundWorker
 * threads and then call a callback supplied by the caller. That callback fires whether or not the
 * step succeeded, so callers must check Error. DownloadSettingsFile has to finish before
 * DownloadFilesAssets, which reads its URLs from remoteSettingsFile and uses the update flags set
 * by the caller. Downloads are written under .tmp names and renamed once each file finishes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Net;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Privodex
{
    public class Updater
    {

        public enum Operation { FINISH_INSTALATION, UPDATE, NOT_SPECIFIED };

		              

        /// <summary>
        /// Holds the last failure message. The load, save and download methods reset it to empty
        /// when they start, so an empty value seen in a callback means that step recorded no error.
        /// </summary>
        string error;
        public string Error {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Filled by DownloadSettingsFile from the service reply. It is the source of the download
        /// URLs and the object that SaveRemoteSettingsFile writes.
        /// </summary>
        public SettingsFile remoteSettingsFile = null;
        /// <summary>
        /// Filled by LoadLocalSettingsFile from settings.txt and written back by
        /// SaveLocalSettingsFile.
        /// </summary>
        public SettingsFile localSettingsFile = null;
        public FileDownloader fileDownloader = new FileDownloader();

        /// <summary>
        /// Sent in the query string of both the registration request and the settings request.
        /// </summary>
        public string userId = null;
        public string code = null;
        public TextBox txtLog = null;

        /// <summary>
        /// Each completion callback is stored by the method that starts its operation; its return
        /// value is ignored.
        /// </summary>
        Func<object> RegisterInstallTimeCallback, DownloadSettingsFileCallback, DownloadFilesAssetsCallback;


        /// <summary>
        /// Set by the caller before DownloadFilesAssets to choose which groups of files are
        /// fetched.
        /// </summary>
        public bool updateBanners = false;
        public bool updateDatabase = false;
        public bool updateProgram = false;

        

        /// <summary>
        /// Subscribes to the downloader's events once, so every DownloadFilesAssets run reports
        /// through the same handlers.
        /// </summary>
        public Updater()
        {
            
            this.fileDownloader.DownloadComplete += new FileDownloader.DownloadCompleteHandler(AssetFilesDownloadComplete);
            this.fileDownloader.DownloadFailed   += new FileDownloader.DownloadFailedHandler(AssetFilesDownloadFailed);
            this.fileDownloader.DownloadFileComplete += new FileDownloader.DownloadFileCompleteHandler(DownloadFileComplete);
        }


        /// <summary>
        /// Treats the existence of settings.txt as proof that installation finished; both save
        /// methods create this file.
        /// </summary>
        public bool IsInstallComplete()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privodex.Net";
            return File.Exists(folder + "\\settings.txt");
        }

        /// <summary>
        /// Reads and deserializes settings.txt. A message other than "OK" is copied into Error. Any
        /// exception, including a missing file, is caught and reported through Error instead of
        /// being thrown.
        /// </summary>
        public void LoadLocalSettingsFile()
        {
            this.Error = "";
            try{
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privodex.Net";
                StreamReader sr = new StreamReader(folder + "\\settings.txt");
                string data = sr.ReadToEnd();
                sr.Close(); 
                this.localSettingsFile = JsonConvert.DeserializeObject<SettingsFile>(data);

                if(this.localSettingsFile.message != "OK"){
                    this.Error = this.localSettingsFile.message;
                }
            }catch(Exception ex){
                this.Error = "No se ha podido descargar los pasos de instalación. Es necesario contar con una conexión a Internet para finalizar la instalación de Privodex. " + ex.Message;
            }
        }

		
		
		/// <summary>
		/// Runs the registration request on a background thread. When started from a Windows Forms
		/// UI thread, the completion handler runs back on that thread.
		/// </summary>
		public void RegisterInstallTime(Func<object> callback){
			
			this.Error = "";
			this.RegisterInstallTimeCallback = callback;
			
			BackgroundWorker bwUpdateManager  = new BackgroundWorker();			
			bwUpdateManager.DoWork             += new DoWorkEventHandler(BWRegisterInstallTime_Start);
			bwUpdateManager.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BWRegisterInstallTime_Completed);
			bwUpdateManager.RunWorkerAsync();
		}

		/// <summary>
		/// Any reply body other than exactly "OK" counts as a failure. The reply or the exception
		/// is placed in e.Result, but the completion handler does not pass it on.
		/// </summary>
		private void BWRegisterInstallTime_Start(object sender, DoWorkEventArgs e){
			try{

				string url = Settings.REGISTER_INSTALL_TIME_URL + "?userId=" + this.userId + "&code=" + this.code;
				HttpWebRequest  updateRequest  = (HttpWebRequest)WebRequest.Create(url);  
				HttpWebResponse updateResponse = (HttpWebResponse)updateRequest.GetResponse();  
				StreamReader sr       = new StreamReader(updateResponse.GetResponseStream());  
				string       response = sr.ReadToEnd();
				sr.Close();
				updateResponse.Close();

				e.Result = response;
				if(response != "OK"){
					this.Error =  "No se ha podido registrar la intalación. Por favor intentelo mas tarde. ";
				}

			}catch(Exception ex){
				this.Error    =  "No se ha podido registrar la intalación. Por favor intentelo mas tarde. " + ex.Message;
				e.Result      = ex;
			}
			
		}

		/// <summary>
		/// Runs on success and failure alike; the callback must read Error to tell them apart.
		/// </summary>
		private void BWRegisterInstallTime_Completed(object sender, RunWorkerCompletedEventArgs e){
			this.RegisterInstallTimeCallback();
		}



		public void DownloadSettingsFile(Func<object> callback)
        {			
			this.Error = "";
			this.DownloadSettingsFileCallback = callback;
			
			BackgroundWorker bwUpdateManager  = new BackgroundWorker();			
			bwUpdateManager.DoWork             += new DoWorkEventHandler (BWRequestSettingsFile_Start);
			bwUpdateManager.RunWorkerCompleted += new RunWorkerCompletedEventHandler (BWRequestSettingsFile_Completed);
			bwUpdateManager.RunWorkerAsync();
        }

        /// <summary>
        /// Sends the user id, code and engine version. The JSON reply replaces remoteSettingsFile.
        /// A message other than "OK" goes into Error, but the parsed object is still kept.
        /// </summary>
        private void BWRequestSettingsFile_Start(object sender, DoWorkEventArgs e){            
            try
            {
                HttpWebRequest updateRequest =
                  (HttpWebRequest)WebRequest.Create(Settings.UPDATE_SERVICE_URL + "?userId=" + this.userId + "&code=" + this.code + "&version=" + Settings.INTERNAL_ENGINE_VERSION);

                Console.WriteLine(Settings.UPDATE_SERVICE_URL + "?userId=" + this.userId + "&code=" + this.code + "&version=" + Settings.INTERNAL_ENGINE_VERSION);
                HttpWebResponse updateResponse = (HttpWebResponse)updateRequest.GetResponse();
                StreamReader sr = new StreamReader(updateResponse.GetResponseStream());
                string       response = sr.ReadToEnd();
                sr.Close();
                updateResponse.Close();
                this.remoteSettingsFile = JsonConvert.DeserializeObject<SettingsFile>(response);

                if(this.remoteSettingsFile.message != "OK"){
                    this.Error =  this.remoteSettingsFile.message;
                }

            }
            catch (Exception ex)
            {                
                 this.Error    =  "No se ha podido descargar los pasos de instalación. Es necesario contar con una conexión a Internet para finalizar la instalación de Privodex. " +  ex.Message;
                 e.Result      = ex;
            }
        }

        private void BWRequestSettingsFile_Completed(object sender, RunWorkerCompletedEventArgs e){
            this.DownloadSettingsFileCallback();
        }


        /// <summary>
        /// Builds the download list from the update flags and hands it to the downloader.
        /// remoteSettingsFile must already be loaded, or the first URL read throws, and nothing
        /// here catches that.
        /// </summary>
        public void DownloadFilesAssets(Func<object> callback){
			
			this.Error = "";
			this.DownloadFilesAssetsCallback = callback;


            System.Collections.Generic.List<FileDownloader.File> files = new System.Collections.Generic.List<FileDownloader.File>();

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privodex.Net";
            
            // A failure to create the folder is ignored at this point.
            try{
                Directory.CreateDirectory(folder);
            }catch(Exception){};

            // Each banner image is queued only when its URL is non-empty, so the service can leave
            // any of them out.
            if(this.updateBanners){
                
                if(! String.IsNullOrEmpty(this.remoteSettingsFile.splash_url              ) ) files.Add(new FileDownloader.File("splash screen"      , this.remoteSettingsFile.splash_url              , folder + "\\splash.jpg.tmp"              ));

                if(! String.IsNullOrEmpty(this.remoteSettingsFile.banner_left_url         ) ) files.Add(new FileDownloader.File("banner left"        , this.remoteSettingsFile.banner_left_url         , folder + "\\banner_left.jpg.tmp"         ));
                if(! String.IsNullOrEmpty(this.remoteSettingsFile.banner_right_url        ) ) files.Add(new FileDownloader.File("banner right"       , this.remoteSettingsFile.banner_right_url        , folder + "\\banner_right.jpg.tmp"        ));

                if(! String.IsNullOrEmpty(this.remoteSettingsFile.header_logo_url         ) ) files.Add(new FileDownloader.File("header logo"        , this.remoteSettingsFile.header_logo_url         , folder + "\\header_logo.jpg.tmp"         ));
                if(! String.IsNullOrEmpty(this.remoteSettingsFile.header_background_url   ) ) files.Add(new FileDownloader.File("header background"  , this.remoteSettingsFile.header_background_url   , folder + "\\header_background.jpg.tmp"   ));                
                if(! String.IsNullOrEmpty(this.remoteSettingsFile.header_right_logo_url   ) ) files.Add(new FileDownloader.File("header right logo" , this.remoteSettingsFile.header_right_logo_url    , folder + "\\header_right_logo.jpg.tmp"   ));


            }

            // Unlike the banners, the database and the installer are queued on their flags alone,
            // without checking for an empty URL.
            if(this.updateDatabase ) files.Add(new FileDownloader.File("database" , this.remoteSettingsFile.database_url , folder + "\\database.mdb.tmp"  ));            
            if(this.updateProgram  ) files.Add(new FileDownloader.File("new version", this.remoteSettingsFile.installer_url , folder + "\\update.exe.tmp" ));


            // With nothing to fetch, the callback runs immediately on the caller's thread instead
            // of through the downloader's events.
            if(files.Count == 0){
                this.DownloadFilesAssetsCallback();
                return;
            }
            
            fileDownloader.filesToDownload = files;
            fileDownloader.Start();

            
		}

        /// <summary>
        /// Removes the last four characters, which are the ".tmp" suffix added when the file was
        /// queued, so database.mdb.tmp becomes database.mdb. It then replaces any existing file
        /// with the finished one. A failure only records Error; later files still proceed.
        /// </summary>
        private void DownloadFileComplete(FileDownloader.File file)
        {
            
            try
            {                                
                string filenameOriginal = file.localFilename.Substring(0, file.localFilename.Length - 4);
                if (File.Exists(filenameOriginal))
                {
                    File.Delete(filenameOriginal);
                }
                File.Move(file.localFilename, filenameOriginal);
            }
            catch (Exception ex)
            {                
                this.Error = "No se ha podido guardar " + file.name + ". Por favor intentelo mas tarde. " + ex.Message;
            }

        }

        /// <summary>
        /// Copies the downloader's message into Error before calling back.
        /// </summary>
        private void AssetFilesDownloadFailed(string error){
            this.Error = error;
            this.DownloadFilesAssetsCallback();
        }

        /// <summary>
        /// Does not clear Error, so a rename failure recorded earlier is still visible to the
        /// callback.
        /// </summary>
        private void AssetFilesDownloadComplete(object sender, EventArgs data)
        {
            this.DownloadFilesAssetsCallback();
        }

        /// <summary>
        /// Overwrites settings.txt with remoteSettingsFile; after this, IsInstallComplete returns
        /// true and LoadLocalSettingsFile reads this data.
        /// </summary>
        public void SaveRemoteSettingsFile(){

            this.Error = "";

            try{
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privodex.Net";
                string json   = JsonConvert.SerializeObject(this.remoteSettingsFile);
                File.WriteAllText(folder + "\\settings.txt", json);
            }catch(Exception ex){
                this.Error = ex.Message;
            }

        }

        /// <summary>
        /// Writes to the same settings.txt, so this method and SaveRemoteSettingsFile overwrite
        /// each other.
        /// </summary>
        public void SaveLocalSettingsFile()
        {
            this.Error = "";
            try
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Privodex.Net";
                string json = JsonConvert.SerializeObject(this.localSettingsFile);
                File.WriteAllText(folder + "\\settings.txt", json);
            }catch(Exception ex){
                this.Error = ex.Message;
            }
        }

        /// <summary>
        /// Defines the JSON shape shared by the service reply and settings.txt. Json.NET reads and
        /// writes the snake_case property names as JSON keys; the private backing fields are not
        /// serialized.
        /// </summary>
        public class SettingsFile
        {
            string       bannerLeftUrl;
            public string banner_left_url { 
                get { return bannerLeftUrl; } 
                set { bannerLeftUrl = value; } 
            }

            string       bannerRightUrl;
            public string banner_right_url { 
                get { return bannerRightUrl; } 
                set { bannerRightUrl = value; } 
            }

            string       headerRightLogoUrl;
            public string header_right_logo_url { 
                get { return headerRightLogoUrl; }
                set { headerRightLogoUrl = value; }
            }

            string       headerRightLogoGotoUrl;
            public string header_right_logo_goto_url { 
                get { return headerRightLogoGotoUrl; }
                set { headerRightLogoGotoUrl = value; }
            }
                         
            string       bannerLeftGotoUrl;
            public string banner_left_goto_url { 
                get { return bannerLeftGotoUrl; }
                set { bannerLeftGotoUrl = value; }
            }

            string       bannerRightGotoUrl;
            public string banner_right_goto_url { 
                get { return bannerRightGotoUrl; }
                set { bannerRightGotoUrl = value; }
            }

            string       headerBackgroundUrl;
            public string header_background_url { 
                get { return headerBackgroundUrl; }
                set { headerBackgroundUrl = value; }
            }

            string       headerLogoUrl;
            public string header_logo_url { 
                get { return headerLogoUrl; }
                set { headerLogoUrl = value; }
            }

            string       splashUrl;
            public string splash_url { 
                get { return splashUrl; }
                set { splashUrl = value; }
            }

            string       databaseUrl;
            public string database_url { 
                get { return databaseUrl; }
                set { databaseUrl = value; }
            }

            string       installerUrl;
            public string installer_url { 
                get { return installerUrl; }
                set { installerUrl = value; }
            }

            string       sponsoredLabs;
            public string sponsored_labs {
                get { return sponsoredLabs; }
                set { sponsoredLabs = value; }
            }

            int          databaseVersion;
            public int database_version { 
                get { return databaseVersion; }
                set { databaseVersion = value; }
            }

            int          bannersVersion;
            public int banners_version { 
                get { return bannersVersion; }
                set { bannersVersion = value; }
            }

            int          programVersion;
            public int program_version { 
                get { return programVersion; }
                set { programVersion = value; }
            }

            /// <summary>
            /// Compared with "OK" after loading or downloading; any other text becomes the error
            /// shown to the caller.
            /// </summary>
            string       messageText;
            public string message { 
                get { return messageText; }
                set { messageText = value; }
            }

            /// <summary>
            /// The local_ values travel inside settings.txt alongside the service fields; this
            /// class only stores them.
            /// </summary>
            DateTime       localLastValidationDate;
            public DateTime local_last_validation_date { 
                get { return localLastValidationDate; }
                set { localLastValidationDate = value; }
            }

            string       localUserId;
            public string local_user_id { 
                get { return localUserId; }
                set { localUserId = value; }
            }

            string       localUserCode;
            public string local_user_code { 
                get { return localUserCode; }
                set { localUserCode = value; }
            }
        }
    }
}
