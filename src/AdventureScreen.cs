/*
 * Holds one adventure screen: title, text, choices and an image that is loaded on demand from
 * Resources by imageId. LoadImage and ReleaseImage pair up around display, and ReleaseImage clears
 * the reference so a later LoadImage loads the image again. Clone makes a shallow copy. Init
 * replaces tokens in title and text using the current character's gender, and only when player
 * data exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AdventureScreen
{
    public int id;
    public string title = string.Empty;
    public string text = string.Empty;
    public Texture image;
    public string imageId = string.Empty;
    public List<int> choiceIds = new List<int>();
    public List<AdventureChoice> choices = new List<AdventureChoice>();

    public AdventureScreen()
    {
    }

    public void LoadImage()
    {
        // An image that is already held is kept, so repeated calls load only once; the as cast
        // leaves image null if the asset is missing or is not a Texture.
        if (image == null)
        {
            image = Resources.Load("AdventureScreens/" + imageId) as Texture;
        }
    }

    public void ReleaseImage()
    {
        Resources.UnloadAsset(image);
        image = null;
    }

    public AdventureScreen Clone()
    {
        return Clone(this);
    }

    public static AdventureScreen Clone(AdventureScreen original)
    {
        // The choiceIds and choices lists are shared with the original, so adding to one copy's
        // list changes the other.
        return new AdventureScreen()
        {
            choiceIds = original.choiceIds,
            choices = original.choices,
            id = original.id,
            image = original.image,
            imageId = original.imageId,
            text = original.text,
            title = original.title,
        };
    }

    public void Init()
    {
        // Without player data, title and text keep their tokens; the error is only logged when
        // GameVersion.ShouldDebug() is true.
        if (Player.GetPlayerData() != null)
        {
            var tokenOptions = new TokenReplacer.Options { gender = Player.GetCharacterData().gender };

            var tokenReplacer = new TokenReplacer(tokenOptions);

            title = tokenReplacer.Detokenize(title);
            text = tokenReplacer.Detokenize(text);
        }
        else if(GameVersion.ShouldDebug())
        {
            Debug.LogError("Initializing screen when no player data available");
        }
    }
}
