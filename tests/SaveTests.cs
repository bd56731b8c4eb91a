/*
 * Drives cloud sync of the save through a signed-in account and the conflict rules between local
 * and cloud copies. SignedInPlayer creates a player, signs up a verified account and waits for the
 * first sync. PutRemote edits the cloud copy as another device would. SyncAndWatch runs one sync
 * and reports whether a given static SaveManager event fired. Remote saves with more deaths, or
 * with the same character dead, are adopted; an older remote is overwritten; and one with another
 * guid is left alone.
 */
using System;
using Amazon.CognitoIdentity;
using BrivoVex.Authentication;
using UnityEngine;
using Xunit;

public class SaveTests : ServerTest {
	static SaveManager Saves { get { return SaveManager.Instance; } }

	/// <summary>
	/// Waits until no sync runs and an identity exists, then steps five frames so that callbacks
	/// queued by the sync can run.
	/// </summary>
	static void WaitForSync() { Wait(() => !Saves.IsSyncing && !string.IsNullOrEmpty(Saves.IdentityId)); EngineHost.Step(5); }

	static void SignedInPlayer() {
		NewPlayer();
		Player.Instance.totalStats.gamesStarted = 3;
		SignUpVerified();
		WaitForSync();
	}

	/// <summary>
	/// Returns the cloud record "GameState" of dataset "Game1" for the current identity, which is
	/// null before any upload.
	/// </summary>
	static string Cloud() { return CognitoCloud.GetRecord(Saves.IdentityId, "Game1", "GameState"); }

	// The cloud copy of the local save with a change, as another device would have written it.
	static void PutRemote(Action<GameSaveState> change) {
		GameSaveState remote = JsonUtility.FromJson<GameSaveState>(Cloud());
		change(remote);
		CognitoCloud.PutRecord(Saves.IdentityId, "Game1", "GameState", JsonUtility.ToJson(remote));
	}

	static bool SyncAndWatch(Action<Action> subscribe, Action<Action> unsubscribe) {
		bool raised = false;
		Action handler = () => raised = true;
		subscribe(handler);
		try {
			Saves.Sync();
			WaitForSync();
		} finally {
			// Unsubscribing in finally keeps the static event free of this handler even when the
			// wait throws.
			unsubscribe(handler);
		}
		return raised;
	}

	[Fact]
	public void J79_SignedInSaveIsSyncedToTheCloud() {
		SignedInPlayer();
		Saves.Save();
		Assert.True(SyncAndWatch(h => SaveManager.SyncSucceeded += h, h => SaveManager.SyncSucceeded -= h));
		// After a successful sync the cloud string matches the local save exactly, and the
		// identity is kept under the key "CognityIdentityId" as spelled.
		Assert.Equal(PlayerPrefsElite.GetString("GameStateLocal"), Cloud());
		Assert.Equal(Saves.IdentityId, PlayerPrefs.GetString("CognityIdentityId"));
		Assert.NotNull(Saves.GetLastSynced());
	}

	[Fact]
	public void J79_RemoteSaveWithMoreDeathsIsAdopted() {
		SignedInPlayer();
		// Remote deaths of 2 against a local 0 raise SyncConflicted, and the local save takes the
		// 2.
		PutRemote(r => r.totalStats.deaths = 2);
		Assert.True(SyncAndWatch(h => SaveManager.SyncConflicted += h, h => SaveManager.SyncConflicted -= h));
		Assert.Equal(2, Saves.LocalSave.totalStats.deaths);
	}

	[Fact]
	public void J79_RemoteDeathOfTheSameCharacterBeatsMoreLocalProgress() {
		SignedInPlayer();
		Player.GetCharacterData().isAlive = true;
		Player.Instance.totalStats.victories = 9;
		// The local copy has 9 victories and a living character, yet the remote death of that
		// character wins.
		Saves.Save(false);
		PutRemote(r => r.characterData.isAlive = false);
		Assert.True(SyncAndWatch(h => SaveManager.SyncConflicted += h, h => SaveManager.SyncConflicted -= h));
		Assert.False(Saves.LocalSave.characterData.isAlive);
	}

