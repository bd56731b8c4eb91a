/*
 * Caches images fetched by URL as files under the app's persistent data folder, and records when
 * each was saved and how long it stays valid. One instance registers itself as Instance in Awake
 * and loads the expiration record from PlayerPrefsElite as JSON. LoadImage runs a coroutine that
 * purges expired files, then reads the image from its cached file if present or from the URL. It
 * decodes the image into a Texture2D, rewrites the cache entry and reports through the callbacks.
 * FileExpirations converts its dictionary to a list and back around serialization, because
 * JsonUtility stores neither dictionaries nor DateTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class FileService : MonoBehaviour {
    #region Fields
    private const string imageCacheFolder = "FileServiceImageCache";
    private const string expirationPlayerPrefsKey = "FileService.ExpirationData";
    /// <summary>
    /// 180 hours, that is 7.5 days, used as the lifetime of every image this class saves.
    /// </summary>
    private const int defaultExpirationHours = 180;
    #endregion

    #region Properties
    public static FileService Instance { get; private set; }

    private FileExpirations ExpirationData { get; set; }
    #endregion

    #region Unity_Methods
    private void Awake() {
        // if another instance exists, destroy it to enforce singleton pattern
        if (FileService.Instance != null && FileService.Instance != this) {
            Destroy(this);
        }
        else {
            // load metadata
            try {
                // Any failure while reading or parsing the stored JSON leaves ExpirationData null,
                // and the check below then replaces it with an empty record.
                var json = PlayerPrefsElite.GetString(expirationPlayerPrefsKey);
                this.ExpirationData = JsonUtility.FromJson<FileService.FileExpirations>(json);
            }
            catch {
                // if something goes wrong, re-create data structure
                // should only happen on first run
            }

            if (this.ExpirationData == null) {
                this.ExpirationData = new FileService.FileExpirations();
            }

            FileService.Instance = this;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Gets the cached file if it exists, regardless of expiration. Else, value should point to its source.
    /// </summary>
    public WWW GetCachedWWW(string url) {
        var filePath = this.GetFilePathFromUrl(url);
        WWW www;
        bool exists = this.FileExistsInCache(url);

        if (exists) {
            string fileUrl = "file:///" + filePath;
            www = new WWW(fileUrl);
        }
        else {
            www = new WWW(url);
        }

        return www;
    }

    public Coroutine LoadImage(string url, Action<Texture2D> successCallback, Action<Exception> failCallback) {
        // The coroutine runs on this component, so loading ends if its GameObject is deactivated
        // or the component is destroyed. The returned Coroutine can be passed to StopLoading.
        return this.StartCoroutine(this.LoadImage_Coroutine(url, successCallback, failCallback));
    }

    public void StopLoading(Coroutine operation) {
        this.StopCoroutine(operation);
    }

    public void ClearExpiredFromCache() {
        List<string> keysToRemove = new List<string>();

        // create temporary list of keys to remove, to avoid modifying collection while iterating
        foreach (KeyValuePair<string, FileExpirationData> entry in this.ExpirationData.files) {
            if (this.FileIsExpired(entry.Key)) {
                keysToRemove.Add(entry.Key);
            }
        }

        // remove expired keys
        for (int i = 0; i < keysToRemove.Count; i++) {
            this.RemoveImageFromCache(keysToRemove[i]);
        }

        // The record is written back even when nothing was removed.
        this.ExpirationData.SaveChanges();
    }
    #endregion

    #region Coroutines
    IEnumerator LoadImage_Coroutine(string url, Action<Texture2D> successCallback, Action<Exception> failCallback) {
        // clear expired each load to limit the number of writes to once every image load
        this.ClearExpiredFromCache();

        var www = this.GetCachedWWW(url);
        yield return www;

        var error = www.error;
        if (string.IsNullOrEmpty(error)) {
            // The 32x32 size is only a starting value; LoadImageIntoTexture replaces it with the
            // image's own size.
            var texture = new Texture2D(32, 32);

            try {
                www.LoadImageIntoTexture(texture);
                // Every successful load rewrites the file, even when it was read from the cache.
                // This resets its write time and so restarts its expiry.
                this.SaveImageToCache(url, www.bytes, expirationInHour: defaultExpirationHours);

                // finish
                if (successCallback != null)
                    successCallback(texture);
            }
            catch {
                // Any exception from decoding, from caching or from successCallback itself lands
                // here and is reported as a FormatException.
                failCallback?.Invoke(new FormatException("File could not be parsed into Texture2D."));
            }
        }
        else {
            failCallback?.Invoke(new Exception(error));
        }

        // Disposed on both paths, after the callbacks have run.
        www.Dispose();
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Age is measured from the file's last write time, not from the stored saveTime. With a limit
    /// of 180 hours, a file written 181 hours ago is expired. A URL with no record, or a file whose
    /// time cannot be read, counts as expired.
    /// </summary>
    private bool FileIsExpired(string url) {
        // no key exists; file should not exist
        if (this.ExpirationData.files.ContainsKey(url)) {
            var data = this.ExpirationData.files[url];
            var filePath = this.GetFilePathFromUrl(url);

            try {
                var fileTime = File.GetLastWriteTimeUtc(filePath);
                var timeNow = DateTime.UtcNow;
                var age = timeNow.Subtract(fileTime).TotalHours;

                return age > data.expirationInHours;
            }
            catch {
                // should not happen, but return as expired to reload data regardless
                return true;
            }
        }
        else {
            return true;
        }
    }

    private void RemoveImageFromCache(string url) {
        // The record entry is removed only after the file is deleted. If the file is already gone,
        // the entry stays in place.
        if (this.FileExistsInCache(url)) {
            var filePath = this.GetFilePathFromUrl(url);

            try {
                File.Delete(filePath);
                if (this.ExpirationData.files.ContainsKey(url)) {
                    this.ExpirationData.files.Remove(url);
                }
            }
            catch {
                // not essential, swallow. worst case, file remains cached
            }
        }
    }

    private void SaveImageToCache(string url, byte[] bytes, int expirationInHour = defaultExpirationHours) {
        var filePath = this.GetFilePathFromUrl(url);

        // save file
        try {
            // Creates the cache folder on the first save; if the folder already exists, nothing
            // changes.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllBytes(filePath, bytes);

            FileExpirationData data;
            // An existing entry keeps its original expirationInHours; only its saveTime is
            // refreshed.
            if (this.ExpirationData.files.ContainsKey(url)) {
                data = this.ExpirationData.files[url];
            }
            else {
                data = new FileExpirationData(expirationInHour);
                this.ExpirationData.files.Add(url, data);
            }

            // update expiration
            data.saveTime = DateTime.UtcNow;

            // save changes
            this.ExpirationData.SaveChanges();
        }
        catch {
            // should not happen. if something goes wrong, nothing is reported and no changes will have been saved to cache
        }
    }

    private string GetFilePathFromUrl(string url) {
        var cacheFolderPath = Application.persistentDataPath;
        var urlBytes = Encoding.UTF8.GetBytes(url);

        // create folder path
        var filePath = Application.persistentDataPath;
        // The file name is the Base64 of the URL's UTF-8 bytes with '/' turned into '_', because a
        // '/' from Base64 would split the path. For the URL a, the byte 0x61 gives YQ==.
        filePath += Path.DirectorySeparatorChar + imageCacheFolder + Path.DirectorySeparatorChar + Convert.ToBase64String(urlBytes).Replace('/', '_');

        return filePath;
    }

    private bool FileExistsInCache(string url) {
        var filePath = this.GetFilePathFromUrl(url);
        return File.Exists(filePath);
    }
    #endregion

    #region Data
    [Serializable]
    public class FileExpirations : ISerializationCallbackReceiver {
        public Dictionary<string, FileExpirationData> files = new Dictionary<string, FileExpirationData>();
        public List<FileExpirationData> entries = new List<FileExpirationData>();

        public void OnBeforeSerialize() {
            // Copies each dictionary key into its entry's url and saveTime into saveTicks, so
            // JsonUtility can store the list.
            entries = files.Select(p => { p.Value.url = p.Key; p.Value.saveTicks = p.Value.saveTime.Ticks; return p.Value; }).ToList();
        }

        public void OnAfterDeserialize() {
            // Rebuilds the dictionary keyed by url and restores saveTime as UTC from the ticks.
            // Duplicate urls in entries make ToDictionary throw.
            files = entries.ToDictionary(e => e.url, e => { e.saveTime = new DateTime(e.saveTicks, DateTimeKind.Utc); return e; });
        }

        public void SaveChanges() {
            // Serializing triggers OnBeforeSerialize, so entries are refreshed from files before
            // the JSON is stored.
            var json = JsonUtility.ToJson(this);
            PlayerPrefsElite.SetString(expirationPlayerPrefsKey, json);
        }
    }

    [Serializable]
    public class FileExpirationData {
        /// <summary>
        /// Always stored in UTC
        /// </summary>
        public DateTime saveTime = DateTime.UtcNow;
        /// <summary>
        /// Hours a file stays valid, compared against the file's age in FileIsExpired.
        /// </summary>
        public float expirationInHours;
        public string url;
        /// <summary>
        /// Ticks copy of saveTime; this is the form that reaches the JSON.
        /// </summary>
        public long saveTicks;

        public FileExpirationData(float expirationTime) {
            this.expirationInHours = expirationTime;
        }
    }
    #endregion
}
