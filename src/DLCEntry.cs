/*
 * Describes one downloadable pack, built from a table-of-contents row, and drives its retrieval.
 * Download first resolves a download url from storage metadata, then hands off to Load, which
 * fetches the asset bundle through Unity's versioned cache and registers its contents. The two
 * steps coordinate through the isBusy flag: the metadata continuation clears it, and that lets the
 * coroutine stop polling. LoadResources classifies every asset name in the bundle by its folder
 * and routes backgrounds and images to the background manager, locale tables to Locale, and
 * monster files to a DLCMonsterLoader that is committed once at the end. A successful load posts
 * dlcBundleDownloaded, then invokes the caller's callback.
 */
using System;
using System.Collections;
using Firebase.Storage;
using UnityEngine;
using UnityEngine.Events;

public class DLCEntry {
    // Pack being described
    public string packName { get; protected set; }

    // Download URL (token-driven)
    public string url { get; protected set; }

    // Version number of the pack
    public int version { get; protected set; }

    // Main resource type contained in this pack
    public ResourceType bundleType { get; protected set; }

    // Actual asset bundle when it's loaded
    public AssetBundle bundle { get; protected set; }

    // Whether the pack is cached
    public bool isAvailable { get; protected set; }

    // File RFereence to that pack
    Firebase.Storage.StorageReference fileRef;

    // Is the pack busy (making web requests, etc)?
    bool isBusy;




    ///
    /// Constructor/Adders
    ///

    public DLCEntry(CSVData data) {
        // The row must supply PACK_NAME, URL and VERSION columns; VERSION is parsed as an integer
        // and becomes the cache version key.
        packName = data["PACK_NAME"];
        url = data["URL"];
        version = data.IntValue("VERSION");

        // The type is only known once LoadResources has scanned the bundle, so it starts as
        // Unknown.
        bundleType = ResourceType.Unknown;

        // isAvailable records whether Unity's cache already holds this exact url and version pair;
        // a null url always counts as not cached.
        if (url != null && Caching.IsVersionCached(url, version)) {
            isAvailable = true;
        } else {
            isAvailable = false;
        }
    }

    // Check if this pack's version is better than another one
    public bool ShouldUpdate(DLCEntry newEntry) {
        // Entries for different packs are never treated as updates of each other; a warning is
        // logged and false is returned.
        if (packName != newEntry.packName) {
            Debug.LogWarning("[DLCEntry] Comparing two entries with different pack names: " + packName + " vs " + newEntry.packName);
            return false;
        }

        // Only a strictly higher new version triggers an update: ours 3 against new 4 returns
        // true, while 3 against 3 returns false.
        if (version >= newEntry.version) {
            // Ours is better or equal to the new one
            return false;
        }

        return true;
    }

    // Update this entry's data
    public void UpdateFrom(DLCEntry newEntry) {
        // This is the same version test as ShouldUpdate, but without the pack name check.
        if (version >= newEntry.version) {
            // No updates needed
            return;
        }

        Debug.Log("[DLCEntry] Pack '" + packName + "' requires update. (from " + version + " to " + newEntry.version + ")");

        // Logic:
        // This will automatically invalidate the cached version if there's any
        url = null;
        // With the url cleared, Load rejects this entry until Download resolves a fresh url, and
        // the raised version (for example 3 to 4) makes the cache lookup key on the new version.
        version = newEntry.version;
        isAvailable = false;
    }




    ///
    /// Data retrieval methods
    ///

    // Download this entry's data files
    public IEnumerator Download(StorageReference parentRef, UnityAction<DLCEntry> callback) {
        // Without connectivity the coroutine ends at once and the callback is never invoked.
        if (!NetworkWatcher.Instance.hasInternet) {
            Debug.LogWarning("[DLCEntry] Cannot download pack " + packName + " without internet.");
            yield break;
        }

        // OnMetaRetrieved clears isBusy whether the metadata request succeeds or fails, which ends
        // the polling loop below.
        isBusy = true;
        fileRef = parentRef.Child(packName);

        // The continuation only writes url and isBusy; the coroutine picks up both on its next
        // frame.
        fileRef.GetMetadataAsync().ContinueWith(OnMetaRetrieved);

        // Polls once per frame until the metadata continuation has finished.
        while (isBusy) {
            yield return null;
        }

        // If the metadata request failed, url keeps its previous value, so Load either retries
        // with the old url or rejects it.
        isBusy = true;
        // Load clears isBusy on every exit path, including each early failure.
        yield return Load(callback);
    }

    void OnMetaRetrieved(System.Threading.Tasks.Task<StorageMetadata> task) {
        if (task.IsFaulted || task.IsCanceled) {
            isBusy = false;
            return;
        }

        StorageMetadata meta = task.Result;

        // The metadata's download url replaces whatever url the table of contents supplied.
        url = meta.DownloadUrl.ToString();
        isBusy = false;
    }