	[Fact]
	public void J79_TheAdoptedCloudSaveIsKeptAndPlayedAtOnce() {
		// Adopting the cloud save loads the GameLoader scene, so every scene must be registered
		// first.
		Scenes.RegisterAll();
		SignedInPlayer();
		PutRemote(r => { r.totalStats.deaths = 2; r.characterData.name = "Astrid"; });
		Saves.Sync();
		Wait(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameLoader");
		Assert.Equal("Astrid", Player.GetCharacterData().name);
		Assert.Equal("Astrid", JsonUtility.FromJson<GameSaveState>(PlayerPrefsElite.GetString("GameStateLocal")).characterData.name);
	}

	[Fact]
	public void J79_OlderRemoteIsOverwrittenAndAnotherRealSaveIsLeftAlone() {
		SignedInPlayer();
		Player.Instance.totalStats.victories = 5;
		Player.Instance.totalStats.deaths = 1;
		Saves.Save(true);
		PutRemote(r => r.totalStats.victories = 1);
		Saves.Sync();
		WaitForSync();
		// The remote with 1 victory is older than the local 5, so it is overwritten with 5.
		Assert.Equal(5, JsonUtility.FromJson<GameSaveState>(Cloud()).totalStats.victories);
		// A different guid marks another real save: SyncedToDifferentSaveInstance fires and the
		// local 1 death stays.
		PutRemote(r => { r.guid = "another device"; r.totalStats.deaths = 4; });
		Assert.True(SyncAndWatch(h => SaveManager.SyncedToDifferentSaveInstance += h, h => SaveManager.SyncedToDifferentSaveInstance -= h));
		Assert.Equal(1, Saves.LocalSave.totalStats.deaths);
	}

	[Fact]
	public void J79_FirstSyncUploadsTheSaveWhenTheCloudHasNone() {
		Authenticator.Init();
		bool created = false;
		Account.CreateAccount(email, password, t => created = true, null);
		Wait(() => created);
		NewPlayer();
		SaveManager.SetString("leaderboard_custom_id", "7");
		Saves.Save(false);
		OpenVerificationLink();
		// The account exists before verification, so this silent login runs the first sync, which
		// uploads the save and its leaderboard_custom_id record.
		Authenticator.SilentLogin(true, false);
		WaitForSync();
		Wait(() => Cloud() != null);
		Assert.Equal("7", CognitoCloud.GetRecord(Saves.IdentityId, "Game1", "leaderboard_custom_id"));
	}

	[Fact]
	public void J80_DeAuthorizedAccountStopsTheSyncUntilSignedInAgain() {
		SignedInPlayer();
		// With no access token the refresh fails and IsAuthenticated turns false until a new
		// login.
		server.state.accounts[0].accessTokens.Clear();
		Authenticator.RefreshCognitoToken(true);
		Wait(() => !Saves.IsAuthenticated);
		bool ok = false;
		Account.Login(email, password, t => ok = true, null);
		Wait(() => ok && Saves.IsAuthenticated);
		WaitForSync();
		Assert.NotNull(Cloud());
	}

	[Fact]
	public void J81_SignOutLeavesTheCloudAndDestroySavesWipesEverything() {
		SignedInPlayer();
		string identity = Saves.IdentityId;
		bool loggedOut = false;
		Action handler = () => loggedOut = true;
		SaveManager.LoggedOut += handler;
		// Signing out raises LoggedOut and clears the identity and its stored key, but the local
		// save stays until DestroySaves.
		Authenticator.SignOutAll();
		SaveManager.LoggedOut -= handler;
		Assert.True(loggedOut);
		Assert.Null(Saves.IdentityId);
		Assert.False(PlayerPrefs.HasKey("CognityIdentityId"));
		Assert.True(PlayerPrefs.HasKey("GameStateLocal"));
		Account.Login(email, password, t => { }, null);
		Wait(() => Saves.IdentityId == identity);
		Saves.DestroySaves();
		Assert.False(PlayerPrefs.HasKey("GameStateLocal"));
		Assert.False(Saves.HasSyncV2Save());
	}

	[Fact]
	public void J83_LegacyStringWithTooFewSectionsGivesAnEmptySave() {
		// A legacy string with too few sections gives a save whose booleanKeys is null.
		var save = SaveManager.GameSaveDataNonGeneric.FromString("a>1>b>2>c>3");
		Assert.Null(save.booleanKeys);
	}

	[Fact]
	public void J83_LegacyCharacterStringKeepsItsWounds() {
		// The saved wound of a weak heart is not counted again when the string loads.
		Assert.Equal(1, CharacterData.MakeFromString("7|0|1|Olaf|||weak_hearted|").wounds);
	}
}
