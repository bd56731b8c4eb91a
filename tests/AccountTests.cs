/*
 * Tests account sign-up, e-mail verification, sign-in and the account screens against a
 * LocalServer. ServerTest gives each test a fresh server state and outbox, builds components with
 * Make, reads and presses the modal popup by its labels, and runs engine frames with Wait until a
 * condition holds. A typical test creates an account through the provider, opens the link in the
 * newest outbox mail, signs in silently again, then checks the Authenticator flags or the text a
 * screen shows. Handlers added to the static Authenticator events are removed in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Amazon.CognitoIdentity;
using BrivoVex.Authentication;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Base of the tests that reach the servers: one local server for the run, emptied for each test.</summary>
public abstract class ServerTest : EngineTest {
	protected static readonly LocalServer server = new LocalServer().SetEnvironment();
	protected const string email = "warrior@example.com", password = "longenough1";

	protected ServerTest() {
		// A fresh State drops the accounts of earlier tests, so every test can sign up with the
		// same email; otherwise the second CreateAccount would get the "already exists" refusal
		// checked in J87_ServerRefusalsReachTheCaller.
		server.state = new LocalServer.State();
		server.Outbox.Clear();
		CognitoCloud.Folder = Path.Combine(dataPath, "cloud");
	}

	// An object with T whose unset engine-object fields (serialized ones too) hold new children, awake once filled.
	protected static T Make<T>(Transform parent = null) where T : Component {
		GameObject go = new GameObject(typeof(T).Name);
		// Kept inactive until Fill has run, so the component's Awake and OnEnable see the filled
		// fields rather than nulls.
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent);
		T made = go.AddComponent<T>();
		Fill(made);
		go.SetActive(true);
		return made;
	}

	static void Fill(Component c) {
		// DeclaredOnly with the walk up the base types reaches private fields of every level once,
		// stopping before MonoBehaviour's own fields.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// Fields that already hold an engine object are kept, and private fields without
				// SerializeField are left alone.
				if (f.GetValue(c) as UnityEngine.Object != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
				// A ScriptableObject field gets a new instance, not a child object.
				if (typeof(ScriptableObject).IsAssignableFrom(f.FieldType)) { f.SetValue(c, ScriptableObject.CreateInstance(f.FieldType)); continue; }
				// The child is named after the field, so a field titleLabel gives a child
				// "titleLabel", the name Popup searches for.
				GameObject child = new GameObject(f.Name);
				child.transform.SetParent(c.transform);
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, child);
				else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform)) f.SetValue(c, child.AddComponent<RectTransform>());
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) {
					Component part = child.AddComponent(f.FieldType);
					// Nested behaviours are filled depth first; UI components (UIBehaviour) are
					// not, so a Button or Text gets no children of its own.
					if (part is MonoBehaviour && !(part is UnityEngine.EventSystems.UIBehaviour)) Fill(part);
					f.SetValue(c, part);
				} else if (f.FieldType == typeof(Renderer)) f.SetValue(c, child.AddComponent<MeshRenderer>());
			}
	}

	/// <summary>The Game object with the popup manager and the spinner under it, as the boot makes them.</summary>
	protected static Game MakeGame() {
		Game game = new GameObject("Game").AddComponent<Game>();
		Make<ModalDialogManager>(game.transform);
		Make<LoadingSpinner>(game.transform);
		return game;
	}

	protected static string Popup() {
		// Two frames let a popup opened by the previous call appear before IsPopupVisible is read;
		// no popup gives null.
		EngineHost.Step(2);
		return ModalDialogManager.Instance.IsPopupVisible ? UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.gameObject.name == "titleLabel").text : null;
	}

	protected static void PressPopup(string label) {
		Popup();
		// A button named X directly under the dialog manager is matched by the manager's private
		// field named X + "Text", which holds its label.
		UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.gameObject.activeInHierarchy && b.transform.parent == ModalDialogManager.Instance.transform
			&& ((Text)typeof(ModalDialogManager).GetField(b.gameObject.name + "Text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ModalDialogManager.Instance)).text == label).onClick.Invoke();
	}

	internal static BrivoVexAccountAuthenticationProvider Account { get { return Authenticator.GetProvider<BrivoVexAccountAuthenticationProvider>(); } }

	protected static void NewPlayer() {
		new GameObject("SaveManager").AddComponent<SaveManager>();
		Player.Load();
	}

	/// <summary>
	/// Fails the test when RunUntil returns false instead of the condition becoming true.
	/// </summary>
	protected static void Wait(Func<bool> condition) { Assert.True(EngineHost.RunUntil(condition)); }

	/// <summary>Signs up through the game, opens the link of the verification mail, and signs in again.</summary>
	protected static void SignUpVerified() {
		if (!Authenticator.IsInitialized) Authenticator.Init();
		bool done = false;
		// Any creation error fails the test at once.
		Account.CreateAccount(email, password, token => done = true, error => Assert.Fail(error));
		Wait(() => done);
		OpenVerificationLink();
		// The second, silent sign-in picks up the verification made by opening the link.
		Authenticator.SilentLogin(true, false);
		Wait(() => Authenticator.IsVerified);
	}

	protected static void OpenVerificationLink() {
		// Last() is the newest mail, so after a resend this opens the resent link.
		WWW link = new WWW(server.Outbox.Last().link);
		Wait(() => link.isDone);
	}
}

public class AccountTests : ServerTest {
	[Fact]
	public void J87_AccountIsCreatedThenVerifiedAndKeptEncrypted() {
		NewPlayer();
		Authenticator.Init();
		string tokenFrom = null;
		// Records which provider a token came from; the handler is removed in finally.
		Action<string, string> acquired = (provider, token) => tokenFrom = provider;
		Authenticator.ProviderTokenAcquired += acquired;
		try {
			bool created = false;
			Account.CreateAccount(email, password, token => created = true, null);
			Wait(() => created);
			// Signed in but not yet verified, so SaveManager is not authenticated.
			Assert.True(Authenticator.HasLoggedIn);
			Assert.False(Authenticator.IsVerified);
			Assert.False(SaveManager.Instance.IsAuthenticated);
			Assert.Equal(email, server.Outbox.Single().to);
			OpenVerificationLink();
			Authenticator.SilentLogin(true, false);
			Wait(() => Authenticator.IsVerified);
			Assert.Equal("accounts.brivovex.example", tokenFrom);
		} finally {
			Authenticator.ProviderTokenAcquired -= acquired;
		}
		// The stored provider data must not hold the email in readable form.
		Assert.DoesNotContain(email, PlayerPrefsElite.GetString("SelsavexAccountProvider"));
		// A second Init reads the stored data back, and the verified state must survive it.
		Authenticator.Init();
		Assert.True(Authenticator.IsVerified);
		Assert.Equal("Signed in with " + email, Account.LoggedInUIText);
	}

	[Fact]
	public void J87_ServerRefusalsReachTheCaller() {
		SignUpVerified();
		string error = null;
		// The same email again: the server's refusal text reaches the error callback with a
		// prefix.
		Account.CreateAccount(email, password, null, e => error = e);
		Wait(() => error != null);
		Assert.Equal("BrivoVex account creation error: An account with this email already exists.", error);
		error = null;
		Account.Login(email, "wrongpassword", null, e => error = e);
		Wait(() => error != null);
		Assert.Equal("Login failed", error);
		bool? sent = null;
		Authenticator.ResendVerificationEmail((ok, message) => sent = ok);
		// Checked without Wait, so the callback has already run with false before
		// ResendVerificationEmail returns.
		Assert.False(sent);
	}

	[Fact]
	public void J87_RejectedAccessTokenAsksForANewLogin() {
		SignUpVerified();
		// With the server's access tokens gone, the client's stored token is refused on the next
		// refresh.
		server.state.accounts[0].accessTokens.Clear();
		IAuthenticationProvider deauthorized = null;
		Action<IAuthenticationProvider> handler = p => deauthorized = p;
		Authenticator.ProviderDeAuthorized += handler;
		try {
			Authenticator.RefreshCognitoToken(true);
			Wait(() => deauthorized != null);
			Assert.Equal(Provider.BrivoVex, deauthorized.ProviderType);
			LoginErrorArguments failure = null;
			Account.LoginSilent(true, false, null, e => failure = e);
			// No Wait here either: LoginSilent reports requireNewLogin before it returns.
			Assert.True(failure.requireNewLogin);
		} finally {
			Authenticator.ProviderDeAuthorized -= handler;
		}
	}

	[Fact]
	public void J88_SignInFormSignsInAndChecksItsFields() {
		Authenticator.Init();
		// Starts signed out, so the form's buttons act on no existing session.
		Authenticator.SignOutAll();
		Game game = MakeGame();
		SignInForm form = Make<SignInForm>(game.transform);
		InputField[] fields = form.GetComponentsInChildren<InputField>();
		// In this test fields[0] is the email and fields[1] the password.
		fields[0].text = "not an email";
		form.SignIn();
		Assert.Equal("Invalid email address", Popup());
		PressPopup("OK");
		fields[0].text = email;
		fields[1].text = "short";
		form.CreateAccount();
		Assert.Equal("Too short password", Popup());
		PressPopup("OK");
		fields[1].text = password;
		form.CreateAccount();
		// Each check calls Popup, which itself steps two frames, until the popup title matches.
		Wait(() => Popup() == "Account created");
		PressPopup("OK");
		// After the account is created the form has closed itself.
		Assert.False(form.gameObject.activeSelf);
		OpenVerificationLink();
		form.Open();
		form.SignIn();
		Wait(() => Popup() == "Login succeeded");
		Assert.True(Authenticator.IsVerified);
		PressPopup("OK");
		form.Open();
		form.ConnectWithFacebook();
		// The Facebook route fails, and the failure shows as a popup.
		Wait(() => Popup() == "Login failed");
		form.ForgotPassword();
		// ForgotPassword opens the server's page, which Application.openedUrls records.
		Assert.Equal(server.BaseUrl + "accounts/forgotmypassword", Application.openedUrls.Last());
	}

	[Fact]
	public void J89_DeAuthorizedAccountIsAskedForItsPasswordAgain() {
		SignUpVerified();
		Game game = MakeGame();
		Make<OverlayMessageManager>(game.transform);
		ReEnterCredentialsView view = Make<ReEnterCredentialsView>(game.transform);
		server.state.accounts[0].accessTokens.Clear();
		Authenticator.SilentLogin(true, false);
		// After the refused token the game pauses for the re-enter view; the email field comes
		// prefilled.
		Wait(() => Game.IsPaused);
		InputField[] fields = view.GetComponentsInChildren<InputField>(true);
		Assert.Equal(email, fields[0].text);
		fields[1].text = "wrongpassword";
		view.SignIn();
		Wait(() => Popup() == "Sign in failed");
		fields[1].text = password;
		view.SignIn();
		Wait(() => !Game.IsPaused);
		bool ok = false;
		Account.LoginSilent(true, false, s => ok = true, null);
		Wait(() => ok);
	}

	[Fact]
	public void J90_RichPlayerIsAskedOnceToSignInForCloudSave() {
		Authenticator.Init();
		NewPlayer();
		// Enough glory that SignInPromter prompts for cloud save.
		Player.Instance.totalStats.totalGlory = 60000;
		new GameObject("AdventureManager").AddComponent<AdventureManager>();
		Game game = MakeGame();
		SignInForm form = Make<SignInForm>(game.transform);
		form.gameObject.SetActive(false);
		Make<SignInPromter>();
		Assert.Equal("Cloud save", Popup());
		PressPopup("Sign in");
		Assert.True(form.gameObject.activeSelf);
		Make<SignInPromter>();
		// A second prompter shows nothing, and the prompt count in PlayerPrefs stays 1.
		Assert.Null(Popup());
		Assert.Equal(1, PlayerPrefs.GetInt("PromptForSignInCount"));
	}

	[Fact]
	public void J91_UnverifiedAccountIsRemindedAndCanResendOrSignOut() {
		Authenticator.Init();
		bool created = false;
		Account.CreateAccount(email, password, t => created = true, null);
		Wait(() => created);
		new GameObject("AdventureManager").AddComponent<AdventureManager>();
		Game game = MakeGame();
		SignInForm form = Make<SignInForm>(game.transform);
		form.gameObject.SetActive(false);
		Make<VerifyEmailPrompter>();
		Assert.Equal("Email not verified", Popup());
		PressPopup("Resend email");
		Wait(() => Popup() == "Verification email sent");
		// Two mails: the sign-up one and the resent one.
		Assert.Equal(2, server.Outbox.Count);
		// Removing the last-prompt time lets the next VerifyEmailPrompter prompt again at once.
		PlayerPrefs.DeleteKey("VerifyEmailPrompter_LastPrompt");
		PressPopup("OK");
		Make<VerifyEmailPrompter>();
		PressPopup("Sign out");
		Assert.False(Authenticator.HasLoggedIn);
		Assert.True(form.gameObject.activeSelf);
	}

	[Fact]
	public void J92_PauseMenuShowsTheAccountStateAndSignsOut() {
		Authenticator.Init();
		NewPlayer();
		Game game = MakeGame();
		PauseMenu menu = Make<PauseMenu>(game.transform);
		Text synced = menu.GetComponentsInChildren<Text>(true).First(t => t.gameObject.name == "syncedLabel");
		menu.Show();
		Assert.Equal("Log in to enable cloud save.", synced.text);
		bool created = false;
		Account.CreateAccount(email, password, t => created = true, null);
		Wait(() => created);
		menu.Hide();
		menu.Show();
		Assert.Equal("Account is unverified.", synced.text);
		OpenVerificationLink();
		menu.Sync();
		// Waits for the sync started by Sync to finish and record a last-synced time.
		Wait(() => Authenticator.IsVerified && !SaveManager.Instance.IsSyncing && SaveManager.Instance.GetLastSynced() != null);
		menu.Hide();
		menu.Show();
		Assert.StartsWith("Synced ", synced.text);
		menu.LogOut();
		PressPopup("Sign out");
		Assert.False(Authenticator.HasLoggedIn);
	}
}
