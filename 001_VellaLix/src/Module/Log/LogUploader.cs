/*
 * Builds a zip of the application's log folder, posts its bytes to the log server address that
 * RestAPI supplies, and reports the outcome through ILogUploaderCallbacks. Public entry points
 * queue work on a Handler. The HTTP reply arrives later in handleLogUploadResult, which deletes
 * the staging folder and, on success, renames each sent crash dump with the "_upload.dmp" suffix
 * so later scans skip it. The comments and uploadFromNconsole fields carry state from the queuing
 * step to that reply. updateLogServer must first receive a non-empty server or no new zip is
 * built, but a zip already staged is resent without that check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Service.Types;
using ICSharpCode.SharpZipLib.Zip;
using VellaLix.Module.RestAPI;

namespace VellaLix.Module.Log
{
    /// <summary>
    /// Collects the log folder into a zip and posts it to the log server. Every upload path runs on
    /// the handler thread, except direct calls to startZipUploadLogs, which run on the caller's
    /// thread.
    /// </summary>
    public class LogUploader
    {
        /// <summary>
        /// One logger shared by all instances, named by the class's short type name.
        /// </summary>
        static ILog log = LogManager.GetLogger(typeof(LogUploader).Name);

        public enum UploadType
        {
            UploadTypeLog = 0,
            UploadTypeDump = 1,
            UploadTypeCrashWithLog = 2,
        }

        private Handler mHandler;
        /// <summary>
        /// True only after updateLogServer receives a non-null, non-empty server; while it is
        /// false, doUploadLastCrash and fresh zip building in startZipUploadLogs stop early.
        /// </summary>
        private bool IsLogServerValid;
        /// <summary>
        /// Set per request by doUpload and cleared after every log upload reply; while it is true,
        /// handleLogUploadResult skips the result callback.
        /// </summary>
        private bool uploadFromNconsole;
        private RestAPI.RestAPI mRestAPI;
        private ILogUploaderCallbacks mCallbacks;

        private UploadType type = UploadType.UploadTypeCrashWithLog;
        /// <summary>
        /// Last comment text used for a log upload; updateLogServer resends a staged zip with it,
        /// and doUploadLastCrash overwrites it with "Crashed auto upload".
        /// </summary>
        private String comments = "desk_feedback";
        /// <summary>
        /// Suffix marking a dump as already sent: getUnloadCrashfiles deletes files ending in it,
        /// and a successful upload renames sent dumps to end in it, so a sent dump is removed on
        /// the following scan.
        /// </summary>
        private string unloadCrashfilePostFix="_upload.dmp";


        /// <summary>
        /// The source log folder, a staging copy and the zip inside that staging folder, all
        /// derived in the constructor; because the zip lives in the staging folder, deleting that
        /// folder also discards the zip.
        /// </summary>
        private String STR_LOG_FOLDER;
        private String STR_LOG_UPLOAD_FOLDER;
        private String STR_LOG_UPLOAD_ZIP_PATH;
        /// <summary>
        /// Prefix of every upload comment; the constructor switches it to "Bruce" for
        /// WinDeviceType.BRUCE.
        /// </summary>
        private String STR_CLIENT_TYPE = "WinPC";
        /// <summary>
        /// Appends a backslash when one is missing so the paths join correctly, e.g. "C:\App" gives
        /// the log folder "C:\App\log\" and the zip "C:\App\full_log\nemo_desk.zip". A null
        /// appDataPath throws at the EndsWith call, and the server stays marked invalid until
        /// updateLogServer runs.
        /// </summary>
        public LogUploader(RestAPI.RestAPI restAPI, ILogUploaderCallbacks callbacks,String appDataPath, WinDeviceType winClientType)
        {
            if (!appDataPath.EndsWith("\\"))
            {
                appDataPath = appDataPath + "\\";
            }
            STR_LOG_FOLDER = appDataPath + "log\\"; //%Appdata%\log
            STR_LOG_UPLOAD_FOLDER = appDataPath + "full_log\\";
            STR_LOG_UPLOAD_ZIP_PATH = STR_LOG_UPLOAD_FOLDER + "nemo_desk.zip";
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mHandler = new Handler("LogMgrThread");
            IsLogServerValid = false;
            if (winClientType == WinDeviceType.BRUCE)
            {
                STR_CLIENT_TYPE = "Bruce";
            }
        }

        /// <summary>
        /// Stops the worker and clears the reference; a second call does nothing because of the
        /// null check.
        /// </summary>
        public void shutdown()
        {
            if (mHandler != null)
            {
                mHandler.shutdown();
                mHandler = null;
            }
        }

        /// <summary>
        /// Queues the upload on the handler thread; with fromConsole true the result is logged but
        /// no callback is made.
        /// </summary>
        public void uploadLog(string comment, bool fromConsole = false)
        {
            mHandler.postAction(() => doUpload(comment, fromConsole));
        }

        /// <summary>
        /// The flag is set before startZipUploadLogs sends, so the asynchronous result callback
        /// reads the flag of this request and not the one before it.
        /// </summary>
        private void doUpload(string comment, bool fromConsole)
        {
            uploadFromNconsole = fromConsole;
            startZipUploadLogs(comment);
        }

        /// <summary>
        /// A null or empty server disables uploads and returns. A valid one first queues a resend
        /// of any zip still staged from an earlier attempt, using the current comments, then queues
        /// the crash dump check, both on the same handler.
        /// </summary>
        public void updateLogServer(string logServer)
        {
            log.Info("onServerConfigDataChanged");
            if (logServer == null || logServer == "")
            {
                IsLogServerValid = false;
                return;
            }
            else
            {
                IsLogServerValid = true;
            }
            if (File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
            {
                mHandler.postAction(() => startZipUploadLogs(comments));
            }
            uploadLastCrashLog();
        }


        private void uploadLastCrashLog()
        {
            mHandler.postAction(() => doUploadLastCrash());
        }

        /// <summary>
        /// Scans the log folder and all its subfolders for .dmp files. Files already carrying the
        /// sent suffix are deleted during the scan and left out; the rest are returned, or null
        /// when none remain. Example: a.dmp and b_upload.dmp yield [a.dmp], and b_upload.dmp is
        /// deleted. Directory.GetFiles throws if the log folder does not exist.
        /// </summary>
        private List<string> getUnloadCrashfiles()
        {
            string[] allFiles = Directory.GetFiles(STR_LOG_FOLDER, "*.dmp", SearchOption.AllDirectories);
            List<String> returnFiles = new List<string>();
            foreach (var item in allFiles)
            {
                if (!item.EndsWith(unloadCrashfilePostFix))
                {
                    returnFiles.Add(item);
                    continue;
                }
                File.Delete(item);
            }
            if (returnFiles.Count == 0)
            {
                return null;
            }
            return returnFiles;
        }


        /// <summary>
        /// Goes on only when the server is valid and at least one unsent dump exists, then stages
        /// and zips the log folder and sends it flagged as a crash, so the comment prefix reads
        /// "_crash_". Exceptions from staging or zipping are logged, and the existence check below
        /// alone decides whether to send.
        /// </summary>
        private void doUploadLastCrash()
        {
            try
            {
                if (!IsLogServerValid)
                {
                    log.Error("Log server is empty, log can't be uploaded");
                    return;
                }
                List<string> unloadDmpFiles = getUnloadCrashfiles();
                if (unloadDmpFiles == null)
                {
                    return;
                }
                // Stored in the shared field, so a later staged-zip resend from updateLogServer
                // also carries this text.
                this.comments = "Crashed auto upload";
                //0.  copy log files
                CopyFiles(STR_LOG_FOLDER, STR_LOG_UPLOAD_FOLDER);
                //1. compress
                CompressDirectory(STR_LOG_UPLOAD_FOLDER, STR_LOG_UPLOAD_ZIP_PATH);
            }
            catch (Exception logError)
            {
                log.Error("startZipUploadLogs exception: "+ logError);
            }

            // Copying or zipping may have failed before the zip was written; without both the
            // folder and the zip there is nothing to send.
            if (!Directory.Exists(STR_LOG_UPLOAD_FOLDER) || !File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
            {
                return;
            }

            //2. Upload and Send commands
            startSendCommands(this.comments, true, true, true);
        }

        /// <summary>
        /// If a staged zip from an earlier attempt is still present, it is resent as is and no new
        /// zip is built, even when the server is marked invalid. Otherwise the server must be
        /// valid: the log folder is copied to staging, zipped and sent as a feedback upload.
        /// Exceptions while staging are logged, and the final existence check decides whether to
        /// send.
        /// </summary>
        public void startZipUploadLogs(String comments)
        {
            try
            {
                // Stored before sending so updateLogServer can reuse it for a later resend.
                this.comments = comments;
                if (Directory.Exists(STR_LOG_UPLOAD_FOLDER) && File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
                {
                    startSendCommands(comments, true, true,false);
                    log.Info("upload pending zip file to server");
                    return;
                }

                if (!IsLogServerValid)
                {
                    log.Error("Log server is empty, log can't be uploaded");
                    return;
                }

                //0.  copy log files
                CopyFiles(this.STR_LOG_FOLDER, this.STR_LOG_UPLOAD_FOLDER);
                //1. compress
                CompressDirectory(STR_LOG_UPLOAD_FOLDER, STR_LOG_UPLOAD_ZIP_PATH);
            }
            catch (Exception logError)
            {
                log.Error("startZipUploadLogs exception: "+ logError);
            }
            if (!Directory.Exists(STR_LOG_UPLOAD_FOLDER) || !File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
            {
                return;
            }
            //2. Upload and Send commands
            startSendCommands(comments, true, true,false);
        }

        private void CompressDirectory(String sInDir, String sOutFile)
        {
            String[] sFiles = Directory.GetFiles(sInDir, "*.*", SearchOption.AllDirectories);
            int lenPtr = (sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar) ? sInDir.Length : sInDir.Length + 1;
            using (ZipFile zipFile = ZipFile.Create(sOutFile))
            {
                try
                {
                    foreach (String file in sFiles)
                    {
                        string entryName = file.Substring(lenPtr); //file is absolute path
                        // Each file is added in its own update and committed at once; the first
                        // failure ends the loop and logs a warning, and entries committed before
                        // it remain written.
                        zipFile.BeginUpdate();
                        zipFile.Add(file, entryName);
                        zipFile.CommitUpdate();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("fail to compress directory " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the query string by concatenation, with the comments URL-encoded. The server URI
        /// must already contain a query, because "&amp;" is appended.
        /// </summary>
        private void startSendCommands(string comments, bool withLog, bool inWifi,bool isCrashed)
        {
            string urlWithData = mRestAPI.getLogUploadServerUri().ToString();
            byte[] logFileData = null;
            String logComments = String.Empty;
            if (!isCrashed)
            {
                // Example: with client type WinPC and comments "desk_feedback", the text is
                // "WinPC_feedback_" + software version + "_desk_feedback"; crash uploads use
                // "_crash_" in its place.
                logComments = STR_CLIENT_TYPE + "_feedback_" + VersionUtil.getSoftwareVersion() + "_" + comments;
            }
            else
            {
                logComments = STR_CLIENT_TYPE + "_crash_" + VersionUtil.getSoftwareVersion() + "_" + comments;
            }
            urlWithData += "&comments=" + Uri.EscapeDataString(logComments);

            // Every call in this class passes true for both withLog and inWifi, so both branches
            // run.
            if (withLog)
            {
                if (File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
                {
                    // 300 MiB, or 314,572,800 bytes. A larger zip is not sent: the staging folder
                    // and the zip in it, plus every unsent dump, are deleted, and the method
                    // returns without calling the result callback.
                    const long MAX_SIZE = (long)1024*1024*300;
                    try
                    {
                        FileStream fs = new FileStream(STR_LOG_UPLOAD_ZIP_PATH, FileMode.Open, FileAccess.Read);
                        if(fs.Length > MAX_SIZE)
                        {
                            fs.Close();
                            //0.  Clear Room Upload Log Folder
                            if (Directory.Exists(STR_LOG_UPLOAD_FOLDER))
                            {
                                Directory.Delete(STR_LOG_UPLOAD_FOLDER, true);
                            }
                            List<string> unloadDmpFiles = getUnloadCrashfiles();
                            if (unloadDmpFiles != null)
                            {
                                foreach (String file in unloadDmpFiles)
                                {
                                    try
                                    {
                                        File.Delete(file);
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Warn("delete " + file + " failed: !!" + ex);
                                    }
                                }
                            }
                            log.Warn("upload log failed: beyond max log size 300M.");
                            return;
                        }
                        logFileData = new byte[fs.Length];
                        fs.Read(logFileData, 0, logFileData.Length);
                        fs.Close();
                    }
                    catch (Exception e)
                    {
                        // On a read failure logFileData stays null, and the code still goes on to
                        // post.
                        log.Info("upload log exception:" + e);
                    }
                }
                else
                {
                    // With no staged zip, nothing is posted and no callback is made.
                    return;
                }
            }

            if (inWifi)
            {
                log.Info("<--log upload--> urlWithData:" + urlWithData);
                HttpPost httpPost = new HttpPost(new Uri(urlWithData));
                httpPost.setData(logFileData);
                // The reply is handled in handleLogUploadResult through this callback.
                HttpConnector.postExecute(httpPost, handleLogUploadResult, 120);
            }
        }

        /// <summary>
        /// Deletes the staging folder on every outcome, so the next upload rebuilds the zip from
        /// the log folder. The outcome maps to (result, error): no response gives (-1, -1), a
        /// failed response gives (-1, its code), and success gives (0, 200). Only success renames
        /// sent dumps.
        /// </summary>
        private void handleLogUploadResult(HttpResponse httpResponse)
        {
            int result = -1;
            int error = -1;
            List<string> sentDumps = new List<string>();
            //0.  Clear Room Upload Log Folder
            if (Directory.Exists(STR_LOG_UPLOAD_FOLDER))
            {
                // The dumps copied into the zip; only these are marked as uploaded below.
                foreach (string copy in Directory.GetFiles(STR_LOG_UPLOAD_FOLDER, "*.dmp"))
                {
                    // Maps each staged copy back to its source path, e.g. "...\full_log\a.dmp" to
                    // "...\log\a.dmp", so it can be matched against what getUnloadCrashfiles
                    // returns.
                    sentDumps.Add(STR_LOG_FOLDER + copy.Substring(STR_LOG_UPLOAD_FOLDER.Length));
                }
                Directory.Delete(STR_LOG_UPLOAD_FOLDER, true);
            }
            if (httpResponse == null)
            {
                log.Info("<--log upload--> httpResponse is null:");
                result = -1;
                error = -1;
            }
            else if (!httpResponse.isSuccess())
            {
                log.Info("<--log upload--> response is not success, code: " + httpResponse.Code);
                result = -1;
                error = httpResponse.Code;
            }
            else
            {
                log.Info("<--log upload--> response is success ");
                result = 0;
                error = 200;
                //rename dmp file if exits
                List<string> unloadDmpFiles = getUnloadCrashfiles();
                if (unloadDmpFiles != null)
                {
                    foreach (String file in unloadDmpFiles)
                    {
                        // A dump left out of the zip (in a subfolder, or newer than the zip) was
                        // not sent and keeps its name.
                        if (!sentDumps.Contains(file))
                        {
                            continue;
                        }
                        string sourceName = file;
                        // Strips the extension and appends the sent suffix: "...\log\a.dmp"
                        // becomes "...\log\a_upload.dmp". A failed move is logged, and the dump
                        // keeps its name and is found again by the next crash scan.
                        string newName = file.Remove(sourceName.LastIndexOf("."));
                        if (newName != null)
                        {
                            newName = newName + unloadCrashfilePostFix;
                            try
                            {
                                File.Move(sourceName, newName);
                            }
                            catch (Exception ex)
                            {
                                log.Error("copy " + file + " exception: !!" + ex);
                            }
                        }
                    }
                }
            }
            // Console-started uploads get no callback. The flag is cleared on every reply so it
            // does not carry over to an upload started another way, such as a resend from
            // updateLogServer.
            if (!uploadFromNconsole)
            {
                mCallbacks.onLogUploadResult(result == 0, error);
            }
            uploadFromNconsole = false;
        }

        /// <summary>
        /// Copies only the files directly in source, not its subfolders, and overwrites same-named
        /// files in target, which is created if missing. The target name is the text after the last
        /// backslash. A missing source is logged and nothing is copied; each file that fails is
        /// logged and skipped.
        /// </summary>
        public void CopyFiles(String source, String target)
        {
            try
            {
                if (!Directory.Exists(source))
                {
                    log.Error("source directory isn't existing!!!");
                    return;
                }

                if (!Directory.Exists(target))
                {
                    Directory.CreateDirectory(target);
                }

                string[] sourceFiles = Directory.GetFiles(source);
                if (sourceFiles.Length > 0)
                {
                    foreach (string file in sourceFiles)
                    {
                        try
                        {
                            File.Copy(file, target + "\\" + file.Substring(file.LastIndexOf("\\") + 1), true);
                        }
                        catch (Exception copyE)
                        {
                            log.Error("copy " + file + " exception: !!" + copyE);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("copy file exception: ", e);
            }
        }

        /// <summary>
        /// Queues the audio diagnosis upload on the handler thread; this path skips the log-server
        /// check and does not use the staging folder.
        /// </summary>
        public void uploadAudioDiagnosis(String path)
        {
            mHandler.postAction(() => uploadAudioDiagnosisAction(path));
        }

        private void uploadAudioDiagnosisAction(String path)
        {
            string logComments = "Audio_Diagnosis";
            // The zip goes inside the given folder: "D:\diag" and "D:\diag\" both give
            // "D:\diag\Audio_Diagnosis.zip". An old zip is deleted first so it is not packed into
            // the new one.
            string logZipPath =(path[path.Length-1] == Path.DirectorySeparatorChar ? path+ logComments : path + "\\" + logComments)+".zip";
            if(File.Exists(logZipPath))
                File.Delete(logZipPath);
            CompressDirectory(path, logZipPath);
            startSendCommands(logComments, logZipPath);
        }

        /// <summary>
        /// Unlike the log overload, this one has no size limit, always uses the "_feedback_" prefix
        /// and leaves the zip in place after sending. A missing file returns without posting or a
        /// callback; a read failure is logged and the post goes ahead with null data.
        /// </summary>
        private void startSendCommands(string comments, string file)
        {
            string urlWithData = mRestAPI.getLogUploadServerUri().ToString();
            byte[] logFileData = null;
            string logComments = STR_CLIENT_TYPE + "_feedback_" + VersionUtil.getSoftwareVersion() + "_" + comments;
            urlWithData += "&comments=" + Uri.EscapeDataString(logComments);

            if (File.Exists(file))
            {
                try
                {
                    FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                    logFileData = new byte[fs.Length];
                    fs.Read(logFileData, 0, logFileData.Length);
                    fs.Close();
                }
                catch (Exception e)
                {
                    log.Info("upload audio diagnosis exception:" + e);
                }
            }
            else
            {
                return;
            }

            log.Info("<--audio diagnosis upload--> urlWithData:" + urlWithData);
            HttpPost httpPost = new HttpPost(new Uri(urlWithData));
            httpPost.setData(logFileData);
            HttpConnector.postExecute(httpPost, handleAudioDiagnosisUploadResult, 120);
        }

        /// <summary>
        /// Uses the same result mapping as handleLogUploadResult, but the callback is always made
        /// and uploadFromNconsole is neither read nor cleared.
        /// </summary>
        private void handleAudioDiagnosisUploadResult(HttpResponse httpResponse)
        {
            int result = -1;
            int error = -1;
            if (httpResponse == null)
            {
                log.Info("<--audio diagnosis upload--> httpResponse is null:");
                result = -1;
                error = -1;
            }
            else if (!httpResponse.isSuccess())
            {
                log.Info("<--audio diagnosis upload--> response is not success, code: " + httpResponse.Code);
                result = -1;
                error = httpResponse.Code;
            }
            else
            {
                log.Info("<--audio diagnosis upload--> response is success ");
                result = 0;
                error = 200;
            }
            mCallbacks.onLogUploadResult(result == 0, error);
        }
    }
}
