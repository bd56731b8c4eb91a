// Stands in for the AWS SDK for Unity's Cognito Identity and Cognito Sync (namespaces Amazon, Amazon.CognitoIdentity,
// Amazon.CognitoIdentity.Model, Amazon.CognitoSync, Amazon.CognitoSync.SyncManager), with only what src calls. No AWS
// package is served, so this is a local replacement:
// - The "cloud" is a folder on this machine: COGNITO_CLOUD_PATH, else ~/.cognito-cloud (CognitoCloud.Folder). It keeps
//   the developer identities (a stable identity id per provider user), the login tokens issued for them, and each
//   identity's datasets. CognitoCloud.GetOpenIdTokenForDeveloperIdentity is the call a developer's own server makes to
//   get a token for a user; the other CognitoCloud members let the host read and change the cloud copy as another
//   device would.
// - CognitoAWSCredentials resolves its identity from its logins: a known, unexpired token gives its identity; an
//   unknown or expired one, or no login at all, gives NotAuthorizedException. The last identity is cached on disk.
// - A Dataset keeps its records on disk per identity (Application.persistentDataPath/CognitoSync/<identity>/<name>.json).
//   SynchronizeAsync reconciles them with the cloud copy on a later frame, on the main thread, and then raises exactly
//   one of OnSyncSuccess or OnSyncFailure: failure when offline (Application.internetReachability NotReachable) or
//   without a valid login; OnSyncConflict first for records changed both here and in the cloud since the last sync;
//   OnDatasetDeleted first when the cloud copy was deleted since (true drops the local records, false uploads them again).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Amazon {
	public class RegionEndpoint {
		static readonly Dictionary<string, RegionEndpoint> known = new Dictionary<string, RegionEndpoint>();
		public static readonly RegionEndpoint USEast1 = GetBySystemName("us-east-1");
		public string SystemName { get; private set; }

		public static RegionEndpoint GetBySystemName(string systemName) {
			RegionEndpoint r;
			if (!known.TryGetValue(systemName, out r)) known[systemName] = r = new RegionEndpoint { SystemName = systemName };
			return r;
		}
	}

	public static class AWSConfigs {
		public enum HttpClientOption { UnityWebRequest }
		public static HttpClientOption HttpClient;
	}

	// The SDK's main-thread helper; here the frame loop's ThirdPartyDriver does that work.
	public class UnityInitializer : MonoBehaviour {
		public static void AttachToGameObject(GameObject gameObject) {
			if (gameObject.GetComponent<UnityInitializer>() == null) gameObject.AddComponent<UnityInitializer>();
		}
	}
}

namespace Amazon.CognitoIdentity.Model {
	public class NotAuthorizedException : Exception {
		public NotAuthorizedException(string message) : base(message) { }
	}
}

namespace Amazon.CognitoIdentity {
	using Amazon.CognitoIdentity.Model;

