// Stands in for PlayerPrefsElite (the signed and encrypted PlayerPrefs asset), with only what src calls. A secure value
// is kept in PlayerPrefs under its key, with a keyed hash (HMAC-SHA256 of key and value) beside it under key + "#hash";
// VerifyString tells whether the value still matches its hash. EncryptString/DecryptString round-trip text through AES
// (fixed key, random IV, Base64).
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PlayerPrefsElite {
	static readonly byte[] hashKey = Encoding.UTF8.GetBytes("PlayerPrefsElite stand-in signing key");
	static readonly byte[] aesKey = SHA256.HashData(Encoding.UTF8.GetBytes("PlayerPrefsElite stand-in cipher key"));

	static string HashKeyOf(string key) { return key + "#hash"; }

	static string Sign(string key, string value) {
		using (var h = new HMACSHA256(hashKey)) return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(key + "\n" + value)));
	}

	// "" when the key is missing.
	public static string GetString(string key) { return PlayerPrefs.GetString(key); }

	public static void SetString(string key, string value) {
		value = value ?? "";
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.SetString(HashKeyOf(key), Sign(key, value));
	}

	// True while the stored value matches the hash stored with it (src passes 0 as the second argument).
	public static bool VerifyString(string key, int unused) {
		return PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(HashKeyOf(key)) == Sign(key, PlayerPrefs.GetString(key));
	}

	public static void DeleteSecureKey(string key) {
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(HashKeyOf(key));
	}

	public static string EncryptString(string text) {
		using (var aes = Aes.Create()) {
			aes.Key = aesKey;
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			var all = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(all, 0);
			cipher.CopyTo(all, aes.IV.Length);
			return Convert.ToBase64String(all);
		}
	}

	// Null when the text is not something EncryptString made.
	public static string DecryptString(string text) {
		try {
			byte[] all = Convert.FromBase64String(text);
			using (var aes = Aes.Create()) {
				aes.Key = aesKey;
				byte[] iv = new byte[16];
				Array.Copy(all, iv, 16);
				return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, 16, all.Length - 16), iv));
			}
		} catch (Exception) {
			Debug.LogWarning("PlayerPrefsElite.DecryptString: not an encrypted string");
			return null;
		}
	}
}
