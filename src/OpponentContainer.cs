/*
 * Serializable records that pair an opponent's CharacterData with a base name and an adventure id,
 * plus a wrapper holding a list of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OpponentContainerList
{
    public List<OpponentContainer> opponents = new List<OpponentContainer>();
}

[Serializable]
public class OpponentContainer
{
    public CharacterData data;
    public string baseName = string.Empty;
    /// <summary>
    /// The constructor always overwrites this default with the given adventureId.
    /// </summary>
    public int adventureId = -1;

    public OpponentContainer(int adventureId, string baseName, CharacterData data)
    {
        this.adventureId = adventureId;
        this.baseName = baseName;
        this.data = data;
    }
}