	public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);

	public class AmazonCognitoIdentityResult<T> {
		public Exception Exception { get; internal set; }
		public T Response { get; internal set; }
	}

	// The cloud stand-in's folder and its management calls (host, tests and the developer's server stand-in).
	public static class CognitoCloud {
		static string folder;
		public static string Folder {
			get {
				string f = folder ?? Environment.GetEnvironmentVariable("COGNITO_CLOUD_PATH");
				if (string.IsNullOrEmpty(f)) f = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cognito-cloud");
				return f;
			}
			set { folder = value; }
		}
		// How long an issued token is accepted.
		public static TimeSpan TokenDuration = TimeSpan.FromHours(1);

		internal static string Hash(string text) { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))); }
		static string Place(string dir, string name) { string d = Path.Combine(Folder, dir); Directory.CreateDirectory(d); return Path.Combine(d, name); }

		// As Cognito's GetOpenIdTokenForDeveloperIdentity: the user's identity (the same one every time, created on first
		// use) and a new login token for it.
		public static string GetOpenIdTokenForDeveloperIdentity(string developerProvider, string userId, out string identityId) {
			string userFile = Place("users", Hash(developerProvider + "\n" + userId));
			if (File.Exists(userFile)) identityId = File.ReadAllText(userFile);
			else File.WriteAllText(userFile, identityId = "us-east-1:" + Guid.NewGuid());
			string token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
			File.WriteAllText(Place("tokens", Hash(token)), identityId + "\n" + (DateTime.UtcNow + TokenDuration).Ticks);
			return token;
		}

		internal static string IdentityOfToken(string token) {
			string file = Path.Combine(Folder, "tokens", Hash(token ?? ""));
			if (!File.Exists(file)) throw new NotAuthorizedException("Invalid login token. Not a valid OpenId Connect identity token.");
			string[] parts = File.ReadAllText(file).Split('\n');
			if (DateTime.UtcNow.Ticks > long.Parse(parts[1])) throw new NotAuthorizedException("Invalid login token. Token expired.");
			return parts[0];
		}

		internal static string DatasetFile(string identityId, string dataset) { return Place(identityId.Replace(':', '_'), dataset + ".json"); }

		// The cloud copy of a record (null when missing or deleted).
		public static string GetRecord(string identityId, string dataset, string key) {
			CognitoSync.SyncManager.StoredRecord r;
			return CognitoSync.SyncManager.StoredDataset.Load(DatasetFile(identityId, dataset)).Records.TryGetValue(key, out r) ? r.Value : null;
		}

		// Writes a record into the cloud copy, as a sync from another device would (null deletes it).
		public static void PutRecord(string identityId, string dataset, string key, string value) {
			string file = DatasetFile(identityId, dataset);
			var d = CognitoSync.SyncManager.StoredDataset.Load(file);
			d.Deleted = false;
			d.Records[key] = new CognitoSync.SyncManager.StoredRecord { Value = value, SyncCount = ++d.SyncCount };
			d.Save(file);
		}
	}

	public class CognitoAWSCredentials {
		readonly Dictionary<string, string> logins = new Dictionary<string, string>();
		internal string identityId;
		public TimeSpan PreemptExpiryTime { get; set; }

		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) {
			string cached = CacheFile;
			if (File.Exists(cached)) identityId = File.ReadAllText(cached);
		}

		static string CacheFile {
			get { string d = Path.Combine(Application.persistentDataPath, "CognitoSync"); Directory.CreateDirectory(d); return Path.Combine(d, "identity.txt"); }
		}

		public string[] CurrentLoginProviders { get { return logins.Keys.ToArray(); } }
		public bool ContainsProvider(string providerName) { return logins.ContainsKey(providerName); }
		public void AddLogin(string providerName, string token) { logins[providerName] = token; }
		public void RemoveLogin(string providerName) { logins.Remove(providerName); }

		// Forgets the cached identity; the logins stay.
		public void ClearCredentials() {
			identityId = null;
			File.Delete(CacheFile);
		}

		// On a later frame: the identity of the logins, or the cached one when there is no login.
		public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback) {
			ThirdPartyDriver.Later(() => {
				var result = new AmazonCognitoIdentityResult<string>();
				try { result.Response = Resolve(true); } catch (Exception e) { result.Exception = e; }
				callback(result);
			});
		}

		internal string Resolve(bool cachedWithoutLogin) {
			if (logins.Count == 0) {
				if (cachedWithoutLogin && identityId != null) return identityId;
				throw new NotAuthorizedException("Unauthenticated access is not supported for this identity pool.");
			}
			string id = null;
			foreach (string token in logins.Values) id = id ?? CognitoCloud.IdentityOfToken(token);
			if (id != identityId) {
				identityId = id;
				File.WriteAllText(CacheFile, id);
			}
			return id;
		}
	}
}

namespace Amazon.CognitoSync {
	public class AmazonCognitoSyncConfig {
		public RegionEndpoint RegionEndpoint { get; set; }
	}
}

namespace Amazon.CognitoSync.SyncManager {
	using Amazon.CognitoIdentity;

	internal class StoredRecord {
		public string Value;
		public long SyncCount;
		public bool Modified;
	}

	// A dataset as kept on disk, both the local copy (SyncCount = the cloud's count at the last sync, Deleted = deleted
	// here, not yet in the cloud) and the cloud copy (SyncCount counts its changes, Deleted = deleted there).
	internal class StoredDataset {
		public long SyncCount;
		public bool Deleted;
		public Dictionary<string, StoredRecord> Records = new Dictionary<string, StoredRecord>();

		internal static StoredDataset Load(string file) {
			return File.Exists(file) ? JsonConvert.DeserializeObject<StoredDataset>(File.ReadAllText(file)) : new StoredDataset();
		}
		internal void Save(string file) { File.WriteAllText(file, JsonConvert.SerializeObject(this)); }
	}

