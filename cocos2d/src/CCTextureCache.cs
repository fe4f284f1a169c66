/*
 * Keeps one shared cache of textures keyed by file name (the last path component), with optional
 * per-name overrides and a reference count. addImage either returns the cached texture and raises
 * its count, or loads a new one with a count of 1. The remove methods lower the count and evict,
 * release and dispose the texture only when the count reaches zero.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

public class CCTextureCache : NSObject
{
	Dictionary<string, CCTexture2D> textures = new Dictionary<string, CCTexture2D>();

	[System.Diagnostics.DebuggerStepThrough]
	public static CCTextureCache sharedTextureCache()
	{
		return instance;
	}

	static CCTextureCache instance = new CCTextureCache();

	static readonly Dictionary<string, string> imageOverrides = new Dictionary<string, string>();
	public static void SetImageOverride(string imageName, string imageOverrideName)
	{
		imageOverrides[imageName] = imageOverrideName;
	}

	public CCTexture2D addImage(string path)
	{
		string fullpath = CCFileUtils.fullPathFromRelativePath(path);
		var filename = fullpath.lastPathComponent();
		// The override changes only the cache key; loading still uses fullpath. Two paths with the
		// same file name in different folders share one entry.
		if(imageOverrides.ContainsKey(filename))
			filename = imageOverrides[filename];

		if (textures.ContainsKey(filename))
		{
			var ret = textures[filename];
			ret.refCount++;
			return ret;
		}

		var texture = new CCTexture2D().init(fullpath);
		if (texture == null)
			return null;

		texture.refCount = 1;

		// cache the texture
		textures[filename] = texture;
		return texture;
	}

	/// <summary>
	/// Runs synchronously: the image is loaded before the selector is called with the path.
	/// </summary>
	public void addImageAsync(string path, NSObject target, SEL sel)
	{
		addImage(path);
        target.performSelector(sel, path);
	}

	/// <summary>
	/// Searches the dictionary linearly and drops one reference under the first key that maps to
	/// this texture.
	/// </summary>
	public void removeTexture(CCTexture2D texture)
	{
		foreach (var pair in textures)
		{
			if (pair.Value == texture)
			{
				removeTextureForKey(pair.Key);
				break;
			}
		}
	}

	public void removeTextureForKey(string textureKey)
	{
		if (!textures.ContainsKey(textureKey))
            return;

		var texture = textures[textureKey];
		texture.refCount--;

		if (texture.refCount > 0)
			return;

		textures.Remove(textureKey);
		texture.release();

		// Hack due to the bug explained in this thread:
		// http://forums.create.msdn.com/forums/p/86814/516970.aspx#516970
		texture.hackManualDisposeTexture();
	}

	public void removeUnusedTextures()
	{

	}
}
