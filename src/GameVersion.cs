/*
 * Turns Application.version into three lazily parsed numbers and keeps a VersionInfo record in the
 * save data. Update must run after SaveManager has loaded. It compares the saved minimum
 * compatible version with the running build; if the build is older, it shows a blocking update
 * popup and stops. Otherwise it stamps the current version and this build's minimum into the local
 * save. The legacy method recovers the first installed version from older save keys and stores it
 * in the same record.
 */
using UnityEngine;
using System;

/// <summary>
/// Saved version record; its version fields hold dotted strings of the form major.minor.patch.
/// </summary>
[Serializable]
public class VersionInfo
{
	public string versionCode;
	public string firstVersionCode;
	public GameVersion.VersionType versionType;
	public string platform;
	public string minCompatibleVersion;
}

public static class GameVersion
{
	public const string appStoreUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";
	public const string googlePlayUrl = "market://details?id=com.BrivoVex.SwordAndGlory";
	
	
	static int _mainVersion;
	static int _iteration;
	static int _minorIteration;
	/// <summary>
	/// Update stamps this into saves, so once this build touches a save, any build older than it
	/// will refuse to continue.
	/// </summary>
	public const string minCompatibleVersion = "1.4.15";
	public static readonly VersionType versionType = VersionType.Release;
	
	
	static string firstVersionString = null;
	public static readonly DateTime dateTime = new DateTime(2016, 9, 20);
	
	/// <summary>
	/// Always the Google Play address, whatever the platform.
	/// </summary>
	public static string PlatformStoreUrl
	{
		get
		{
			return googlePlayUrl;
		}
	}
	
	public static int MainVersion
	{
		get
		{
			Init();
			return _mainVersion;
		}
	}
	
	public static int Iteration
	{
		get
		{
			Init();
			return _iteration;
		}
	}
	
	public static int MinorIteration
	{
		get
		{
			Init();
			return _minorIteration;
		}
	}
	
	static VersionInfo _versionInfo = null;
	public static VersionInfo VersionInfo
	{
		get
		{
			if (_versionInfo == null)
			{
				// Prefers the saved record and builds a new one only when none exists; the result
				// is cached for later reads.
				_versionInfo = Saved() ?? CreateVersionInfo();
			}
			
			return _versionInfo;
        }
	}
	
	static VersionInfo Saved()
	{
		var local = SaveManager.Instance.LocalSave.versionInfo;
		return local != null && !string.IsNullOrEmpty(local.versionCode) ? local : SaveManager.Instance.GetSerializable<VersionInfo>("VersionInfo");
	}
	
	static VersionInfo CreateVersionInfo()
	{
		// A fresh record treats the running version as both the current and the first version;
		// minCompatibleVersion is left unset.
		return new VersionInfo() { versionCode = MainVersion + "." + Iteration + "." + MinorIteration,
					firstVersionCode = MainVersion + "." + Iteration + "." + MinorIteration,
		platform = Application.platform.ToString(), versionType = versionType};
	}
	
	/// <summary>
	/// Produces type-major.minor.patch followed by the build date in parentheses, without zero
	/// padding; the legacy parser expects this shape.
	/// </summary>
	public static string ToString()
	{
		return versionType.ToString() + "-" + MainVersion + "." + Iteration + "." + MinorIteration + " (" +
			dateTime.Year + "-" + dateTime.Month + "-" + dateTime.Day + ")";
	}
	
	static bool isInitialized = false;
	/// <summary>
	/// Runs once; every version getter calls it first.
	/// </summary>
	static void Init()
	{
		if (isInitialized == true)
			return;
		isInitialized = true;
		
		// Missing or non-numeric parts stay 0, since TryParse writes 0 on failure: "2.1" gives 2,
		// 1, 0.
		var strVals = Application.version.Split('.');
		
		if (strVals.Length > 0)
			int.TryParse(strVals[0], out _mainVersion);
		
		if (strVals.Length > 1)
			int.TryParse(strVals[1], out _iteration);
		
		if (strVals.Length > 2)
			int.TryParse(strVals[2], out _minorIteration);
		
		
	}
	
