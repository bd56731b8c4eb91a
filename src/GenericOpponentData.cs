/*
 * A generic opponent record: an id and the token name of a generic fighter ("_hard_pagan_elk"
 * etc.), from which GenericOpponent builds the actual opponent. Two records are the same character
 * when their token names match.
 */
using System;

[Serializable]
public class GenericOpponentData {
	public int id;
	public string name = string.Empty;

	public string GetDummyName() {
		return name;
	}

	public CharacterData GetBaseCharacter() {
		CharacterData data = new CharacterData();
		data.id = id;
		data.name = name;
		return data;
	}

	public bool Equals(GenericOpponentData other) {
		return other != null && other.name == name;
	}
}
