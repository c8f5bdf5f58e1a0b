/*
 * Loads every sprite under one Resources folder and looks one up by exact name, lowercasing
 * letters first; a failed lookup logs the exception message and returns null.
 */
using System.Linq;
using UnityEngine;

public class Assets
{
    private Sprite[] letterSprites;
    private Sprite[] assets2;
    private Sprite[] assets3;

    static Assets _instance;

    public Assets()
    {
        letterSprites = Resources.LoadAll<Sprite>("SpellingBe Fonset");
    }

    public static Assets Instance
    {
        get
        {
            _instance = new Assets();
            return _instance;
        }
    }

    // gets sprite from letter
    public Sprite GetSpriteFromLetter(string letter)
    {
        // Sprite names must be lowercase, so "A" finds the sprite named "a".
        return GetSprite(letter.ToLower());
    }

    // gets sprite from assets
    public Sprite GetSprite(string name)
    {
        Sprite sprite;
        sprite = TryGetSprite(letterSprites, name);

        if(sprite != null)
        {
            return sprite;
        }

        return sprite;
    }

    // gets sprite given sprite array and name
    Sprite TryGetSprite(Sprite[] assets, string name)
    {
        Sprite sprite = null;

        try
        {
            // Single throws when no sprite or more than one sprite has this name, and the catch
            // turns both cases into null.
            sprite = assets.Single(s => s.name == name);
        }
        catch(System.Exception e)
        {
            Debug.Log(e.Message);
        }

        return sprite;
    }

}
