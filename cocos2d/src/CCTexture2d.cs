/*
 * Wraps a Texture2D that is either loaded through the shared static contentManager or supplied
 * directly, and exposes its sizes and sampler state to the renderer. init(path) turns a file path
 * into a content-manager asset name, loads it, and records the content size and a display name.
 * Both init overloads store this wrapper in the texture's Tag, so the underlying texture can be
 * mapped back to it. CCTextureCache maintains refCount. The texture is disposed either in dealloc
 * or earlier through hackManualDisposeTexture, which sets a flag so dealloc skips disposing it.
 * The two wrap-repeat flags choose one of four sampler states.
 */
using System;
using SharpDX;
using Microsoft.Xna.Framework.Graphics;
using DXGI = SharpDX.DXGI;
using SharpDX.Toolkit.Graphics;
using SharpDX.Direct3D11;

[System.Diagnostics.DebuggerDisplay("{displayName}")]
public class CCTexture2D : NSObject
{
	public static SharpDX.Xna.Framework.Content.ContentManager contentManager;

	public Microsoft.Xna.Framework.Graphics.Texture2D texture;
	public string displayName;

	bool hackCannotDispose;
	bool hackWasManualDisposed;
	internal int refCount;

	public bool hackWrapRepeat;
	internal bool hackWrapRepeatU;
	internal bool hackWrapRepeatV;

	#region allow "name" getter selector
	/// <summary>
	/// Reading name or Name returns the wrapper object itself, not a string.
	/// </summary>
	new public CCTexture2D name { get { return this; } }
	new public CCTexture2D Name { get { return this; } }
	#endregion

    /// <summary>
    /// When hackManualDisposeTexture has already disposed the texture, the flag stops dealloc from
    /// disposing it a second time.
    /// </summary>
    public override void dealloc()
    {
        if (texture!=null)
            if (!hackWasManualDisposed) texture.Dispose();
        base.dealloc();
    }
	/// <summary>
	/// Does nothing if the texture is already disposed. Otherwise it sets the flag that dealloc
	/// checks.
	/// </summary>
	public void hackManualDisposeTexture()
	{
		if (!texture.IsDisposed)
		if (!hackCannotDispose)
		{
			hackWasManualDisposed = true;
			texture.Dispose();
		}
	}
	public override string description()
	{
		return displayName;
	}

	public CCTexture2D init(Microsoft.Xna.Framework.Graphics.Texture2D texture, string displayName)
	{
		this .texture = texture;
		this .displayName = displayName;
		texture.Name = this.displayName;
		
		// Hack: Set tag to CCTexture2D that created it. Unfortunately we don't have a better way
		// of doing this until this bug gets resolved:
		// http://forums.create.msdn.com/forums/p/86814/516977.aspx#516977
		texture.Tag = this;

		return this;
	}

	public CCTexture2D init(string path)
	{
        // the content manager expects a path relative to its root directory and without
        // the file extension, so the extension and the root prefix are stripped here.
       
        string newPath = path;

        if (newPath.EndsWith(".png"))
            newPath = newPath.Substring(0, newPath.Length - 4);
        else if (newPath.EndsWith(".jpg"))
            newPath = newPath.Substring(0, newPath.Length - 4);
        else if (newPath.EndsWith(".xnb"))
            newPath = newPath.Substring(0, newPath.Length - 4);
        else if (newPath.EndsWith(".jpeg"))
            newPath = newPath.Substring(0, newPath.Length - 5);

        // For example, with RootDirectory "Content", the path "Content\images\hero.png" becomes
        // "Content\images\hero" after the extension step and "images\hero" here. The root is
        // stripped only when a backslash follows it, and a path outside the root passes through
        // unchanged.
        int rootLength = contentManager.RootDirectory.Length;
        if (newPath.StartsWith(contentManager.RootDirectory) &&
            newPath[rootLength] == '\\')
            newPath = newPath.Substring(rootLength + 1);

        // A load failure returns null instead of throwing. CCTextureCache.addImage checks for null
        // and then caches nothing.
        try
        {
            this.texture = contentManager.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(newPath);            
        }
        catch (Exception e)
        {
            return null;
        }        

        // The content size is taken from the loaded texture's pixel dimensions. The init overload
        // that takes a texture and a display name does not set it.
        this.contentSize = textureSize;

        // The display name comes from the original path, extension included, not from the stripped
        // asset name.
        this.displayName = path.lastPathComponent();
        this.texture.Name = displayName;

        // Hack: Set tag to CCTexture2D that created it. Unfortunately we don't have a better way
        // of doing this until this bug gets resolved:
        // http://forums.create.msdn.com/forums/p/86814/516977.aspx#516977
        this.texture.Tag = this;

		return this;
	}

	public bool hasPremultipliedAlpha()
	{
		return false;
	}

	public void setAliasTexParameters()
	{
	}

	public void setAntiAliasTexParameters()
	{
	}

	#region ContentSize
	/// <summary>
	/// contentSize and ContentSize share this one stored value, while the pixel width and height
	/// always read the live texture.
	/// </summary>
	public CGSize contentSize { get; set;}
	CGSize textureSize
	{
		get
		{
			return new CGSize(texture.Width, texture.Height);
		}
	}

	public int pixelsWide
	{
		get
		{
			return texture.Width;
		}
	}

	public int pixelsHigh
	{
		get
		{
			return texture.Height;
		}
	}

	new public CGSize ContentSize
	{
		get
		{
			return contentSize;
		}

		set
		{
			contentSize = value;
		}
	}
    private CGSize TextureSize
    {
        get
        {
            return new CGSize(texture.Width, texture.Height);
        }
    }

    public int PixelsWide
    {
        get
        {
            return texture.Width;
        }
    }

    public int PixelsHigh
    {
        get
        {
            return texture.Height;
        }
    }
	#endregion

    public SharpDX.Direct3D11.ShaderResourceView getTextureResource()
    {
        return (SharpDX.Toolkit.Graphics.Texture)(SharpDX.Toolkit.Graphics.Texture2D)texture;
    }

    /// <summary>
    /// If both flags are set, the texture wraps in U and V. If only one is set, only that axis
    /// wraps. With neither set, the default gl.sampler is returned.
    /// </summary>
    public SharpDX.Direct3D11.SamplerState GetSamplerState()
    {
        if (hackWrapRepeatU && hackWrapRepeatV)
            return gl.samplerWrapUV;
        else if (hackWrapRepeatU)
            return gl.samplerWrapU;
        else if (hackWrapRepeatV)
            return gl.samplerWrapV;
        else
            return gl.sampler;
    }

}
