using Microsoft.Xna.Framework.Graphics;
using SharpDX;

/// <summary>
/// Atlas definition plus texture
/// </summary>
public class CCTextureAtlas : NSObject
{
    /// <summary>
    /// Does the actual rendering of the vertex and index arrays.
    /// </summary>
    CCDXTextureAtlas mDXTextureAtlas = new CCDXTextureAtlas();
	/// <summary>
	/// quantity of quads that are being drawn
	/// </summary>
	protected int totalQuads_;
	/// <summary>
	/// quantity of quads that can be stored with the current texture atlas size
	/// </summary>
	protected int capacity_;

	/// <summary>
	/// pointer to the quads
	/// </summary>
	protected VertexPositionColorTexture[] quads_;
	/// <summary>
	/// Six indices per quad, two triangles over the quad's four vertices stored in the order tl,
	/// tr, bl, br.
	/// </summary>
	protected short[] indices_;

	/// <summary>
	/// texture of the texture atlas
	/// </summary>
	protected CCTexture2D texture_;


	// quantity of quads that are going to be drawn
	public uint totalQuads
	{
		get
		{
			return (uint) totalQuads_;
		}
	}

	/// <summary>
	/// quantity of quads that are currently
	/// </summary>
	public uint capacity
	{
		get
		{
			return (uint) capacity_;
		}
	}

	/// <summary>
	/// texture used to render the quads
	/// </summary>
	public CCTexture2D texture
	{
		get
		{
			return texture_;
		}

		set
		{
			texture_ = value;
		}
	}

	public CCTexture2D Texture
	{
		get
		{
			return texture_;
		}

		set
		{
			texture_ = value;
		}
	}

	/// <summary>
	/// Set by every method that changes vertex data and cleared after each draw.
	/// </summary>
	protected bool verticesModified;

	/// <summary>
	/// creates a TextureAtlas with an filename and with an initial capacity for Quads.
	/// the TextureAtlas capacity can be increased in runtime
	/// </summary>
	/// <param name="file"> The path to the texture file </param>
	/// <param name="n"> The initial capacity </param>
	/// <returns></returns>
	public static object textureAtlasWithFile(string file, uint n)
	{
		return ((CCTextureAtlas)new CCTextureAtlas().initWithFile(file, n)).autorelease();
	}

	/// <summary>
	/// creates a TextureAtlas with a previously initialized Texture2D object, and
	/// with an initial capacity for n Quads.
	/// The TextureAtlas capacity can be increased in runtime.
	/// </summary>
	/// <param name="tex"> The pre-initialized Texture2D </param>
	/// <param name="n"> The initial capacity </param>
	/// <returns>  A newly initialized TextureAtlas </returns>
	public static object textureAtlasWithTexture(CCTexture2D tex, uint n)
	{
		return ((CCTextureAtlas)new CCTextureAtlas().initWithTexture(tex, n)).autorelease();
	}

    /// Constructors

	// creates a TextureAtlas with an filename and with an initial capacity for Quads.
	// the TextureAtlas capacity can be increased in runtime
	public CCTextureAtlas initWithFile(string file, uint n)
	{
		// Takes a cache reference to the texture, and dealloc releases texture_.
		var texture = CCTextureCache.sharedTextureCache().addImage(file);
		return initWithTexture(texture, n);
	}

	// initializes a Texture2D atlas with a previously initialized Texture2D object, and
	// with an initial capacity for Quads.
	// The TextureAtlas capacity can be increased in runtime.
	public CCTextureAtlas initWithTexture(CCTexture2D tex, uint n)
	{
        if ((CCTextureAtlas)base.init() != null)
        {
			// Capacity n gives 4n vertices and 6n indices, so n = 100 gives 400 and 600. Indices
			// are shorts, so the largest quad whose indices fit is 8191 (8191*4+3 = 32767).
			capacity_ = (int) n;
			totalQuads_ = 0;
			texture = tex;
			quads_ = new VertexPositionColorTexture[capacity_ * 4];
			indices_ = new short[capacity_ * 6];
			verticesModified = true;
			initIndices();
		}

		return this;
	}