	public static void Update()
	{
		Init();
		
		// Backwards comp, read from file, create version info and save
		var loadedVersionInfo = Saved();
		
		if (loadedVersionInfo == null)
		{
			loadedVersionInfo = VersionInfo;
		}
		
		// Puts the current version on the cached record for the log below, before the saved record
		// replaces it.
		VersionInfo.versionCode = MainVersion + "." + Iteration + "." + MinorIteration;
		
		
		
		if (!string.IsNullOrEmpty(loadedVersionInfo.minCompatibleVersion))
		{
			var minCompMain = 0;
			var minCompIte = 0;
			var minCompMinIte = 0;
			var minCompVal = loadedVersionInfo.minCompatibleVersion.Split('.');
			// Only a three-part numeric minimum is checked, part by part: a saved 1.5.0 against a
			// running 1.4.15 blocks because 5 > 4, while 1.4.15 against 1.4.15 passes.
			if (minCompVal.Length == 3 &&
			    int.TryParse(minCompVal[0], out minCompMain) &&
			    int.TryParse(minCompVal[1], out minCompIte) &&
			    int.TryParse(minCompVal[2], out minCompMinIte))
			{
				// We can read the min compatible version
				// Check if the version is smaller than the required one
				if ((minCompMain > MainVersion) ||
				    (minCompMain >= MainVersion && minCompIte > Iteration) ||
				    (minCompMain >= MainVersion && minCompIte >= Iteration && minCompMinIte > MinorIteration))
				{
					if (ShouldDebug())
						Debug.LogError(minCompMain + "." + minCompIte + "." + minCompMinIte + " > " + VersionInfo.versionCode);
					
					
					// Time to update the app to the latest version, so everything is compatible
            
					ModalDialogManager.Instance.ShowPopup("Incompatible version",
						"You need to update this game to at least " + loadedVersionInfo.minCompatibleVersion + " before continuing.",
						"Update",
						delegate{
						// The update action opens the store page and then quits the app.
						Application.OpenURL(googlePlayUrl);
						Application.Quit();
						});
					// Returns before the save is updated, so the stored minimum stays higher than
					// this build.
					return;
				}
			}
			else
			{
				if (ShouldDebug())
					Debug.LogError("Could not parse version " + VersionInfo.minCompatibleVersion);
			}
			
            
		}
		
		
		
		
		
		// From here the saved record, or a new one, becomes the cached VersionInfo, with the
		// running version and this build's minimum written into it.
		_versionInfo = loadedVersionInfo;
		VersionInfo.versionCode = MainVersion + "." + Iteration + "." + MinorIteration;
		VersionInfo.minCompatibleVersion = minCompatibleVersion;
		
		SaveManager.Instance.LocalSave.versionInfo = VersionInfo;
	}
	
	/// <summary>
	/// A stored short version string is taken as it is; either way the first-version code is then
	/// written into the record held by the local save.
	/// </summary>
	public static void UpdateFirstVersionStringLegacy(SaveManagers.SaveManagerLegacy saveManager)
	{
		if (saveManager.HasString("gameversionshort"))
			firstVersionString = saveManager.GetString("gameversionshort");
		else if (saveManager.HasString("gameversion"))
		{
			var main = 0;
			var ite = 0;
			var mIte = 0;
			// Splitting a string shaped like ToString's output, "Release-1.4.15 (y-m-d)", on '-',
			// '.' and '(' gives seven parts, with the three numbers at indexes 1 to 3; any other
			// shape falls back to the running version.
			var parts =  saveManager.GetString("gameversion").Split('-', '.', '(');
			if (parts.Length == 7)
			{
				int.TryParse(parts[1], out main);
				int.TryParse(parts[2], out ite);
				int.TryParse(parts[3], out mIte);
				firstVersionString = main + "." + ite + "." + mIte;
			}
			else
				firstVersionString = MainVersion + "." + Iteration + "." + MinorIteration;
		}
		else
			firstVersionString = MainVersion + "." + Iteration + "." + MinorIteration;
		
		VersionInfo.firstVersionCode = firstVersionString;
		
		SaveManager.Instance.LocalSave.versionInfo = VersionInfo;
	}
	
	/// <summary>
	/// versionType is Release here, so this is true only in debug builds.
	/// </summary>
	public static bool ShouldDebug()
	{
		return Debug.isDebugBuild || versionType != VersionType.Release;
	}

	/// <summary>
	/// Values count up from Undefined = 0 in declaration order; the name is what ToString prints.
	/// </summary>
	public enum VersionType
	{
		Undefined = 0,
		Prototype,
		PreAlpha,
		Alpha,
		Beta,
		Development,
		Release,
	}
}
