using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneUtilityTests : EngineTest {
	// J108, J109: a .po file under Resources becomes the language table (Windows line endings too); a localized TextMesh follows it.
	[Fact]
	public void LanguageFileTranslatesLocalizedTextMesh() {
		string resources = Path.Combine(dataPath, "Resources");
		Directory.CreateDirectory(Path.Combine(resources, "Languages"));
		File.WriteAllText(Path.Combine(resources, "Languages", "de.po.txt"), "msgid \"Victory\"\nmsgstr \"Sieg\"\n\n");
		File.WriteAllText(Path.Combine(resources, "Languages", "de-win.po.txt"), "msgid \"Defeat\"\r\nmsgstr \"Niederlage\"\r\n\r\n");
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", resources);
		try {
			GameObject go = new GameObject("label");
			go.AddComponent<Localization.LocalizedTextMesh>();
			go.GetComponent<TextMesh>().text = "Victory";
			EngineHost.Step();
			Assert.Equal("Victory", go.GetComponent<TextMesh>().text);
			Assert.True(Localization.Text.LoadLanguage("de"));
			Assert.Equal("Sieg", go.GetComponent<TextMesh>().text);
			Assert.Equal("Defeat", Localization.Text.Get("Defeat"));
			Assert.False(Localization.Text.AddLanguageFile("missing"));
			Assert.True(Localization.Text.AddLanguageFile("de-win"));
			Assert.Equal("Niederlage", Localization.Text.Get("Defeat"));
		} finally {
			Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
			Localization.Text.LoadLanguage(null);
		}
	}

	// J125: DontDestroyOnLoad keeps an object across a scene load, KillScene wipes the other roots,
	// GetComponentInChildren finds components under inactive children.
	[Fact]
	public void PersistentObjectsSurviveSceneLoadAndKillScene() {
		GameObject kept = null, plain = null;
		EngineHost.RegisterScene("A", 0, () => {
			kept = new GameObject("kept");
			kept.AddComponent<DontDestroyOnLoad>();
			plain = new GameObject("plain");
		});
		EngineHost.RegisterScene("B", 1, () => new GameObject("b"));
		SceneManager.LoadScene(0);
		EngineHost.Step();
		SceneManager.LoadScene("B");
		EngineHost.Step();
		Assert.True(kept);
		Assert.False(plain);
		Assert.Equal("B", SceneManager.GetActiveScene().name);

		GameObject child = new GameObject("child");
		child.transform.parent = kept.transform;
		child.SetActive(false);
		child.AddComponent<BoxCollider>();
		Assert.NotNull(GameObjectTools.GetComponentInChildren<BoxCollider>(kept));

		GameObject killer = new GameObject("killer");
		killer.AddComponent<KillScene>();
		KillScene.Instance.KILLKILLKILL();
		EngineHost.Step();
		Assert.True(killer);
		Assert.False(kept);
		Assert.Null(GameObject.Find("b"));
	}

	// J124: the recycler hands out inactive copies, grows when all are in use and takes freed ones back;
	// its listeners get the counts after each change.
	[Fact]
	public void ObjectRecyclerReusesFreedObjects() {
		GameObject template = new GameObject("bullet");
		ObjectRecycler pool = new ObjectRecycler(template, 2);
		GameObject a = pool.NextFree(), b = pool.NextFree(), c = pool.NextFree();
		Assert.True(a.activeSelf && b.activeSelf && c.activeSelf);
		Assert.NotSame(a, c);
		string counts = null;
		pool.OnObjectRecyclerChanged += (available, total) => counts = available + "/" + total;
		pool.FreeObject(b);
		Assert.False(b.activeSelf);
		Assert.Equal("1/3", counts);
		Assert.Same(b, pool.NextFree());
	}

	// J124: a trigger that targets the contacting collider acts on a collider without a rigidbody (a walking character).
	[Fact]
	public void TriggerActsOnTheContactingCollider() {
		GameObject zone = new GameObject("zone");
		zone.AddComponent<BoxCollider>().isTrigger = true;
		GenericTrigger trigger = zone.AddComponent<GenericTrigger>();
		trigger.useColliderAsTarget = true;
		trigger.action = GenericTrigger.Mode.Deactivate;
		GameObject walker = new GameObject("walker");
		walker.transform.position = new Vector3(-3f, 0f, 0f);
		walker.AddComponent<CharacterController>().Move(new Vector3(3f, 0f, 0f));
		Assert.Equal(1, trigger.ActivationCount);
		Assert.False(walker.activeSelf);
		Assert.True(zone.activeSelf);
	}

	// J47: attack names, damages and stamina costs come from the tables; Reset re-arms an attack.
	[Fact]
	public void AttackTakesItsNumbersFromTheTables() {
		foreach (Attack.Type type in Attack.damages.Keys) {
			Attack attack = new Attack(type);
			Assert.Equal(Attack.damages[type], attack.damage);
			Assert.Equal(Attack.staminaCosts[type], attack.staminaCost);
			attack.hasHit = true;
			attack.Reset();
			Assert.False(attack.hasHit);
		}
	}
}