	public override string description()
	{
		return NSString.stringWithFormat("<%@ = %08X | totalQuads =  %i>", new object[]
		{
			this.@class(),
			this,
			totalQuads_
		});
	}

    public override void dealloc()
    {
        quads_ = null;
        indices_ = null;

        ((CCTexture2D)texture_).release();

        base.dealloc();
    }

    public void initIndices()
    {
		for (int i = 0; i < capacity_; i++)
		{
			// Quad i uses (4i, 4i+1, 4i+2) and (4i+3, 4i+2, 4i+1). For i = 1 that is 4,5,6 and
			// 7,6,5, the triangles tl-tr-bl and br-bl-tr.
			indices_[i * 6] = (short) (i * 4);
			indices_[i * 6 + 1] = (short) (i * 4 + 1);
			indices_[i * 6 + 2] = (short) (i * 4 + 2);
			indices_[i * 6 + 3] = (short) (i * 4 + 3);
			indices_[i * 6 + 4] = (short) (i * 4 + 2);
			indices_[i * 6 + 5] = (short) (i * 4 + 1);
		}
	}

	/// <summary>
	/// Updates a Color of a Quad (Texture Atlas).
	/// Useful when you need to update a color of a Quad.
	/// </summary>
	/// <param name="index">  The index of the desired quad </param>
	/// <param name="color"> The quad color </param>
	public void setQuadColor(uint index, ccColor4B color)
	{
		// Gives all four corners the same colour. totalQuads is not changed.
		var pColor = new SharpDX.Color(color.r, color.g, color.b, color.a);
		quads_[index * 4].Color = pColor;
		quads_[index * 4 + 1].Color = pColor;
		quads_[index * 4 + 2].Color = pColor;
		quads_[index * 4 + 3].Color = pColor;

		verticesModified = true;
	}

	/// <summary>
	/// Updates the texture coordinates of the four corners of a quad.
	/// </summary>
	/// <param name="index"> The desired index </param>
	public void setQuadTexCoords(uint index, ccVertex2F tl, ccVertex2F tr, ccVertex2F bl, ccVertex2F br)
	{
		// The corners are written in the vertex order tl, tr, bl, br, the same order updateQuad
		// uses.
		quads_[index * 4].TextureCoordinate = new Vector2(tl.u, tl.v);
		quads_[index * 4 + 1].TextureCoordinate = new Vector2(tr.u, tr.v);
		quads_[index * 4 + 2].TextureCoordinate = new Vector2(bl.u, bl.v);
		quads_[index * 4 + 3].TextureCoordinate = new Vector2(br.u, br.v);

		verticesModified = true;
	}

	/// <summary>
	/// updates a Quad (texture, vertex and color) at a certain index
	/// index must be between 0 and the atlas capacity - 1
	/// 
	/// </summary>
	/// <param name="quad"> The quad </param>
	/// <param name="n"> The atlas index </param>
	public void updateQuad(ref ccV3F_C4B_T2F_Quad quad, uint n)
	{
		// Writing past the end raises the count to n + 1. With 3 quads and n = 5 the count becomes
		// 6, and quads 3 and 4 are drawn with whatever data they already hold.
		totalQuads_ = (int) @global.MAX(n + 1, totalQuads_);

		quads_[n * 4] = gl.FromCCVertex(ref quad.tl);
		quads_[n * 4 + 1] = gl.FromCCVertex(ref quad.tr);
		quads_[n * 4 + 2] = gl.FromCCVertex(ref quad.bl);
		quads_[n * 4 + 3] = gl.FromCCVertex(ref quad.br);
		verticesModified = true;
	}

