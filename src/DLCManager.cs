/*
 * Keeps the in-memory list of DLC packs in step with a remote table of contents in Firebase
 * Storage, and mirrors that list to a local CSV file. Initialize must run first to build the
 * storage references, and InitialLoad then loads the packs listed in the local file through
 * DLC.LocalLoadUtility. After that, Update checks the remote table's metadata at most every two
 * hours, and only while online. A changed timestamp downloads the remote table; otherwise the
 * local one is reused, and either table goes to DLC.DownloadUtility. The syncing flag prevents
 * overlapping syncs; the failure branches and the utility callbacks clear it, and successful syncs
 * rewrite the local file through FlushToC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DLCManager : MonoBehaviour {
    const string tocPath = "ToC.csv";
    /// <summary>
    /// This byte limit is passed to GetBytesAsync for the remote table: 5 * 1024 * 1024 = 5,242,880
    /// bytes.
    /// </summary>
    public const long maxDownloadSize = 5 * 1024 * 1024; // 5 MB

    static DLCManager _instance;

    /// <summary>
    /// This is the local copy of the table of contents, which FlushToC writes in CSV form despite
    /// the .dat name.
    /// </summary>
    static string LocalToCFile {
        get { return System.IO.Path.Combine(Application.persistentDataPath, "dlc.dat"); }
    }

    public static DLCManager Instance {
        get {
            // The instance is looked up lazily on the OnlineServices GameObject; ResetInstance
            // clears the cached reference so that the next access looks it up again.
            if (_instance == null) {
                _instance = GameObject.Find("OnlineServices").GetComponent<DLCManager>();
            }

            // Every access re-enables the component, so Update keeps running.
            if (!_instance.enabled) {
                _instance.enabled = true;
            }

            return _instance;
        }
    }
    
    public static void ResetInstance() {
        _instance = null;
    }

    // DLC root
    public Firebase.Storage.StorageReference dlcFolderRef { get; protected set; }

    // Actual table of contents
    Firebase.Storage.StorageReference tocFileRef;

    // DLC packs currently loaded
    public List<DLCEntry> entries { get; protected set; }

    // Last sync
    public System.DateTime lastModified;
    /// <summary>
    /// Holds the remote timestamp between reading the metadata and a successful download, and is
    /// then copied into lastModified.
    /// </summary>
    private System.DateTime cachedTimeStamp;
    /// <summary>
    /// 2 * 60 * 60 = 7200 seconds between sync checks.
    /// </summary>
    const float syncPeriod = 2 * 60 * 60; // 2 hours in seconds
    /// <summary>
    /// Starts at DateTime.MinValue, so the first Update after Initialize passes the period check.
    /// </summary>
    System.DateTime lastSync;

    // Locks syncing mechanism
    bool syncing;

    // Control initialization
    bool initialized;

    public void Awake() {
        // The list is created in Awake so that OnPackLoaded and FlushToC can use it before
        // Initialize runs.
        entries = new List<DLCEntry>();
    }

    public void Initialize() {
        // Get the download folder
        try {
            // The root url is a CommonUtils string chosen by build type, followed by /dlc/, the
            // platform folder and a trailing slash.
            string environment = CommonUtils.GetString(CommonUtils.BetaBuild ? "frbbeta" : "frb");
            string propUrl = environment + "/dlc/" + GetPlatformString() + "/";

            dlcFolderRef = Firebase.Storage.FirebaseStorage.DefaultInstance.GetReferenceFromUrl(propUrl);
            tocFileRef = dlcFolderRef.Child(tocPath);

            // This is only set once both references are built; otherwise Update never syncs.
            initialized = true;
        } catch (System.Exception e) {
            // Failures are reported to GameAnalytics with the stack trace and are not rethrown.
            GameAnalyticsSDK.Events.GA_Debug.HandleLog("[DLCManager] Cannot initialize: ", e.StackTrace.ToString(), LogType.Exception);
        }
    }

    public IEnumerator InitialLoad() {
        // Keeping syncing true stops Update from starting a remote sync while the local packs
        // load.
        syncing = true;
        bool isDone = false;

        UnityAction<bool> callback = (success) => {
            if (success) {
                Debug.LogWarning("[DLCManager] Successfully loaded DLC packs.");
            } else {
                Debug.LogWarning("[DLCManager] Failed to load DLC packs.");
            }

            isDone = true;
        };

        List<CSVData> data = LoadToCFile();

        if (data == null) {
            syncing = false;
            yield break;
        }

        // The utility reports completion through callback, which sets isDone; no reference to the
        // utility is kept here.
        new DLC.LocalLoadUtility(this, data, callback);

        while (!isDone) {
            yield return null;
        }

        syncing = false;
    }

    List<CSVData> LoadToCFile() {
        // Load from our binary
        if (!System.IO.File.Exists(LocalToCFile)) {
            Debug.LogWarning("[DLCManager] No table of contents to perform load on.");
            // A missing file resets lastModified, so the next remote check sees a different
            // timestamp and downloads the table.
            lastModified = default(System.DateTime);
            syncing = false;
            return null; // There's nothing to load
        }

        try {
            CSVReadAction reader = new CSVReadAction(LocalToCFile);
            return reader.data;
        } catch (System.Exception e) {
            Debug.LogWarning("[DLCManager] Could not parse CSV file: " + e.ToString());
            // An unreadable file clears entries and resets lastSync to MinValue, so the next
            // Update checks the remote table at once.
            entries.Clear();
            lastSync = System.DateTime.MinValue;
            syncing = false;
            return null;
        }
    }

    // Download latest browseable content
    public void Update() {
        if (!initialized) {
            return;
        }

        // Locked
        if (syncing) {
            return;
        }

        // Invalid folder
        if (dlcFolderRef == null) {
            return;
        }

        // With lastSync at MinValue, the elapsed seconds far exceed 7200, so a check runs as soon
        // as internet is available.
        if ((System.DateTime.Now - lastSync).TotalSeconds > syncPeriod && NetworkWatcher.Instance.hasInternet) {
            syncing = true;
            // The callbacks touch the engine and the sync fields, so they run on the main thread.
            tocFileRef.GetMetadataAsync().ContinueWith(OnMetaRetrieved, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }
    }

    void OnMetaRetrieved(System.Threading.Tasks.Task<Firebase.Storage.StorageMetadata> task) {
        if (task.IsFaulted || task.IsCanceled) {
            syncing = false;
            return;
        }

        Firebase.Storage.StorageMetadata meta = task.Result;
        // Both timestamps are compared through their DateTime.ToBinary encodings, so any
        // difference counts as an update, not only a newer remote time.
        System.Double lastModifiedFB = lastModified.ToBinary();

        System.Double cachedFBTimestamp = meta.UpdatedTimeMillis.ToBinary();
        bool isUpdated = (lastModifiedFB != cachedFBTimestamp);

        // Check against the timestamp we have locally
        if (isUpdated) {
            // The timestamp is held aside and only promoted to lastModified when the download
            // utility reports success, so a failed sync is retried later.
            cachedTimeStamp = meta.UpdatedTimeMillis;
            tocFileRef.GetBytesAsync(maxDownloadSize).ContinueWith(OnToCRetrieved, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        } else {
            // Load updated information
            List<CSVData> data = LoadToCFile();

            // When the remote table is unchanged, packs are processed from the local table
            // instead.
            if (data != null) {
                new DLC.DownloadUtility(this, data, delegate(bool success) {
                    
                    if (success) {
                        FlushToC();
                    }

                    syncing = false;
                    lastSync = System.DateTime.Now;
                });
            } else {
                // lastSync still advances here, so this case is not retried until the next period.
                Debug.LogError("[DLCManager] No ToC data saved locally, although timestamp is valid.");
                syncing = false;
                lastSync = System.DateTime.Now;
            }
        }
    }

    void OnToCRetrieved(System.Threading.Tasks.Task<byte[]> task) {
        if (task.IsFaulted || task.IsCanceled) {
            syncing = false;
            return;
        }

        // Read it
        try {
            // Parse errors land in the catch below, which releases the lock without touching
            // lastSync, so the next Update tries again.
            CSVReadAction reader = new CSVReadAction(task.Result);
            List<CSVData> data = reader.data;

            // Prepare progress for downloading
            if (data != null) {
                new DLC.DownloadUtility(this, data, delegate(bool success) {
                    if (success) {
                        lastModified = cachedTimeStamp;
                        FlushToC();
                    }

                    syncing = false;
                    lastSync = System.DateTime.Now;
                });
            } else {
                syncing = false;
            }
        } catch (System.Exception e) {
            Debug.LogWarning("[DLCManager] Failed to parse remote ToC: " + e.Message);
            syncing = false;
        }
    }

    public void OnPackLoaded(DLCEntry pack, bool flushToC = false) {
        // Save the pack to our in-memory database
        if (entries.Contains(pack)) {
            Debug.LogWarning("[DLCManager] Pack loaded, but it was already present.");
            return;
        }

        entries.Add(pack);

        // Callers decide whether the file is rewritten after each pack; the sync paths flush once
        // at the end instead.
        if (flushToC) {
            FlushToC();
        }
    }

    public void FlushToC() {
        // No entries confirmed
        if (entries.Count == 0) {
            // An empty entry list deletes the local file, so the next InitialLoad finds nothing to
            // load.
            System.IO.File.Delete(LocalToCFile);
            return;
        }

        // Write from our in-memory database
        CSVWriter writer = new CSVWriter(LocalToCFile);
        
        for (int i = 0; i < entries.Count; i++) {
            DLCEntry entry = entries[i];

            // Add headers
            if (i == 0) {
                writer.WriteField("PACK_NAME");
                writer.WriteField("URL");
                writer.WriteField("VERSION");
                writer.FinishLine();
            }

            Dictionary<string, string> lineInput = new Dictionary<string, string>() {
                { "PACK_NAME", entry.packName },
                { "URL", entry.url },
                { "VERSION", entry.version + string.Empty },
            };

            // The version is written as a decimal string, and the constructor parses it back with
            // IntValue.
            writer.WriteLineWithDictionary(lineInput);
        }


        writer.Flush();
    }

    public void InvalidateToCStamp() {
        // Resetting both values makes the next Update run a check and treat the remote table as
        // changed, which forces a full download.
        lastModified = default(System.DateTime);
        lastSync = default(System.DateTime);
    }

    public void UnloadAllResources() {
        foreach (DLCEntry entry in entries) {
            // Entries stay in the list with bundle cleared, so Load can run for them again.
            entry.UnloadResources();
        }
    }

    static string GetPlatformString() {
        // Picks the storage folder for the runtime: Windows shares the Android folder, and any
        // other platform gets null.
        switch (Application.platform) {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.Android:
                return "AndroidETC2";
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                return "iOS";

            default:
                return null;
        }
    }
}
