/*
 * Downloads a list of files one after another on a BackgroundWorker thread and reports through
 * three events. Start hands filesToDownload to the worker. BWDownload_Start saves each file to its
 * local path and raises DownloadFileComplete after each one, stopping at the first failure with a
 * message in the worker's Result. BWDownload_Completed then raises DownloadFailed with that
 * message, or DownloadComplete when Result stayed null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;

namespace Privodex
{
    public class FileDownloader
    {
        public class File
        {
            public string name;
            public string url;
            public string localFilename;

            public File(string name, string url, string localFilename){
                this.name          = name;
                this.url           = url;
                this.localFilename = localFilename;
            }
        }

        public delegate void DownloadCompleteHandler(object sender, EventArgs e);
        public delegate void DownloadFailedHandler(string error);
        public delegate void DownloadFileCompleteHandler(File file);

        public event DownloadCompleteHandler     DownloadComplete;
        public event DownloadFailedHandler       DownloadFailed;
        public event DownloadFileCompleteHandler DownloadFileComplete;

        /// <summary>
        /// The worker gets this list itself, so it should stay unchanged until a completion event
        /// fires; an empty list goes straight to DownloadComplete.
        /// </summary>
        public List<File> filesToDownload = new List<File>();

        public void Start(){
            BackgroundWorker bwDownloader  = new BackgroundWorker();
            bwDownloader.DoWork             += new DoWorkEventHandler(BWDownload_Start);
            bwDownloader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BWDownload_Completed);
            bwDownloader.RunWorkerAsync(this.filesToDownload);
        }

        private void BWDownload_Start(object sender, DoWorkEventArgs e){
            foreach(File file in (List<File>)e.Argument){
                try{
                    using(WebClient client = new WebClient()){
                        client.DownloadFile(file.url, file.localFilename);
                    }
                }catch(Exception ex){
                    e.Result = "No se ha podido descargar " + file.name + ". Por favor intentelo mas tarde. " + ex.Message;
                    return;
                }
                // This event is raised on the worker thread, unlike the two completion events,
                // which BackgroundWorker raises on the starting thread when that thread has a
                // WinForms synchronization context.
                if(DownloadFileComplete != null) DownloadFileComplete(file);
            }
        }

        private void BWDownload_Completed(object sender, RunWorkerCompletedEventArgs e){
            if(e.Result != null){
                if(DownloadFailed != null) DownloadFailed((string)e.Result);
            }else if(DownloadComplete != null){
                DownloadComplete(this, EventArgs.Empty);
            }
        }
    }
}