	public class Record {
		public string Key { get; private set; }
		internal readonly string Value;
		internal readonly long SyncCount;
		public bool IsDeleted { get { return Value == null; } }
		internal Record(string key, StoredRecord r) { Key = key; Value = r.Value; SyncCount = r.SyncCount; }
	}

	public class SyncConflict {
		internal readonly Record local, remote;
		internal SyncConflict(Record local, Record remote) { this.local = local; this.remote = remote; }
		public Record ResolveWithRemoteRecord() { return remote; }
	}

	public class DatasetMetadata {
		public string DatasetName { get; internal set; }
	}

	public class SyncSuccessEventArgs : EventArgs { }

	public class SyncFailureEventArgs : EventArgs {
		public Exception Exception { get; internal set; }
	}

	public class CognitoSyncManager : IDisposable {
		internal readonly CognitoAWSCredentials credentials;
		readonly List<Dataset> opened = new List<Dataset>();

		public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config) { this.credentials = credentials; }

		public Dataset OpenOrCreateDataset(string datasetName) {
			var d = new Dataset(datasetName, this);
			opened.Add(d);
			return d;
		}

		// Deletes the local copies of every dataset; with true also forgets the cached identity.
		public void WipeData(bool wipeCredentialsAndID) {
			string local = Path.Combine(Application.persistentDataPath, "CognitoSync");
			foreach (string dir in Directory.Exists(local) ? Directory.GetDirectories(local) : new string[0]) Directory.Delete(dir, true);
			if (wipeCredentialsAndID) credentials.ClearCredentials();
			foreach (var d in opened) d.Reopen();
		}

