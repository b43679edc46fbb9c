/*
 * Caches sprites by name: the first request for a name creates an empty Sprite with that name, and
 * later requests return that same instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager
{
    private Game game;
    private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public SpriteManager(Game g)
    {
        game = g;
    }

    public Sprite GetSprite(string name)
    {
        if (!sprites.ContainsKey(name))
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            sprites.Add(name, sprite);
        }
        return sprites[name];
    }
}