	/// <summary>
	/// Inserts a Quad (texture, vertex and color) at a certain index
	/// index must be between 0 and the atlas capacity - 1
	/// 
	/// </summary>
	/// <param name="quad"> The quad </param>
	/// <param name="index"> The atlas index </param>
	public void insertQuad(ref ccV3F_C4B_T2F_Quad quad, uint index)
	{
		// The count is raised first, so remaining is the number of quads after index that must
		// move up by one.
		totalQuads_ = totalQuads_ + 1;

		// With 5 quads and index 2, the count becomes 6 and remaining is 3. Vertices 8..19 move to
		// 12..23. The copy runs backwards so no source vertex is overwritten before it is read.
		var remaining = totalQuads_-1 - index;
		// last object doesn't need to be moved
		if (remaining > 0)
		{
			// textures will be shifted to make room for new texture
			for (long i = (long)(index + remaining) * 4 + 3; (uint)i > index * 4u + 3; --i)
			{
				quads_[i] = quads_[(long)(i - 4)];
			}
		}

		// add new quad. 
		quads_[index * 4] = gl.FromCCVertex(ref quad.tl);
		quads_[index * 4 + 1] = gl.FromCCVertex(ref quad.tr);
		quads_[index * 4 + 2] = gl.FromCCVertex(ref quad.bl);
		quads_[index * 4 + 3] = gl.FromCCVertex(ref quad.br);
		verticesModified = true;
	}

	/// <summary>
	/// Removes a quad at a given index number.
	/// The capacity remains the same, but the total number of quads to be drawn is reduced in 1
	/// 
	/// </summary>
	/// <param name="index"> The atlas index </param>
	public void removeQuadAtIndex(uint index)
	{
		// NSUIntegerMax means "no index" and is ignored.
		if(index == NSUIntegerMax)
			return;

		// not the last one
		long remaining = (totalQuads_-1) - index;
		if (remaining != 0)
		{
			// textures will be shifted to fill quad-hole
			for (long i = index * 4; i < (index + remaining) * 4; ++i)
			{
				quads_[i] = quads_[(long) (i + 4)];
			}
		}

		// The old last quad stays in the array past the new count, but it is not drawn.
		totalQuads_ = totalQuads_ - 1;
		verticesModified = true;
	}

	/// <summary>
	/// Removes all Quads.
	/// The TextureAtlas capacity remains untouched. No memory is freed.
	/// The total number of quads to be drawn will be 0
	/// 
	/// </summary>
	public void removeAllQuads()
	{
		// Only the count is reset. The vertex data stays in the arrays.
		totalQuads_ = 0;
	}

	/// <summary>
	/// Resize the capacity of the TextureAtlas.
	/// The new capacity can be lower or higher than the current one
	/// 
	/// </summary>
	/// <param name="newCapacity"> The new capacity </param>
	public bool resizeCapacity(uint newCapacity)
	{
		// An equal capacity returns at once and keeps the arrays as they are.
		if ((long)newCapacity == capacity_)
		{
			return true;
		}

		// The count is clamped to the new capacity before the arrays are rebuilt and the indices
		// refilled.
		totalQuads_ = (int) @global.MIN(totalQuads_, newCapacity);
		capacity_ = (int)newCapacity;

		System.Array.Resize(ref quads_, capacity_ * 4);
		indices_ = new short[capacity_ * 6];

		verticesModified = true;
		initIndices();

		return true;
	}

	/// <summary>
	/// start rendering from the first quad usiing the entire size of the texture atlas in memory.
	/// </summary>
	public void drawQuads()
	{
		drawNumberOfQuads((uint)totalQuads_);
	}

	/// <summary>
	/// Draws n quads from the first quad.
	/// n cannot be greater than the capacity of the atlas
	/// </summary>
	public void drawNumberOfQuads(uint n)
	{
        // Passes both the current count and the requested n, and the changed flag is cleared after
        // every draw.
        mDXTextureAtlas.Render(quads_, indices_, totalQuads_, texture_, (int)n, 0, verticesModified);
        verticesModified = false;
	}
}