    // Attempt a load from either the saved data or cache
    public IEnumerator Load(UnityAction<DLCEntry> callback) {
        // Wait for the Caching API to be available
        while (!Caching.ready) {
            yield return null;
        }

        // Make sure we have a valid url
        if (url == null || url == string.Empty || url == "#ERROR") {
            // The string #ERROR is rejected just like a null or empty url; the callback is not
            // invoked on this path.
            Debug.LogError("[DLCEntry] Could not load pack: " + packName + ". Url is invalid.");
            isBusy = false;
            yield break;
        }

        // Make sure we don't already have a bundle loaded
        if (bundle != null) {
            // A second Load on the same entry is refused; UnloadResources has to clear bundle
            // before the pack can load again.
            Debug.LogError("[DLCEntry] Bundle " + packName + " is already loaded. Will not attempt to reload.");
            isBusy = false;
            yield break;
        }

        // Load it
        WWW request = WWW.LoadFromCacheOrDownload(url, version);

        // LoadFromCacheOrDownload returns the cached bundle when this url and version are already
        // cached; otherwise it downloads the bundle and caches it.
        yield return request;

        // On a download error the bundle stays null and the callback is skipped.
        if (!string.IsNullOrEmpty(request.error)) {
            Debug.LogWarning("[DLCEntry] Failed to download the AssetBundle: " + request.error);
            isBusy = false;
            yield break;
        }

        bundle = request.assetBundle;
        // Resources are registered before the notification and the callback, so listeners can
        // already find them.
        LoadResources();

        // Notify!
        NotificationCenter.PostNotification("dlcBundleDownloaded", this);
        Debug.Log("[DLCEntry] " + packName + " successfully loaded.");

        isBusy = false;

        if (callback != null) {
            callback(this);
        }
    }





    ///
    /// Resource handlers
    ///

    public void LoadResources() {
        // One monster loader gathers prefabs, portraits and tables across all assets, because a
        // monster is only complete once several of its files have been seen.
        DLCMonsterLoader monLoader = new DLCMonsterLoader();
        string[] names = bundle.GetAllAssetNames();

        for (int i = 0; i < names.Length; i++) {
            // Skip non-content files
            string resourceName = string.Empty;
            // bundleType is overwritten for every asset, so after the loop it holds the type of
            // the last name scanned, and CanHotReload reads that value.
            bundleType = ParseResourcePath(names[i], ref resourceName);

            if (bundleType == ResourceType.Background) {
                BackgroundManager bm = GraphicsManager.Instance.backgrounds;

                // A background name that is already known is not registered again; only the asset
                // path is stored at this point, not a loaded asset.
                if (!bm.Has(resourceName, true)) {
                    bm.AddBackgroundRef(resourceName, names[i]);
                }

            } else if (bundleType == ResourceType.Image) {
                BackgroundManager bm = GraphicsManager.Instance.backgrounds;

                if (!bm.Has(resourceName, false)) {
                    bm.AddImageRef(resourceName, names[i]);
                }
            } else if (bundleType == ResourceType.Locale) {
                // Unlike backgrounds and images, locale tables are loaded and parsed right away
                // and merged into Locale.
                TextAsset text = bundle.LoadAsset<TextAsset>(names[i]);
                CSVReadAction reader = new CSVReadAction(text.bytes);

                Locale.AppendStrings(reader.data, true);
            } else if (bundleType == ResourceType.Monster) {
                monLoader.AppendResource(bundle, resourceName, names[i]); // It's from our bundle
            } else {
                Debug.LogWarning("[DLCEntry] Unknown resource at " + names[i]);
            }
        }

        // Commit registers only those monsters whose prefab and portrait were both found.
        monLoader.Commit();
    }

    public void UnloadResources() {
        if (bundle != null) {
            // Unload(true) also destroys the objects already loaded from the bundle, so prefabs
            // and textures registered from it become invalid.
            bundle.Unload(true);
            bundle = null;
        }
    }

    public bool CanHotReload() {
        // Only the Locale type reports hot reload; because bundleType holds the last scanned
        // asset's type, a mixed bundle answers according to its last asset.
        if (bundleType == ResourceType.Locale) {
            return true;
        }

        return false;
    }

    static ResourceType ParseResourcePath(string path, ref string name) {
        // For example, assets/assetbundles/pack1/backgrounds/sky.png becomes
        // pack1/backgrounds/sky.png, which splits into three parts and yields Background with the
        // name sky.
        path = path.Replace("assets/assetbundles/", string.Empty);
        string[] paths = path.Split('/');

        // At least three segments are required: a leading folder, the type folder at index 1, and
        // a file name; anything shallower is Unknown.
        if (paths.Length > 2) {
            if (paths[1] == "backgrounds") {
                name = paths[paths.Length - 1];
                int extStart = name.LastIndexOf(".");

                // Backgrounds and images lose their extension, while locale and monster names keep
                // it; DLCMonsterLoader matches names such as monsterstoc.txt on that full form.
                name = name.Substring(0, extStart);

                return ResourceType.Background;
            } else if (paths[1] == "images") {
                name = paths[paths.Length - 1];
                int extStart = name.LastIndexOf(".");

                name = name.Substring(0, extStart);
                return ResourceType.Image;
            } else if (paths[1] == "locale") {
                name = paths[paths.Length - 1];
                return ResourceType.Locale;
            } else if (paths[1] == "monsters") {
                name = paths[paths.Length - 1];
                return ResourceType.Monster;
            }

            return ResourceType.Unknown;
        }

        return ResourceType.Unknown;
    }

    /// <summary>
    /// Unknown is 0, so default(ResourceType) is Unknown.
    /// </summary>
    public enum ResourceType 
    {
        Unknown = 0, // Invalid

        Background = 1,
        Image = 2,
        Locale = 3,
        Monster = 4,
    }
}
