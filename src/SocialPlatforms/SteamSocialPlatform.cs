/*
 * Connects the game's local social platform to Steam through Steamworks.NET, covering
 * achievements, leaderboard lookup, score download, score upload with an attached replay
 * recording, and replay playback. Authenticate starts a retrying initializer. The first successful
 * SteamStatsReceivedEvent then creates every CallResult, reports authentication and begins
 * locating leaderboards one at a time, a chain that Update keeps driving through the
 * findLeaderboards flag. Score uploads wait in the uploads queue and run one after another: upload
 * the score, share the cloud recording file, attach it as UGC, and then UploadScoreComplete pops
 * the queue and starts the next. Answers go back to the rest of the game as events raised with
 * Handled set to true.
 */
using BRIREVAN.Achievements;
using BRIREVAN.Campaigns;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Leaderboards;
using BRIREVAN.Steamworks;
using BRIREVAN.Events.UI;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace BRIREVAN.SocialPlatforms {
    public class SteamSocialPlatform : LocalSocialPlatform {
        /// <summary>
        /// Steam app id of this game, set once the first stats result arrives; download replies
        /// whose app id differs from it are ignored in OnRemoteStorageDownloadUGCResult.
        /// </summary>
        private CGameID gameId;

        /// <summary>
        /// Total Steam Cloud quota in bytes, read once from GetQuota on the first successful stats
        /// result and used only for logging.
        /// </summary>
        private ulong cloudBytesTotal;

        /// <summary>
        /// Available cloud bytes, read once on the first successful stats result and not refreshed
        /// afterwards, so OnCommandRecorderSave checks each recording against that snapshot.
        /// </summary>
        private ulong cloudBytesAvailable;

        /// <summary>
        /// The six CallResult fields stay null until OnSteamStatsReceived creates them, so every
        /// Set on them depends on stats having arrived first; each one routes one kind of Steam
        /// asynchronous reply to its handler in this class.
        /// </summary>
        private CallResult<LeaderboardScoreUploaded_t> leaderboardScoreUploaded;

        private CallResult<LeaderboardScoresDownloaded_t> leaderboardScoresDownloaded;

        private CallResult<LeaderboardFindResult_t> leaderboardFindResult;

        private CallResult<RemoteStorageFileShareResult_t> remoteStorageFileShareResult;

        private CallResult<LeaderboardUGCSet_t> leaderboardUGCSet;

        private CallResult<RemoteStorageDownloadUGCResult_t> remoteStorageDownloadUGCResult;

        /// <summary>
        /// Callback given to Authenticate; for a user not yet authenticated it is invoked with true
        /// from OnSteamStatsReceived, not from Authenticate itself.
        /// </summary>
        private Action<bool> onUserAuthenticatedCallback;

        /// <summary>
        /// Becomes true only after the first OK stats result has finished its setup; later OK
        /// results are only logged, and Update and OnLoadLeaderboardScores issue no leaderboard
        /// calls while it is false.
        /// </summary>
        private bool statsReceieved;

        /// <summary>
        /// Set by OnLeaderboardFindResult after every find reply, found or not, and cleared by
        /// Update, which then asks FindLeaderboards for the next board still to be looked up.
        /// </summary>
        private bool findLeaderboards;

        private SteamLeaderboard_t leaderboardHandleUploading;

        /// <summary>
        /// Set by an unhandled ModalWaitCancelCommandEvent and cleared when a playback download
        /// starts; while it is true the next download reply is discarded and the flag cleared.
        /// </summary>
        private bool currentOperationCanceled;

        /// <summary>
        /// First-in, first-out queue of pending score uploads; the head entry is the one in flight,
        /// and only UploadScoreComplete removes it.
        /// </summary>
        private List<ScoreUpload> uploads = new List<ScoreUpload>();

        #region Steam

        /// <summary>
        /// Steam-side records of the registered leaderboards, matched everywhere by id, which is
        /// compared against the leaderboard name Steam returns from GetLeaderboardName.
        /// </summary>
        private List<SteamLeaderboard> leaderboards = new List<SteamLeaderboard>();

        #endregion

        #region SocialPlatform

        public SteamSocialPlatform() {
        }

        /// <summary>
        /// Does nothing until SteamManager reports that Steam is initialized; Initializer calls
        /// this repeatedly until the inherited Initialized flag turns true.
        /// </summary>
        protected override void Initialize() {
            Log.Debug(string.Format("SteamSocialPlatform.Initialize()"));
            if (!SteamManager.Initialized) {
                return;
            }

            base.Initialize();
        }

        /// <summary>
        /// Maps a leaderboard id to its Steam Cloud recording filename: a non-empty id is used as
        /// the filename itself, and a null or empty id falls back to a fixed path. Because the
        /// filename equals the id, OnRemoteStorageFileShareResult can find the owning leaderboard
        /// from the shared file's name.
        /// </summary>
        public string FilenameRecording(string id) {
            if(string.IsNullOrEmpty(id)){
                return "leaderboards/recording.txt";
            }
            return id;
        }

        /// <summary>
        /// Each listener added here is removed in UnsubscribeEvents, so the two lists must be kept
        /// in step when handlers are added.
        /// </summary>
        public override void SubscribeEvents() {
            Log.Debug(string.Format("SteamSocialPlatform.SubscribeEvents()"));
            base.SubscribeEvents();
            Events.AddListener<SteamStatsReceivedEvent>(OnSteamStatsReceived);
            Events.AddListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
            Events.AddListener<CommandRecorderSaveEvent>(OnCommandRecorderSave);
            Events.AddListener<ModalWaitCancelCommandEvent>(OnModalWaitCancelCommand);
        }

        public override void UnsubscribeEvents() {
            Log.Debug(string.Format("SteamSocialPlatform.UnsubscribeEvents()"));
            base.UnsubscribeEvents();
            Events.RemoveListener<SteamStatsReceivedEvent>(OnSteamStatsReceived);
            Events.RemoveListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
            Events.RemoveListener<CommandRecorderSaveEvent>(OnCommandRecorderSave);
            Events.RemoveListener<ModalWaitCancelCommandEvent>(OnModalWaitCancelCommand);
        }

        /// <summary>
        /// Serves replay playback requests for non-local leaderboards that nobody has handled yet;
        /// local or already handled events go to the base class.
        /// </summary>
        protected override void OnLeaderboardPlaybackScoreRecording(LeaderboardPlaybackScoreRecordingEvent e) {
            if(!e.Handled && e.LeaderboardKind != LeaderboardKind.Local) {
                // Clearing the cancel flag here keeps a cancel left over from an earlier wait from
                // discarding this new download.
                currentOperationCanceled = false;
                UInt64 handleUGC = e.LeaderboardScore.HandleUGC;
                // Zero and HandleUGCInvalid both mean the score carries no attached recording, so
                // nothing is downloaded and no answer event is raised, only an error logged.
                if(handleUGC != 0 && handleUGC != LeaderboardScore.HandleUGCInvalid) {

                    //This function must be called in order to retrieve any details about the UGC file that will be downloaded--before the download is initiated. 
                    //After the details are retrieved (using GetUGCDetails), the file is downloaded a the subsequent call to the UGCDownload function. 
                    SteamAPICall_t hSteamAPICall = SteamRemoteStorage.UGCDownload((UGCHandle_t)handleUGC, 0);
                    // The download reply arrives later in OnRemoteStorageDownloadUGCResult, which
                    // writes the recording to a cache file and raises CommandPlayerLoadEvent.
                    remoteStorageDownloadUGCResult.Set(hSteamAPICall);
                    // Re-raising with Handled true tells listeners the request was accepted; this
                    // handler skips handled events, so the raise does not loop back into the
                    // download branch.
                    Events.Raise(new LeaderboardPlaybackScoreRecordingEvent() { Handled = true, LeaderboardScore = e.LeaderboardScore});
                }
                else {
                    // unable to download the UCG for this score
                    Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardPlaybackScoreRecording(e: {0}) HandleUGC {1} invalid", e, handleUGC));
                }
            }
            else {
                base.OnLeaderboardPlaybackScoreRecording(e);
            }
        }
        
        /// <summary>
        /// Only unhandled cancels set the flag; the next UGC download reply is what consumes it.
        /// </summary>
        protected virtual void OnModalWaitCancelCommand(ModalWaitCancelCommandEvent e) {
            if(!e.Handled) {
                // we are being cancelled because the player decided to leave or maybe for an exit game. 
                currentOperationCanceled = true;
            }
        }

        /// <summary>
        /// Reacts only to a handled CommandRecorderSaveEvent, the answer carrying the recorded Data
        /// after ReportScore raised the unhandled request; an answer that names a Filename is left
        /// alone.
        /// </summary>
        protected virtual void OnCommandRecorderSave(CommandRecorderSaveEvent e) {
            if(e.Handled) {
                // Filename not supported for Steam, this is intended for testing
                if(!string.IsNullOrEmpty(e.Filename)) {
                    return;
                }

                // Steam cannot play back recordings directly from file, it needs to write the recording to a temporary file, and load that.
                // The file cannot be loaded after the leaderboards score is submitted (for example in a callback), because it might have
                // been deleted by that process. Our strategy is to delete
                Log.Debug(string.Format("SteamSocialPlatform.OnCommandRecorderSave(e: {0})", e));
                // The size check uses UTF-8 bytes, not characters: ten characters including one
                // two-byte character need 11 bytes. It compares against the available-bytes
                // snapshot taken in OnSteamStatsReceived, so writes made since then are not
                // counted.
                if (!string.IsNullOrEmpty(e.Data)) {
                    // the driver might have recorded a recording, so copy here as well. 
                    // we don't recognize score id, because it's not unique and might be reachieved multiple times
                    UInt64 byteCount = (UInt64)Encoding.UTF8.GetByteCount(e.Data);
                    // check the amount of bytes available in Steam Cloud, and report error
                    if(byteCount > cloudBytesAvailable) {
                        Log.Error(string.Format("SteamSocialPlatform.OnCommandRecorderSave() byteCount {0} > cloudBytesAvailable {1}, unable to cache recording in steam userdata", byteCount, cloudBytesAvailable));
                        return;
                    }
                    byte[] content = new byte[byteCount];
                    // Encodes every character of e.Data into a buffer sized by GetByteCount, so
                    // the array is filled exactly with no spare bytes.
                    Encoding.UTF8.GetBytes(e.Data, 0, e.Data.Length, content, 0);
                    // With an empty Id the recording goes to the fixed default path; otherwise the
                    // board id is the filename, the same name ReportScore deleted beforehand and
                    // OnLeaderboardScoreUploaded later shares.
                    string filenameRecording = FilenameRecording(e.Id);
                    
                    // A failed write only logs; the later upload step then finds no file for the
                    // board and completes without attaching a recording.
                    if(SteamRemoteStorage.FileWrite(filenameRecording, content, content.Length)) {
                        Log.Debug(string.Format("SteamSocialPlatform.OnCommandRecorderSave() successful write to filenameRecording {0}", filenameRecording));
                    }
                    else {
                        Log.Error(string.Format("SteamSocialPlatform.OnCommandRecorderSave() failed to write to filenameRecording {0}", filenameRecording));
                    }
                }
                else {
                    Log.Error(string.Format("SteamSocialPlatform.OnCommandRecorderSave() return e.Data empty, cannot cache recording file"));
                }
            }
        }

		/// <summary>
		/// Serves Global, GlobalMe and Friends requests not yet handled; other kinds go to the base
		/// class. Every exit that cannot start a download raises a handled answer without scores,
		/// so a caller waiting for the event still gets a reply.
		/// </summary>
		protected override void OnLoadLeaderboardScores(LoadLeaderboardScoresEvent e) {
            if(!e.Handled && (e.Kind == BRIREVAN.Leaderboards.LeaderboardKind.Global ||
                    e.Kind == BRIREVAN.Leaderboards.LeaderboardKind.GlobalMe ||
                    e.Kind == BRIREVAN.Leaderboards.LeaderboardKind.Friends)) {
                Log.Debug(string.Format("SteamSocialPlatform.OnLoadLeaderboardScores({0})", e));
                if(!Initialized) {
                    Log.Warning(string.Format("SteamSocialPlatform.OnLoadLeaderboardScores({0}) Initialized false, skipping", e));
                    Events.Raise(new LoadLeaderboardScoresEvent(e.Id, e.Kind) { Handled = true });
                    return;
                }

                if(!SteamManager.Online) {
                    Log.Warning(string.Format("SteamSocialPlatform.OnLoadLeaderboardScores({0}) Steam is in offline mode, skipping", e));
                    Events.Raise(new LoadLeaderboardScoresEvent(e.Id, e.Kind) { Handled = true });
                    return;
                }

                // A board is usable only after stats have arrived and FindLeaderboards has
                // resolved its Steam handle, which marks it Ready; a board that is missing or not
                // Ready takes the error answer.
                SteamLeaderboard leaderboardToRetrieve = leaderboards.Find(l => l.id == e.Id);
                if(statsReceieved && leaderboardToRetrieve != null && leaderboardToRetrieve.State == LeaderboardState.Ready) {
                    int rangeStart = e.StartRange;
                    int rangeEnd = e.EndRange;
                    // The requested kind is stored on the shared leaderboard object because the
                    // download reply carries only the Steam handle; OnLeaderboardScoresDownloaded
                    // reads it back to build the answer and choose TotalEntries.
                    leaderboardToRetrieve.kind = e.Kind;
                    ELeaderboardDataRequest kind;
                    if(leaderboardToRetrieve.kind == BRIREVAN.Leaderboards.LeaderboardKind.Global) {
                        kind = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
                    }
                    else if(leaderboardToRetrieve.kind == BRIREVAN.Leaderboards.LeaderboardKind.GlobalMe) {
                        kind = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
                        // Request 5 entries around player. We will put the player as the last entry, so ignore the player entry
                        // (the API does not allow to be queried for less than 6 around user, so request one more & ignore it). 
                        rangeStart = -1;
                        // For GlobalMe the caller's StartRange and EndRange are replaced by these
                        // fixed values, -1 and 6.
                        rangeEnd = 6;
                    }
                    else {
                        // friends
                        kind = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;
                        // Friends requests likewise replace the caller's range, here with 1 to
                        // 100.
                        rangeStart = 1;
                        rangeEnd = 100;
                    }
                    Log.Debug(string.Format("SteamSocialPlatform.OnLoadLeaderboardScores(..) calling SteamUserStats.DownloadLeaderboardEntries() requestKind: {0}, rangeStart: {1}, rangeEnd: {2}", kind, rangeStart, rangeEnd));
                    SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(leaderboardToRetrieve.steamLeaderboard, kind, rangeStart, rangeEnd);
                    // The reply goes to OnLeaderboardScoresDownloaded, which fills the leaderboard
                    // and raises the handled LoadLeaderboardScoresEvent.
                    leaderboardScoresDownloaded.Set(hSteamAPICall);
                }
				else {
                    Log.Error(string.Format("SteamSocialPlatform.OnLoadLeaderboardScores({0}) unable to find leaderboard", e));
                    Events.Raise(new LoadLeaderboardScoresEvent(e.Id, e.Kind) { Handled = true });
                }
            }
            else {
                base.OnLoadLeaderboardScores(e);
            }
		}

        #endregion

        #region Events

        /// <summary>
        /// Any result other than OK only logs, so statsReceieved stays false and a later OK result
        /// can still run the setup.
        /// </summary>
        private void OnSteamStatsReceived(SteamStatsReceivedEvent e) {
            if(e.Callback.m_eResult == EResult.k_EResultOK) {
                Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() success"));
                // Setup runs once, on the first OK result. The cloud-enabled checks only log, so a
                // disabled cloud does not stop setup; the quota read here is the figure
                // OnCommandRecorderSave checks each recording against.
                if(!statsReceieved) {
                    if(!SteamRemoteStorage.IsCloudEnabledForAccount()) {
                        Log.Error(string.Format("SteamSocialPlatform.OnSteamStatsReceived() SteamRemoteStorage.IsCloudEnabledForAccount() returned false"));
                    }
                    if(!SteamRemoteStorage.IsCloudEnabledForApp()) {
                        Log.Error(string.Format("SteamSocialPlatform.OnSteamStatsReceived() SteamRemoteStorage.IsCloudEnabledForApp() returned false"));
                    }

                    // store and determine cloud storage capacity
                    if(SteamRemoteStorage.GetQuota(out cloudBytesTotal, out cloudBytesAvailable)) {
                        Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() cloud storage {0} bytes available out of {1} bytes total", cloudBytesAvailable, cloudBytesTotal));
                    }
                    else {
                        Log.Error(string.Format("SteamSocialPlatform.OnSteamStatsReceived() failed to retrieve cloud storage quota information"));
                    }

                    // The CallResults are created before anything in this class issues a Steam
                    // call, since FindLeaderboards below uses leaderboardFindResult at once.
                    leaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
                    Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() registering for leaderboardScoreUploaded callback"));

                    leaderboardScoresDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
                    Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() registering for leaderboardScoresDownloaded callback"));

                    leaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
                    Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() registering for leaderboardFindResult callback"));

                    remoteStorageFileShareResult = CallResult<RemoteStorageFileShareResult_t>.Create(OnRemoteStorageFileShareResult);
                    Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() registering for remoteStorageFileShareResult callback"));

                    leaderboardUGCSet = CallResult<LeaderboardUGCSet_t>.Create(OnLeaderboardUGCSet);
                    Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() registering for leaderboardUGCSet callback"));

                    remoteStorageDownloadUGCResult = CallResult<RemoteStorageDownloadUGCResult_t>.Create(OnRemoteStorageDownloadUGCResult);
                    Log.Debug(string.Format("SteamSocialPlatform.OnSteamStatsReceived() registering for remoteStorageDownloadUGCResult callback"));

                    // Authentication is reported here, after the CallResults exist, rather than
                    // inside Authenticate.
                    if(onUserAuthenticatedCallback != null) {
                        onUserAuthenticatedCallback(true);
                    }
                   
                    // register our listener for the application id of this particular game
                    gameId = new CGameID(SteamUtils.GetAppID());
                    // gameId is set first so that UGC download replies can be checked against it.
                    // FindLeaderboards then requests the first board; each find reply sets
                    // findLeaderboards, and Update continues the chain once statsReceieved is
                    // true.
                    FindLeaderboards();

                    statsReceieved = true;
                }
                else {
                    Log.Warning(string.Format("SteamSocialPlatform.OnSteamStatsReceived() when already statsReceieved, this is unexpected"));
                }
            }
            else {
                Log.Error(string.Format("SteamSocialPlatform.OnSteamStatsReceived() failed"));
            }
        }

        /// <summary>
        /// Second step of the upload chain started by UploadScore. Every branch that does not go on
        /// to FileShare calls UploadScoreComplete, so each queued upload advances the queue once.
        /// </summary>
        void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
            Log.Debug(string.Format("SteamSocialPlatform.OnLeaderboardScoreUploaded() bIOFailure {0}, pCallback.m_bSuccess {1}, pCallback.m_hSteamLeaderboard {2}, pCallback.m_nScore {3}",
                                    bIOFailure, pCallback.m_bSuccess, pCallback.m_hSteamLeaderboard, pCallback.m_nScore));
            if(pCallback.m_bSuccess == 1 && !bIOFailure) {
                // success, do we have a recording to upload? 
                if(pCallback.m_bScoreChanged == 1) {
                    // Only when Steam reports that the stored score changed is the recording
                    // shared, since the upload method keeps the better of the old and new score
                    // and an unchanged entry still belongs to the older run.
                    string leaderboardId = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                    SteamLeaderboard leaderboard = leaderboards.Find(l => l.id == leaderboardId);
                    if(leaderboard != null) {
                        // The cloud filename is the leaderboard id, the same file
                        // OnCommandRecorderSave wrote for this board.
                        string filenameRecording = FilenameRecording(leaderboardId);
                        if(SteamRemoteStorage.FileExists(filenameRecording)) {
                            SteamAPICall_t hSteamAPICall = SteamRemoteStorage.FileShare(filenameRecording);
                            remoteStorageFileShareResult.Set(hSteamAPICall);
                        }
                        else {
                            Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardScoreUploaded() filenameRecording {0} doesn't exist, unable to upload recording", filenameRecording));
                            UploadScoreComplete();
                        }
                    }
                    else {
                        Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardScoreUploaded() leaderboardInProcess is null, unable to upload recording"));
                        UploadScoreComplete();
                    }
                }
                else {
                    Log.Debug(string.Format("SteamSocialPlatform.OnLeaderboardScoreUploaded() leaderboard score did not change, skipping recording upload"));
                    UploadScoreComplete();
                }
            }
            else {
                Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardScoreUploaded() failed to upload leaderboard score"));
                UploadScoreComplete();
            }
        }

        /// <summary>
        /// Filters by app id and honours a pending cancel before using the result. On success it
        /// gets the file size from GetUGCDetails, reads the whole file with UGCRead and closes the
        /// handle, writes the bytes as UTF-8 text to a cache file, and raises
        /// CommandPlayerLoadEvent so the recording is played back from that file.
        /// </summary>
        private void OnRemoteStorageDownloadUGCResult(RemoteStorageDownloadUGCResult_t pCallback, bool bIOFailure) {
            if((ulong)gameId == pCallback.m_nAppID.m_AppId) {
                if(currentOperationCanceled) {
                    Log.Debug(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() canceled due to ModalWaitCancelCommandEvent"));
                    // The flag is consumed by this one reply, so a later download is not dropped.
                    currentOperationCanceled = false;
                    return;
                }

                if(pCallback.m_eResult == EResult.k_EResultOK && !bIOFailure) {
                    Log.Debug(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() success downloading recording"));
                    // retrieved a replay UGC content
                    UInt64 recordingUGC = pCallback.m_hFile.m_UGCHandle;
                    if(recordingUGC != 0 && recordingUGC != LeaderboardScore.HandleUGCInvalid) {
                        AppId_t appID;
                        int fileSizeInBytes;
                        string name;
                        CSteamID steamIDOwner;
                        if(SteamRemoteStorage.GetUGCDetails(pCallback.m_hFile, out appID, out name, out fileSizeInBytes, out steamIDOwner)) {
                            Log.Debug(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() GetUGCDetails(m_hFile: {0}, "
                                                                        + "appID: {1}, name: {2}, fileSizeInBytes: {3}, steamIDOwner: {4}) success",
                                                                        pCallback.m_hFile, appID, name, fileSizeInBytes, steamIDOwner)); 

                            // save file to local cache, raise command playback event
                            string filename = Settings.FilenameFromKey(SettingsKey.Cache.ToString() + "recording", ".txt");

                            byte[] bufferRecording = new byte[fileSizeInBytes];
                            // Reads from offset 0 up to the reported size; only a positive count
                            // counts as success, and only the bytes actually read are decoded.
                            int bytesRead = SteamRemoteStorage.UGCRead(pCallback.m_hFile, bufferRecording, fileSizeInBytes, 0, EUGCReadAction.k_EUGCRead_Close);
                            if(bytesRead > 0) {
                                string content = Encoding.UTF8.GetString(bufferRecording, 0, bytesRead);
                                string dir = Path.GetDirectoryName(filename);
                                Log.Debug(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() save to cache filename={0}", filename)); 
                                // The cache directory may not exist on first use, and WriteAllText
                                // needs it.
                                if(!Directory.Exists(dir))
                                    Directory.CreateDirectory(dir);
                                // The cache filename is fixed, so each download overwrites the
                                // previously cached recording.
                                File.WriteAllText(filename, content);
                                Events.Raise(new CommandPlayerLoadEvent() { Handled = false, Filename = filename });
                            }
                            else {
                                Log.Error(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() UGCRead() failed"));
                            }
                        }
                        else {
                            Log.Error(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() GetUGCDetails() failed"));
                        }
                    }
                    else {
                        Log.Error(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() HandleUGC {0} invalid", recordingUGC));
                    }
                }
                else {
                    Log.Error(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() failed downloading recording"));
                }
            }
            else {
                Log.Debug(string.Format("SteamSocialPlatform.OnRemoteStorageDownloadUGCResult() ignoring pCallback.m_nAppID.m_AppId {0}, our gameId is {1}", pCallback.m_nAppID.m_AppId, gameId));
            }
        }

        /// <summary>
        /// Last step of the upload chain. Whether or not the attach worked, the upload is finished
        /// and the queue advances.
        /// </summary>
        void OnLeaderboardUGCSet(LeaderboardUGCSet_t pCallback, bool bIOFailure) {
            Log.Debug(string.Format("SteamSocialPlatform.OnLeaderboardUGCSet() bIOFailure {0}, pCallback.m_eResult {1}, m_hSteamLeaderboard {2}",
                                    bIOFailure, pCallback.m_eResult, pCallback.m_hSteamLeaderboard));
            if(pCallback.m_eResult == EResult.k_EResultOK && !bIOFailure) {
                Log.Debug(string.Format("SteamSocialPlatform.OnLeaderboardUGCSet() success attaching recording to leaderboard"));
            }
            else {
                Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardUGCSet() failed attaching recording to leaderboard"));
            }
            UploadScoreComplete();
        }

        /// <summary>
        /// Third step of the upload chain. The shared file's name is the leaderboard id (see
        /// FilenameRecording), which is how the owning leaderboard is found before the file is
        /// attached as UGC to the player's entry. Both failure branches end the chain.
        /// </summary>
        private void OnRemoteStorageFileShareResult(RemoteStorageFileShareResult_t pCallback, bool bIOFailure) {
            Log.Debug(string.Format("SteamSocialPlatform.OnRemoteStorageFileShareResult() bIOFailure {0}, pCallback.m_eResult {1}, pCallback.m_hFile {2}, pCallback.m_rgchFilename {3}",
                                    bIOFailure, pCallback.m_eResult, pCallback.m_hFile, pCallback.m_rgchFilename));
            if(pCallback.m_eResult == EResult.k_EResultOK) {
                // shared recording UGC file, attach it to score
                SteamLeaderboard leaderboard = leaderboards.Find(l => l.id == pCallback.m_rgchFilename);
                if(leaderboard != null) {
                    SteamAPICall_t hSteamAPICall = SteamUserStats.AttachLeaderboardUGC(leaderboard.steamLeaderboard, pCallback.m_hFile);
                    leaderboardUGCSet.Set(hSteamAPICall);
                }
                else {
                    Log.Error(string.Format("SteamSocialPlatform.OnRemoteStorageFileShareResult() leaderboardInProcess is null, unable to upload UGC recording"));
                    UploadScoreComplete();
                }
            }
            else {
                Log.Error(string.Format("SteamSocialPlatform.OnRemoteStorageFileShareResult() failed to upload UGC recording"));
                UploadScoreComplete();
            }
        }

        /// <summary>
        /// Turns a Steam download into LeaderboardScore objects on the matching leaderboard, then
        /// raises a handled LoadLeaderboardScoresEvent carrying a copy. After an IO failure, or
        /// when no leaderboard matches, nothing is raised and only an error is logged.
        /// </summary>
        private void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure) {
            Log.Debug("SteamSocialPlatform.OnLeaderboardScoresDownloaded()");
            if(!bIOFailure) {
                string leaderboardId = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                int totalEntries = SteamUserStats.GetLeaderboardEntryCount(pCallback.m_hSteamLeaderboard);

                SteamLeaderboard leaderboard = leaderboards.Find(l => l.id == leaderboardId);
                if(leaderboard != null) {
                    // Earlier scores are dropped, so the leaderboard holds only the latest
                    // download.
                    leaderboard.scores.Clear();
                    if(pCallback.m_cEntryCount == 0) {
                        Log.Debug("SteamSocialPlatform.OnLeaderboardScoresDownloaded() no entries on requested leaderboard");
                    }
                    for(int i = 0; i < pCallback.m_cEntryCount; i++) {
                        LeaderboardEntry_t entry;
                        entry = new LeaderboardEntry_t();
                        // Sizes the details buffer; details beyond maxDetails are not read from
                        // Steam.
                        int scoreDetailsMax = LeaderboardScore.maxDetails;
                        int[] score = new int[scoreDetailsMax];
                        if(SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out entry, score, scoreDetailsMax)) {
                            LeaderboardScore newScore = new SteamLeaderboardScore(leaderboard);
                            newScore.Rank = entry.m_nGlobalRank;
                            // UserID receives the persona name, not a numeric Steam id.
                            newScore.UserID = SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                            newScore.Value = entry.m_nScore;
                            newScore.HandleUGC = entry.m_hUGC.m_UGCHandle;
                            newScore.Details.Clear();
                            // Every score ends up with exactly maxDetails entries, real details
                            // first and DetailFieldMissing as padding. With maxDetails of 3 and an
                            // entry carrying details d0 and d1, Details becomes d0, d1,
                            // DetailFieldMissing.
                            for(int j = 0; j < LeaderboardScore.maxDetails; j++) {
                                if(j < entry.m_cDetails) {
                                    Log.Verbose(string.Format("SteamSocialPlatform.OnLeaderboardScoresDownloaded() adding detail to score {0}, detail {1}, ", newScore, score[j]));
                                    newScore.Details.Add(score[j]);
                                }
                                else {
                                    Log.Verbose(string.Format("SteamSocialPlatform.OnLeaderboardScoresDownloaded() adding DetailFieldMissing to score detail {0}", newScore));
                                    newScore.Details.Add(LeaderboardScore.DetailFieldMissing);
                                }
                            }
                            leaderboard.scores.Add(newScore);
                        }
                        else {
                            Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardScoresDownloaded() failed retrieving leaderboard entries"));
                            // Stops at the first entry that cannot be read; the scores read so far
                            // are still sent.
                            break;
                        }
                    }
                    Log.Debug(string.Format("SteamSocialPlatform.OnLeaderboardScoresDownloaded() downloaded scores for leaderboard {0}", leaderboard));
                    var e = new LoadLeaderboardScoresEvent(leaderboard.id, leaderboard.kind);
                    e.Handled = true;
                    // the number of entries can be more than requested, only in that case we query individually
                    if(leaderboard.kind == BRIREVAN.Leaderboards.LeaderboardKind.Friends) {
                        // TotalEntries is normally the board's full entry count from
                        // GetLeaderboardEntryCount. Friends instead reports the number of entries
                        // actually returned, and GlobalMe with no returned scores reports 0.
                        totalEntries = pCallback.m_cEntryCount;
                    }
                    else if(leaderboard.kind == BRIREVAN.Leaderboards.LeaderboardKind.GlobalMe && leaderboard.scores.Count == 0) {
                        totalEntries = 0;
                    }
                    e.TotalEntries = totalEntries;
                    
                    // The event gets a new leaderboard object with its own list, so the Clear on
                    // the next download does not empty a list a listener still holds. The score
                    // objects themselves are shared.
                    SteamLeaderboard leaderboardCopy = new SteamLeaderboard();
                    leaderboardCopy.steamLeaderboard = leaderboard.steamLeaderboard;
                    leaderboardCopy.id = leaderboard.id;
                    leaderboardCopy.title = leaderboard.title;
                    leaderboardCopy.kind = leaderboard.kind;
                    foreach(ILeaderboardScore score in leaderboard.scores) {
                        leaderboardCopy.scores.Add(score);
                    }
                    e.Leaderboard = leaderboardCopy;
                    Events.Raise(e);
                }
                else {
                    Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardScoresDownloaded() unable to find leaderboard id {0} in leaderboards list", leaderboardId));
                }
            }
            else {
                Log.Error("SteamSocialPlatform.OnLeaderboardScoresDownloaded() failed to find leaderboard scores");
            }
        }

        #endregion

        #region ILocalUser

        /// <summary>
        /// Fills the Unity LocalUser with fixed values, id "1000" and name "Player", and starts
        /// Initializer. For a new authentication the callback is called from OnSteamStatsReceived
        /// once stats arrive. A user that is not a LocalUser reports false, and an already
        /// authenticated user reports true at once.
        /// </summary>
        public override void Authenticate(UnityEngine.SocialPlatforms.ILocalUser user, Action<bool> callback) {
            Log.Debug(string.Format("SteamSocialPlatform.Authenticate()"));
            onUserAuthenticatedCallback = callback;
            this.user = user as UnityEngine.SocialPlatforms.Impl.LocalUser;

            if(this.user != null) {
                if(!this.user.authenticated) {
                    StartCoroutine(Initializer());
                    // The user is marked authenticated right away, before Steam is ready, so a
                    // repeated call takes the already-authenticated branch.
                    this.user.SetAuthenticated(true);
                    this.user.SetUnderage(true);
                    this.user.SetUserID("1000");
                    this.user.SetUserName("Player");
                    // The id check keeps the same user from being added to users twice.
                    if(!users.Exists(u => u.id == "1000")) {
                        users.Add(this.user);
                    }
                }
                else {
                    Log.Warning("SteamSocialPlatform.Authenticate() Already Authenticated");
                    if(callback != null)
                        callback(true);
                }
            }
            else {
                if(callback != null)
                    callback(false);
            }
        }

        #endregion

        #region IAchievement

        /// <summary>
        /// Tracks progress only in the inherited achievements list; this method makes no Steam
        /// call. Progress only rises: a value equal to or below the stored one leaves the
        /// achievement untouched but still reports true.
        /// </summary>
        public override void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            Log.Debug(string.Format("SteamSocialPlatform.ReportProgress({0}, {1}, {2})", achievementID, progress, callback));
            // The early exit needs a callback; with a null callback an unauthenticated call goes
            // on to update the list.
            if(!localUser.authenticated && callback != null) {
                callback(false);
                return;
            }

            Achievement achievement = achievements.Find(a => a.id == achievementID);
            if(achievement != null) {
                if(achievement.percentCompleted < progress) {
                    // 100 or more marks completion. Reporting 50 and then 100 sets
                    // percentCompleted to 50, then to 100 and completed.
                    if(progress >= 100.0f) {
                        achievement.SetCompleted(true);
                    }
                    achievement.SetHidden(false);
                    achievement.SetLastReportedDate(DateTime.Now);
                    achievement.percentCompleted = progress;
                }
                if(callback != null)
                    callback(true);
            }
            else {
                AchievementDescription achievementDescription = achievementDescriptions.Find(ad => ad.id == achievementID);
                if(achievementDescription != null) {
                    // The first report for a known description creates the entry, completed when
                    // progress is at least 100 and not hidden; an id with no description reports
                    // false.
                    achievement = new Achievement(achievementID, progress, (progress >= 100.0f), false, DateTime.Now);
                    achievements.Add(achievement);
                    if(callback != null)
                        callback(true);
                }
                else {
                    Log.Error(string.Format("SteamSocialPlatform.ReportProgress() unable to find achievementDescription for id={0}", achievementID));
                    if(callback != null) {
                        callback(false);
                    }
                }
            }
        }

        #endregion

        #region ILeaderboard

        /// <summary>
        /// After the base report, and only when authenticated, it clears the board's old cloud
        /// recording, asks the recorder for the current one, builds the Steam score with its
        /// details and queues it for upload.
        /// </summary>
        public override void ReportScore(long score, string board, Action<bool> callback) {
            Log.Debug(string.Format("SteamSocialPlatform.ReportScore({0}, {1}, {2})", score, board, callback));
            base.ReportScore(score, board, callback);
            
            if(!localUser.authenticated) {
                return;
            }

            // we will store the current recording locally, in case our score makes it to the high score table
            string filenameRecording = FilenameRecording(board);
            // Removing the previous recording first keeps an old replay from being shared with
            // this score if no new recording gets saved.
            if(SteamRemoteStorage.FileExists(filenameRecording)) {
                if(SteamRemoteStorage.FileDelete(filenameRecording)) {
                    Log.Debug(string.Format("SteamSocialPlatform.ReportScore() removed old cache filenameRecording {0}", filenameRecording));
                }
                else {
                    Log.Error(string.Format("SteamSocialPlatform.ReportScore() failed to remove old cache filenameRecording {0}", filenameRecording));
                }
            }

            // Unhandled request; the recorder's handled answer reaches OnCommandRecorderSave,
            // which writes the new recording under this same filename.
            Events.Raise(new CommandRecorderSaveEvent() { Handled = false, Id = board });
            SteamLeaderboard leaderboardToUpload = leaderboards.Find(l => l.id == board);
            if(leaderboardToUpload != null && leaderboardToUpload.State == LeaderboardState.Ready) {
                // The score is tied to a serializer carrying only the id, not to
                // leaderboardToUpload itself.
                SteamLeaderboardScore leaderboardScore = new SteamLeaderboardScore(new LeaderboardSerializer() { id = leaderboardToUpload.id });
                leaderboardScore.Value = score;

                // Upload recording as UGC. ISteamUserStats only has support to attach UGC.    
                if(Game != null)
                {
                    // The first detail is the level's Turn minus one. The second is set from
                    // campaign flags checked in order: 3 for PerfectLevel, 2 for DesignScore, 1
                    // for LevelComplete, otherwise DetailFieldMissing. A perfect level that also
                    // has the other flags still gets 3.
                    leaderboardScore.Details.Add(Game.Campaign.Level.Turn - 1);
                    if(CampaignProgress.Instance.Current.HasFlag(CampaignProgressFlags.PerfectLevel))
                    {
                        leaderboardScore.Details.Add(3);
                    }
                    else if(CampaignProgress.Instance.Current.HasFlag(CampaignProgressFlags.DesignScore))
                    {
                        leaderboardScore.Details.Add(2);
                    }
                    else if(CampaignProgress.Instance.Current.HasFlag(CampaignProgressFlags.LevelComplete))
                    {
                        leaderboardScore.Details.Add(1);
                    }
                    else
                    {
                        leaderboardScore.Details.Add(LeaderboardScore.DetailFieldMissing);
                    }
                }
                else
                {
                    // Without a Game the score is queued with no details at all.
                    Log.Debug(string.Format("SteamSocialPlatform.ReportScore() unable to query Game for Level.Turns"));
                }

                // index is the queue length before the add, so a chain starts only when the queue
                // was empty; otherwise UploadScoreComplete starts this entry when its turn comes.
                int index = uploads.Count;
                ScoreUpload scoreUpload = new ScoreUpload() {
                    SteamLeaderboard = leaderboardToUpload,
                    SteamLeaderboardScore = leaderboardScore
                };
                Log.Debug(string.Format("SteamSocialPlatform.ReportScore() pushing scoreUpload {0}", scoreUpload));
                uploads.Add(scoreUpload);

                if(index == 0) {
                    StartCoroutine(UploadScore(scoreUpload));
                }
            }
            else {
                Log.Warning(string.Format("SteamSocialPlatform.ReportScore() unable to find valid leaderboardInProcess={0}, Offline?", board));
            }
        }

        /// <summary>
        /// Waits one frame before uploading. The long Value is cast to int for Steam, so scores
        /// must fit in an int.
        /// </summary>
        private IEnumerator UploadScore(ScoreUpload scoreUpload) {
            // next frame so that cache recording file is written first
            yield return null;

            Log.Debug(string.Format("SteamSocialPlatform.UploadScore(scoreUpload {0})", scoreUpload));
            // KeepBest makes Steam keep the better of the stored and new score;
            // OnLeaderboardScoreUploaded reads m_bScoreChanged to learn whether the new one
            // replaced it.
            SteamAPICall_t handle = SteamUserStats.UploadLeaderboardScore(scoreUpload.SteamLeaderboard.steamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest,
                                        (int)scoreUpload.SteamLeaderboardScore.Value, scoreUpload.SteamLeaderboardScore.Details.ToArray(), scoreUpload.SteamLeaderboardScore.Details.Count);
            leaderboardScoreUploaded.Set(handle);
        }

        /// <summary>
        /// Every path of the upload chain ends here once. It pops the head entry (the upload just
        /// finished), deletes that board's cloud recording, and starts the next queued upload if
        /// one is waiting.
        /// </summary>
        private void UploadScoreComplete() {
            Log.Debug(string.Format("SteamSocialPlatform.UploadScoreComplete(), uploads.Count {0}", uploads.Count));
            // housekeeping
            ScoreUpload finishedUpload = null;
            if(uploads != null && uploads.Count > 0) {
                finishedUpload = uploads[0];
                uploads.RemoveAt(0);
            }
            if(finishedUpload != null) {
                // The board's cloud recording is removed once its chain is over, whether or not it
                // was attached.
                string filenameRecording = FilenameRecording(finishedUpload.SteamLeaderboard.id);
                if(SteamRemoteStorage.FileExists(filenameRecording)) {
                    if(SteamRemoteStorage.FileDelete(filenameRecording)) {
                        Log.Debug(string.Format("SteamSocialPlatform.UploadScore() removed old cache filenameRecording {0}", filenameRecording));
                    }
                    else {
                        Log.Error(string.Format("SteamSocialPlatform.UploadScore() failed to remove old cache filenameRecording {0}", filenameRecording));
                    }
                }
            }
            else {
                Log.Error(string.Format("SteamSocialPlatform.UploadScore() failed to find finishedUpload"));
            }
            // do we have more scores to upload?
            if(uploads.Count > 0) {
                StartCoroutine(UploadScore(uploads[0]));
            }
        }

        #endregion

        #region ILocalSocialPlatform

        /// <summary>
        /// Only logs an error; no achievement state is reset.
        /// </summary>
        public override void ResetAchievements() {
            Log.Error(string.Format("SteamSocialPlatform.ResetAchievements() NOT IMPLEMENTED"));
        }

        /// <summary>
        /// Builds one Achievement per registered handler, with completion read from Steam. When
        /// GetAchievement fails the achievement is still added as incomplete. An exception stops
        /// the loop and keeps the achievements added so far.
        /// </summary>
        protected override void LoadAchievements() {
            Log.Debug(string.Format("SteamSocialPlatform.LoadAchievements()"));
            try {
                foreach(AchievementHandler achievementHandler in Achievements.achievementHandlers.Values) {
                    Achievement achievement = new Achievement();
                    achievement.id = achievementHandler.description.id;

                    bool complete = false;
                    if(SteamUserStats.GetAchievement(achievement.id, out complete)) {
                        Log.Debug(string.Format("SteamSocialPlatform.LoadAchievements() adding achievement=achievement.id={0}", achievement.id));
                    }
                    else {
                        Log.Error(string.Format("SteamSocialPlatform.LoadAchievements() failed retrieving achievement.id={0}. Is it defined on Steamworks?", achievement.id));
                    }

                    achievement.SetCompleted(complete);
                    achievement.SetHidden(achievementHandler.description.hidden);
                    achievements.Add(achievement);
                }
            }
            catch(Exception e) {
                Log.Error(string.Format("SteamSocialPlatform.LoadAchievements() failed with {0}", e.ToString()));
            }
        }

        /// <summary>
        /// Rebuilds the list from the registered leaderboard handlers. The entries are new objects,
        /// so handles resolved for earlier ones are not carried over.
        /// </summary>
        protected override void LoadLeaderboards() {
            Log.Debug(string.Format("SteamSocialPlatform.LoadLeaderboards()"));
            base.LoadLeaderboards();
            leaderboards.Clear();
            try {
                // create steam leaderboards for each registered leaderboard description
                foreach(LeaderboardHandler leaderboardHandler in Achievements.leaderboardHandlers.Values) {
                    SteamLeaderboard leaderboard = new SteamLeaderboard();
                    leaderboard.id = leaderboardHandler.description.id;
                    leaderboard.title = leaderboardHandler.description.title;
                    leaderboards.Add(leaderboard);
                    Log.Debug(string.Format("SteamSocialPlatform.LoadLeaderboards() adding leaderboard.id={0}", leaderboard.id));
                }
            }
            catch(Exception e) {
                Log.Error(string.Format("SteamSocialPlatform.LoadLeaderboards() failed with {0}", e.ToString()));
            }
        }

        #endregion

        #region Steam

        /// <summary>
        /// Starts at most one lookup per call: the first Unloaded board is marked Loading and
        /// requested, then the loop stops. For boards A, B and C, A is requested and its reply
        /// makes A Ready; Update then requests B, then C. The call after C finds no Unloaded board,
        /// requests nothing, and the chain stops because no reply sets the flag again.
        /// </summary>
        private void FindLeaderboards() {

            // find leaderboards sequentially, order of leaderboards is maintained
            foreach(SteamLeaderboard leaderboard in leaderboards) {
                if(leaderboard.State == LeaderboardState.Unloaded) {
                    leaderboard.State = LeaderboardState.Loading;

                    // Creates the board on Steam if it does not exist, with descending sort and
                    // numeric display.
                    SteamAPICall_t hSteamAPICall = SteamUserStats.FindOrCreateLeaderboard(leaderboard.id, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
                    Log.Verbose(string.Format("SteamSocialPlatform.FindLeaderboards() looking for leaderboard {0},  handle {1}", leaderboard, hSteamAPICall));
                    leaderboardFindResult.Set(hSteamAPICall);
                    break;
                }
            }
        }

        /// <summary>
        /// The board is matched by the name Steam returns. On failure the board stays Loading and
        /// is not requested again, but the flag is still set so the remaining boards keep loading.
        /// </summary>
        private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
            if(pCallback.m_bLeaderboardFound != 0 && !bIOFailure) {
                string leaderboardId = SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard);
                SteamLeaderboard leaderboard = leaderboards.Find(l => l.id == leaderboardId);
                if(leaderboard != null) {
                    leaderboard.steamLeaderboard = pCallback.m_hSteamLeaderboard;
                    leaderboard.State = LeaderboardState.Ready;
                    Log.Verbose(string.Format("SteamSocialPlatform.OnLeaderboardFindResult() found leaderboard {0}", leaderboard));
                }
                else {
                    Log.Error(string.Format("SteamSocialPlatform.OnLeaderboardFindResult() unable to find leaderboard id {0} in leaderboards list", leaderboardId));
                }
            }
            else {
                Log.Warning("SteamSocialPlatform.OnLeaderboardFindResult() failed to find leaderboard. Offline mode?");
            }
            findLeaderboards = true;
        }
        #endregion
        #region LocalSocialPlatform

        /// <summary>
        /// Waits half a second, then calls Initialize about every 1.1 seconds until Initialized
        /// becomes true, with no limit on attempts.
        /// </summary>
        protected virtual IEnumerator Initializer() {
            Log.Debug(string.Format("SteamSocialPlatform.Initializer()"));
            yield return WaitFor.Seconds(0.5f);
            while(!Initialized) {
                Initialize();
                yield return WaitFor.Seconds(1.1f);
            }
        }

        /// <summary>
        /// Drives the leaderboard lookup chain one step per find reply; nothing happens before the
        /// first stats result.
        /// </summary>
        protected virtual void Update() {
            if(!statsReceieved) {
                // we need to wait for SteamStatsReceived event to check leaderboards
                return;
            }

            // the current leaderboards search has finished, restart it
            if(findLeaderboards) {
                findLeaderboards = false;
                FindLeaderboards();
            }
        }

        /// <summary>
        /// Loads in a fixed order: achievement descriptions, then achievements, then leaderboards.
        /// </summary>
        protected override void Load() {
            Log.Debug(string.Format("SteamSocialPlatform.Load()"));

            LoadAchievementDescriptions();
            LoadAchievements();
            LoadLeaderboards();
        }

        #endregion

        /// <summary>
        /// Pairs a queued score with its leaderboard; ToString is used in the upload log lines.
        /// </summary>
        private class ScoreUpload {
            public SteamLeaderboard SteamLeaderboard {
                get; set;
            }

            public SteamLeaderboardScore SteamLeaderboardScore {
                get; set;
            }

            public override string ToString() {
                return string.Format("{0}, SteamLeaderboard {1}, SteamLeaderboardScore {2}", base.ToString(), SteamLeaderboard, SteamLeaderboardScore);
            }
        }
    }
}
