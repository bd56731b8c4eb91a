/*
 * A Unity asset, loaded from Resources, that stores reusable generic opponent definitions. Each
 * definition is keyed by an id. AddCharacter removes duplicates by equality and hands out new ids
 * from the shared adventure metadata counter. The lookups turn an id into the stored data, its
 * base CharacterData, or an opponent built for a given adventure through
 * GenericOpponent.GetOpponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GenericCharactersScriptableObject : ScriptableObject {
    [SerializeField]
    private List<GenericOpponentData> genericOpponents;

    public static GenericCharactersScriptableObject GetInstance() {
        // Loads from the path that AdventureFactory supplies on every call. Resources.Load gives
        // null when no asset exists there.
        return Resources.Load<GenericCharactersScriptableObject>( AdventureFactory.GetGenericCharactersResourcePath() );
    }

    /// <summary>
    /// Returns the id of the first stored entry that equals the character, without adding it.
    /// Otherwise it gives the character a new id, appends it and returns that id. The list is
    /// created on first use.
    /// </summary>
    public int AddCharacter( GenericOpponentData character ) {
        if ( genericOpponents == null ) {
            genericOpponents = new List<GenericOpponentData>();
        }
        int id = -1;
        foreach ( GenericOpponentData generic in genericOpponents ) {
            if ( character.Equals( generic ) ) {
                if ( GameVersion.ShouldDebug() ) {
                    Debug.Log( "Existing " + generic.GetDummyName() + " vs " + character.GetDummyName() );
                }
                id = generic.id;
                break;
            }
        }

        if ( id < 0 ) {
            if ( GameVersion.ShouldDebug() ) {
                Debug.Log( "New character " + character.GetDummyName() );
            }

            AdventureMetaDataScriptableObject meta = AdventureMetaDataScriptableObject.Instance();
            // The id comes from the metadata counter kept for the CharacterData type.
            character.id = meta.GetNextId( typeof( CharacterData ) );
            genericOpponents.Add( character );
        }
        else {
            if ( GameVersion.ShouldDebug() ) {
                Debug.Log( "Using existing generic " + id + " " + character.GetDummyName() );
            }
            return id;
        }
        return character.id;
    }

    /// <summary>
    /// Gives null when the list was never created or no entry has this id.
    /// </summary>
    public GenericOpponentData GetCharacterData( int id ) {
        if ( genericOpponents != null ) {
            for ( int i = 0; i < genericOpponents.Count; i++ ) {
                GenericOpponentData generic = genericOpponents[i];
                if ( generic.id == id ) {
                    return generic;
                }
            }
        }
        return null;
    }

    public CharacterData GetCharacterBase( int id ) {
        CharacterData character = null;
        if ( genericOpponents != null ) {
            for ( int i = 0; i < genericOpponents.Count; i++ ) {
                GenericOpponentData generic = genericOpponents[i];
                if ( generic.id == id ) {
                    character = generic.GetBaseCharacter();
                    break;
                }
            }
        }
        return character;
    }

    /// <summary>
    /// Gives null for an unknown id. Otherwise the base character and adventureId go to
    /// GenericOpponent.GetOpponent.
    /// </summary>
    public CharacterData GetCharacterInstance( int adventureId, int id ) {
        CharacterData character = GetCharacterBase( id );
        if ( character != null ) {
            return GenericOpponent.GetOpponent( adventureId, character );
        }
        return null;
    }

    public void Import() {
    }
}
