/*
 * Tests for the game's messages, fetched from a local test server. The message of the day is
 * paged, opens its link and hides itself when the fetch fails. Priority messages change with who
 * is signed in and arrive even before the home scene exists. Their action can grant epic points
 * only once. Images loaded through FileService are cached on disk until they expire, and
 * MessageManager keeps its list sorted by priority up to a cap. Static event handlers, environment
 * variables and the message cap are restored after each test that changes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivoVex.Authentication;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MessageTests : ServerTest {
	/// <summary>
	/// Simulates a tap by sending the message the game's buttons react to.
	/// </summary>
	static void Press(GenericButton button) { button.SendMessage("OnMouseUpAsButtonCustom"); }

	[Fact]
	public void J98_MessageOfTheDayPagesAndOpensItsLink() {
		server.AddMessage("Welcome", "https://news.example/1");
		server.AddMessage("Second");
		ServerMessage board = Make<ServerMessage>();
		// Messages load asynchronously, so the test waits for the first text before checking the
		// board.
		Wait(() => board.textObject.text == "Welcome");
		Assert.True(board.background.enabled);
		Press(board.actionButton);
		Assert.Equal("https://news.example/1", Application.openedUrls.Last());
		Press(board.nextButton);
		Assert.Equal("Second", board.textObject.text);
		// On the last page the next button is hidden and the previous one is shown.
		Assert.False(board.nextButton.gameObject.activeSelf);
		Assert.True(board.previousButton.gameObject.activeSelf);
	}

	[Fact]
	public void J98_LoneMessageHasNoNextButtonAndAFailureHidesTheBoard() {
		server.AddMessage("Only one");
		ServerMessage board = Make<ServerMessage>();
		Wait(() => board.textObject.text == "Only one");
		Assert.False(board.nextButton.gameObject.activeSelf);
		// Points the API at a path the server does not serve, so the next board's fetch fails.
		Environment.SetEnvironmentVariable("GAME_API_URL", server.BaseUrl + "missing");
		try {
			ServerMessage broken = Make<ServerMessage>();
			broken.background.enabled = true;
			// The background is switched on first, so the test can see the failure switch it off.
			Wait(() => !broken.background.enabled);
		} finally {
			// Points the API back at the working server for later tests.
			server.SetEnvironment();
		}
	}

	/// <summary>
	/// A message whose action has type 2 and data "15". The action test expects it to grant 15 epic
	/// points.
	/// </summary>
	const string epicMessage = "{\"id\":\"gift\",\"title\":\"A gift\",\"message\":\"For you\",\"priority\":2,\"actionType\":2,\"actionData\":\"15\",\"actionText\":\"Collect\"}";

	static GameObject ActionButton(PriorityMessageManager manager) {
		// Searches inactive children too, since the action button may be hidden.
		return manager.GetComponentsInChildren<Button>(true).First(b => b.name == "actionButton").gameObject;
	}

	static PriorityMessageManager MakeManager() {
		// The overlay and adventure managers are created before the priority message manager, and
		// the file service after it.
		Make<OverlayMessageManager>();
		new GameObject("AdventureManager").AddComponent<AdventureManager>();
		PriorityMessageManager manager = Make<PriorityMessageManager>();
		Make<FileService>();
		// The action button gets a Text component, so its label can be set.
		ActionButton(manager).AddComponent<Text>();
		return manager;
	}

	[Fact]
	public void J99_SignedInPlayerGetsItsOwnMessagesAndAnImportantOneOpensAtHome() {
		NewPlayer();
		Player.GetPlayerData().playerState = PlayerData.State.Home;
		Region.current = RegionId.Home;
		SignUpVerified();
		// Waits until the account has an identity and its sync is done, so messages can be
		// addressed to it.
		Wait(() => !string.IsNullOrEmpty(SaveManager.Instance.IdentityId) && !SaveManager.Instance.IsSyncing);
		EngineHost.Step(10);
		server.AddPriorityMessage("{\"id\":\"all\",\"title\":\"For everyone\",\"priority\":0}");
		// The gift is addressed only to this identity, while "all" goes to everyone.
		server.AddPriorityMessage(epicMessage, SaveManager.Instance.IdentityId);
		PriorityMessageManager manager = MakeManager();
		List<PriorityMessage> got = null;
		Action<List<PriorityMessage>> changed = m => got = m;
		// MessagesChanged is a static event, so the handler is removed in finally to keep it from
		// firing in other tests.
		PriorityMessageManager.MessagesChanged += changed;
		try {
			Authenticator.SignOutAll();
			Wait(() => got != null);
			// Signed out, the player only gets the message for everyone.
			Assert.Equal(new[] { "all" }, got.Select(m => m.id));
			EngineHost.Step(10);
			got = null;
			Account.Login(email, password, t => { }, null);
			Wait(() => got != null);
		} finally {
			PriorityMessageManager.MessagesChanged -= changed;
		}
		// Signed in again, the gift with priority 2 comes before "all" with priority 0.
		Assert.Equal(new[] { "gift", "all" }, got.Select(m => m.id));
		// The important gift opens the manager at home and is marked read, leaving "all" as the
		// one unread message.
		Assert.True(manager.IsOpen);
		Assert.Contains("gift", SaveManager.Instance.LocalSave.readMessages.read);
		Assert.Equal(1, manager.UnreadMessageCount);
	}

	[Fact]
	public void J99_TheFirstSyncDuringTheLoaderGetsTheMessagesBeforeHomeExists() {
		Scenes.RegisterAll();
		SignUpVerified();
		server.AddPriorityMessage("{\"id\":\"news\",\"title\":\"News\",\"priority\":2}");
		List<PriorityMessage> got = null;
		Action<List<PriorityMessage>> changed = m => got = m;
		PriorityMessageManager.MessagesChanged += changed;
		try {
			// Loads scene 0 so the first sync runs during the loader.
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
			Wait(() => got != null);
		} finally {
			PriorityMessageManager.MessagesChanged -= changed;
		}
		// Messages arrive while no AdventureManager exists yet.
		Assert.Null(AdventureManager.Instance);
		Assert.Equal("news", got.Single().id);
	}

	[Fact]
	public void J100_MessageActionGrantsEpicPointsOnce() {
		NewPlayer();
		PriorityMessageManager manager = MakeManager();
		EngineHost.Step();
		PriorityMessage gift = JsonUtility.FromJson<PriorityMessage>(epicMessage);
		// Marks the action as single use, so it can be used only once.
		gift.actionIsSingleUse = true;
		manager.ShowMessage(gift);
		PriorityMessageView view = UnityEngine.Object.FindObjectOfType<PriorityMessageView>();
		Assert.Equal("A gift", view.GetComponentsInChildren<Text>().First(t => t.gameObject.name == "titleLabel").text);
		int epic = Player.GetPlayerData().epicPoints;
		view.Action();
		// The action adds the 15 points from the message's action data.
		Assert.Equal(epic + 15, Player.GetPlayerData().epicPoints);
		Assert.Contains("gift", SaveManager.Instance.LocalSave.consumedMessageActions.consumed);
		manager.ShowMessage(gift);
		// Showing the same single-use message again hides its action button.
		Assert.False(ActionButton(manager).activeSelf);
	}

	/// <summary>
	/// Writes a tiny PNG header to a temporary file and returns a file URL to it.
	/// </summary>
	static string Png(int width, int height) {
		byte[] png = new byte[24];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
		// Only the low byte of each size field is set, so sizes above 255 would wrap.
		png[19] = (byte)width;
		png[23] = (byte)height;
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
		File.WriteAllBytes(path, png);
		return "file://" + path;
	}

	[Fact]
	public void J101_ImagesAreCachedAndExpireAfterARestart() {
		FileService files = Make<FileService>();
		string url = Png(40, 20);
		Texture2D loaded = null;
		files.LoadImage(url, t => loaded = t, e => Assert.Fail(e.Message));
		Wait(() => loaded != null);
		Assert.Equal(40, loaded.width);
		string cached = Directory.GetFiles(Path.Combine(dataPath, "FileServiceImageCache")).Single();
		// Ages the cached copy by 200 hours, so it counts as expired.
		File.SetLastWriteTimeUtc(cached, DateTime.UtcNow.AddHours(-200));
		UnityEngine.Object.DestroyImmediate(files.gameObject);
		// A new FileService stands in for a restart of the game.
		Make<FileService>();
		FileService.Instance.ClearExpiredFromCache();
		Assert.False(File.Exists(cached));
		Exception failure = null;
		// A missing file must reach the error callback instead of the success one.
		FileService.Instance.LoadImage("file:///no/such/image.png", null, e => failure = e);
		Wait(() => failure != null);
	}

	[Fact]
	public void J102_MessagesAreKeptInPriorityOrderUpToTheCap() {
		MessageManager list = MessageManager.Instance;
		list.Clear();
		// A cap of 3 means one of the four added messages must be dropped.
		list.maxMessages = 3;
		list.AddMessage("low", "a", 5, 1, null);
		list.AddMessage("high", "b", 20, 1, null);
		list.AddMessage("mid", "c", 10, 1, null);
		list.AddMessage("mid2", "d", 10, 1, null);
		// Low at priority 5 is dropped. Mid and mid2 share priority 10 and keep the order they
		// were added in.
		Assert.Equal(new[] { "high", "mid", "mid2" }, Enumerable.Range(0, list.MessageCount).Select(i => list.GetMessage(i).title));
		list.RemoveById(list.GetTopMost().messageId);
		list.RemoveByPriority(10);
		// Removing high by id and both mids by priority empties the list, so there is no topmost
		// message left.
		Assert.Null(list.GetTopMost());
		// MessageManager is a shared instance, so the cap is raised again for later tests.
		list.maxMessages = 1000;
	}
}
