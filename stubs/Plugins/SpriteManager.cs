// Stand-in for the SpriteManager plug-in (a sprite-batching renderer): nothing is drawn. It keeps each
// sprite's client object, pixel rectangle (its UVs), draw layer and zOrder; UpdateTick is the redraw.
using System.Collections.Generic;
using UnityEngine;

public class Sprite
{
    internal SpriteManager manager;
    internal GameObject client;
    internal int left, bottom, pixelWidth, pixelHeight, drawLayer;
    public Vector3 zOrder;

    public void SetDrawLayer(int layer) { drawLayer = layer; }

    public void SetUVs(int leftPixelX, int bottomPixelY, int width, int height)
    {
        left = leftPixelX; bottom = bottomPixelY; pixelWidth = width; pixelHeight = height;
    }

    public void Destroy() { manager?.sprites.Remove(this); manager = null; }
}

public class SpriteManager : MonoBehaviour
{
    public Material material;
    internal List<Sprite> sprites = new List<Sprite>();

    /// <summary>
    /// width, height and billboarded are ignored here, where the plug-in builds the sprite's quad
    /// from them.
    /// </summary>
    public Sprite AddSprite(GameObject client, float width, float height, int leftPixelX, int bottomPixelY, int pixelWidth, int pixelHeight, bool billboarded)
    {
        var sprite = new Sprite { manager = this, client = client, zOrder = client.transform.position };
        sprite.SetUVs(leftPixelX, bottomPixelY, pixelWidth, pixelHeight);
        sprites.Add(sprite);
        return sprite;
    }

    // The redraw: sprites whose client object is gone are dropped.
    public void UpdateTick() { sprites.RemoveAll(s => !s.client); }
}

public class LinkedSpriteManager : SpriteManager { }
