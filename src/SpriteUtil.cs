/*
 * Loads sprites from Resources once per cache key and keeps them in a static dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片工具：加载过的图片缓存起来
/// </summary>
public static class SpriteUtil
{
    static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// 从Resources的path加载图片设置到image上，按cacheKey缓存
    /// </summary>
    public static void SetImageFormCaechAbsolutePath(Image image, string path, string cacheKey)
    {
        Sprite sprite;
        if (!spriteCache.TryGetValue(cacheKey, out sprite))
        {
            sprite = Resources.Load<Sprite>(path);
            // A failed load caches null too, so the key is never retried; a second path under a
            // used key gets the first sprite.
            spriteCache.Add(cacheKey, sprite);
        }
        image.sprite = sprite;
    }
}