		public void Dispose() { opened.Clear(); }
	}

	public class Dataset : IDisposable {
		readonly CognitoSyncManager manager;
		readonly string name;
		string identity;
		StoredDataset local;
		bool disposed;

		public event EventHandler<SyncSuccessEventArgs> OnSyncSuccess;
		public event EventHandler<SyncFailureEventArgs> OnSyncFailure;
		public Func<Dataset, List<SyncConflict>, bool> OnSyncConflict;
		public Func<Dataset, List<string>, bool> OnDatasetMerged;
		public Func<Dataset, bool> OnDatasetDeleted;
		public DatasetMetadata Metadata { get; private set; }

		internal Dataset(string name, CognitoSyncManager manager) {
			this.name = name;
			this.manager = manager;
			Metadata = new DatasetMetadata { DatasetName = name };
			Reopen();
		}

		string LocalFile(string id) {
			string d = Path.Combine(Application.persistentDataPath, "CognitoSync", (id ?? "unknown").Replace(':', '_'));
			Directory.CreateDirectory(d);
			return Path.Combine(d, name + ".json");
		}

		internal void Reopen() {
			identity = manager.credentials.identityId;
			local = StoredDataset.Load(LocalFile(identity));
		}

		void SaveLocal() { local.Save(LocalFile(identity)); }

		// Every record, deleted ones included.
		public IList<Record> Records { get { return local.Records.Select(p => new Record(p.Key, p.Value)).ToList(); } }

		public Record GetRecord(string key) {
			StoredRecord r;
			return local.Records.TryGetValue(key, out r) ? new Record(key, r) : null;
		}

		// Null when missing or deleted.
		public string Get(string key) {
			StoredRecord r;
			return local.Records.TryGetValue(key, out r) ? r.Value : null;
		}

		public void Put(string key, string value) {
			StoredRecord r;
			if (local.Records.TryGetValue(key, out r) && r.Value == value) return;
			local.Records[key] = new StoredRecord { Value = value, SyncCount = r != null ? r.SyncCount : 0, Modified = true };
			SaveLocal();
		}

		public void Remove(string key) {
			if (Get(key) != null) Put(key, null);
		}

		// Takes the chosen records (from SyncConflict) as the local ones.
		public void Resolve(List<Record> resolvedRecords) {
			foreach (var r in resolvedRecords) local.Records[r.Key] = new StoredRecord { Value = r.Value, SyncCount = r.SyncCount };
			SaveLocal();
		}

		// Deletes the local records now, and the cloud copy at the next synchronize.
		public void Delete() {
			local = new StoredDataset { Deleted = true };
			SaveLocal();
		}

		public void SynchronizeAsync() { ThirdPartyDriver.Later(Synchronize); }

		public void ClearAllDelegates() {
			OnSyncSuccess = null;
			OnSyncFailure = null;
			OnSyncConflict = null;
			OnDatasetMerged = null;
			OnDatasetDeleted = null;
		}

		public void Dispose() {
			disposed = true;
			ClearAllDelegates();
		}

		void Synchronize() {
			if (disposed) return;
			Exception error = null;
			try {
				error = Reconcile();
			} catch (Exception e) {
				error = e;
			}
			if (error == null) { if (OnSyncSuccess != null) OnSyncSuccess(this, new SyncSuccessEventArgs()); }
			else if (OnSyncFailure != null) OnSyncFailure(this, new SyncFailureEventArgs { Exception = error });
		}

		// The records of an identity seen for the first time here, or taken over from before any identity was known.
		void SwitchIdentity(string id) {
			if (id == identity) return;
			var before = local;
			string beforeFile = LocalFile(identity);
			bool adopt = identity == null;
			identity = id;
			local = StoredDataset.Load(LocalFile(id));
			if (!adopt) return;
			foreach (var p in before.Records.Where(p => p.Value.Modified)) {
				StoredRecord mine;
				p.Value.SyncCount = local.Records.TryGetValue(p.Key, out mine) ? mine.SyncCount : 0;
				local.Records[p.Key] = p.Value;
			}
			File.Delete(beforeFile);
			SaveLocal();
		}

		Exception Reconcile() {
			if (Application.internetReachability == NetworkReachability.NotReachable) return new Exception("Network unreachable: the device is offline.");
			SwitchIdentity(manager.credentials.Resolve(false));
			string cloudFile = CognitoCloud.DatasetFile(identity, name);
			var cloud = StoredDataset.Load(cloudFile);
			if (local.Deleted) {
				new StoredDataset { Deleted = true, SyncCount = cloud.SyncCount + 1 }.Save(cloudFile);
				local = new StoredDataset();
				SaveLocal();
				return null;
			}
			bool recreate = cloud.Deleted;
			if (recreate) {
				if (local.SyncCount > 0 && OnDatasetDeleted != null && OnDatasetDeleted(this)) {
					local = new StoredDataset();
					SaveLocal();
					return null;
				}
				foreach (var r in local.Records.Values) { r.SyncCount = 0; r.Modified = r.Value != null; }
				cloud = new StoredDataset { SyncCount = cloud.SyncCount };
			}
			Func<List<SyncConflict>> conflicts = () => local.Records.Where(p => p.Value.Modified && cloud.Records.ContainsKey(p.Key) && cloud.Records[p.Key].SyncCount > p.Value.SyncCount && cloud.Records[p.Key].Value != p.Value.Value)
				.Select(p => new SyncConflict(new Record(p.Key, p.Value), new Record(p.Key, cloud.Records[p.Key]))).ToList();
			var found = conflicts();
			if (found.Count > 0) {
				if (OnSyncConflict == null) Resolve(found.Select(c => c.ResolveWithRemoteRecord()).ToList());
				else if (!OnSyncConflict(this, found)) return new Exception("Synchronize stopped: conflicts not resolved.");
				if (conflicts().Count > 0) return new Exception("Synchronize stopped: conflicts not resolved.");
			}
			foreach (var p in cloud.Records) {
				StoredRecord mine;
				if (!local.Records.TryGetValue(p.Key, out mine) || (!mine.Modified && p.Value.SyncCount > mine.SyncCount)) local.Records[p.Key] = new StoredRecord { Value = p.Value.Value, SyncCount = p.Value.SyncCount };
				else if (mine.Modified && p.Value.SyncCount > mine.SyncCount) { mine.SyncCount = p.Value.SyncCount; mine.Modified = false; }
			}
			var changed = local.Records.Where(p => p.Value.Modified).ToList();
			if (changed.Count > 0 || recreate) {
				cloud.SyncCount++;
				foreach (var p in changed) {
					p.Value.SyncCount = cloud.SyncCount;
					p.Value.Modified = false;
					cloud.Records[p.Key] = new StoredRecord { Value = p.Value.Value, SyncCount = cloud.SyncCount };
				}
				cloud.Save(cloudFile);
			}
			local.SyncCount = cloud.SyncCount;
			SaveLocal();
			return null;
		}
	}
}
