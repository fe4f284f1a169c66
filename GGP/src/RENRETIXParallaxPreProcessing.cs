/*
 * Prepares the triangles of an animation's first frame for drawing in horizontal order.
 * createTriangles copies each triangle of frame 0 and reorders its vertex indices by x, recording
 * the largest right-most x as _width. createSortedLists then builds two permutations of those
 * triangles: ascending by left-most x and descending by right-most x. The init method rewrites the
 * frame's index range in the animation data itself into left-to-right order and fills a separate
 * array in right-to-left order. It relies on the triangles being copied before the shared index
 * buffer is overwritten.
 */
using System;
using cocos2d;

public class RENRETIXParallaxPreProcessing : NSObject
{
	protected RENRETIXAnimationData _data;
	protected float _width;

	protected short[] _rightToLeftIndices;


	/// <summary>
	/// Holds one entry per triangle of frame 0, each with left, mid and right ordered by ascending
	/// x.
	/// </summary>
	internal RENRETIXTriangle[] _triangles;
	/// <summary>
	/// Holds positions into _triangles rather than the triangles themselves.
	/// </summary>
	private int[] _leftToRight;
	private int[] _rightToLeft;

	public RENRETIXAnimationData Data
	{
		get { return data(); }
	}

	public RENRETIXAnimationData data()
	{
	    return _data;
	}

	/// <summary>
	/// Vertices are stored as interleaved x,y pairs, so index * 2 gives a vertex's x. This ordering
	/// is ascending by the left vertex's x.
	/// </summary>
	private int SortByLeftMost(int v1, int v2)
	{
		RENRETIXTriangle[] tri = _triangles;
	    float lx1 = tri[v1]._data.Layout.vertices[tri[v1].left * 2];
	    float lx2 = tri[v2]._data.Layout.vertices[tri[v2].left * 2];
	
	    if (lx1 < lx2)
	    {
	        return -1;
	    }
	    else if (lx1 > lx2)
	    {
	        return 1;
	    }
	    else
	    {
	        return 0;
	    }
	}

	/// <summary>
	/// The result is reversed relative to SortByLeftMost, giving descending order by the right
	/// vertex's x.
	/// </summary>
	private int SortByRightMost(int v1, int v2)
	{
		RENRETIXTriangle[] tri = _triangles;
		float rx1 = tri[v1]._data.Layout.vertices[tri[v1].right * 2];
		float rx2 = tri[v2]._data.Layout.vertices[tri[v2].right * 2];

	    if (rx1 > rx2)
	    {
	        return -1;
	    }
	    else if (rx1 < rx2)
	    {
	        return 1;
	    }
	    else
	    {
	        return 0;
	    }
	}

	/// <summary>
	/// Sorts three vertices with three compare-and-swaps. For x values l=5, m=2, r=3, the first
	/// swap gives 2,5,3, the second changes nothing, and the third gives 2,3,5. _width starts at 0,
	/// so it only grows past 0 for positive x.
	/// </summary>
	public void arranjeTriangle(ref RENRETIXTriangle triangle)
	{
		float l = _data.Layout.vertices[triangle.left * 2];
	    float m = _data.Layout.vertices[triangle.mid * 2];
	    float r = _data.Layout.vertices[triangle.right * 2];
	
	    if (l > m) {
	        short temp = triangle.left;
	        triangle.left = triangle.mid;
	        triangle.mid = temp;
	
	        float tempF = l;
	        l = m;
	        m = tempF;
	    }
	    
	    if (l > r) {
	        short temp = triangle.left;
	        triangle.left = triangle.right;
	        triangle.right = temp;

	        float tempF = l;
	        l = r;
	        r = tempF;
	    }
	    
	    if (m > r) {
	        short temp = triangle.mid;
	        triangle.mid = triangle.right;
	        triangle.right = temp;

	        float tempF = m;
	        m = r;
	        r = tempF;
	    }
	    
	    if (_width < r) {
	        _width = r;
	    }
	}

	public void createTriangles()
	{
		int anim = 0;
	    // The frame's indicesAmount is treated as the number of triangles, with each triangle
	    // taking three consecutive entries starting at indicesOffset.
	    int triangleCount = (int)_data.Layout.anims[0].frames[anim].indicesAmount;
	    _triangles = new RENRETIXTriangle[(int)_data.Layout.anims[0].frames[anim].indicesAmount];

	
	    for (ushort i = 0; i < triangleCount; i++) 
	    {
	        int index = i;
	        ushort indiceIndex = (ushort)((int)_data.Layout.anims[0].frames[anim].indicesOffset + i * 3);
	
	        _triangles[index].left  = _data.Layout.indices[indiceIndex];
	        _triangles[index].mid   = _data.Layout.indices[indiceIndex + 1];
	        _triangles[index].right = _data.Layout.indices[indiceIndex + 2];
	        _triangles[index]._data = _data;
	
	        // Passing the array element by ref reorders the stored copy in place.
	        arranjeTriangle(ref _triangles[index]);
	    }
	}

	public void createSortedLists()
	{
	    _leftToRight = new int[_triangles.Length];
	    _rightToLeft = new int[_triangles.Length];
	    for (int i = 0; i < _triangles.Length; i++)
	    {
	        _leftToRight[i] = i;
	        _rightToLeft[i] = i;
	    }
	
	    // Array.Sort is not stable, so triangles whose extreme x values tie can appear in either
	    // order.
	    Array.Sort(_leftToRight, SortByLeftMost);
	    Array.Sort(_rightToLeft, SortByRightMost);
	}

	public virtual object initWithRENRETIXAnimationData(RENRETIXAnimationData data)
	{
	    if ((init() != null))
	    {
	        _data = data;
	        _width = 0;
	
	        createTriangles();
	        createSortedLists();
	        
			int offset = 0;
			// dest is the layout's own index array. The loop below overwrites frame 0's range in
			// the shared animation data, reading only from _triangles, which already holds the
			// copies.
			short[] dest = leftToRightIndexes(ref offset);
	
	        for (int i = 0; i < _leftToRight.Length; i++)
	        {
	            int index = _leftToRight[i];
	            ushort j = (ushort)(i * 3);
	
	            dest[offset + j]     = _triangles[index].left;
	            dest[offset + j + 1] = _triangles[index].mid;
	            dest[offset + j + 2] = _triangles[index].right;
	        }
	
	        // The right-to-left order goes into a private array that starts at 0 rather than at
	        // the frame offset.
	        _rightToLeftIndices = new short[_data.Layout.indicesAmount * 3];
	        for (int i = 0; i < _rightToLeft.Length; i++)
	        {
	            int index = _rightToLeft[i];
	            ushort j = (ushort)(i * 3);
	
	            _rightToLeftIndices[j]     = _triangles[index].left;
	            _rightToLeftIndices[j + 1] = _triangles[index].mid;
	            _rightToLeftIndices[j + 2] = _triangles[index].right;
	        }
	    }
	
	    return this;
	}
	
	
	public override void dealloc()
	{
		global.free(ref _rightToLeftIndices);
		base.dealloc();
	}

	/// <summary>
	/// The returned instance is autoreleased, so a caller that keeps it must retain it.
	/// </summary>
	public static object preprocessingWithRENRETIXAnimationData(RENRETIXAnimationData data)
	{
	    return new RENRETIXParallaxPreProcessing().initWithRENRETIXAnimationData(data).autorelease();
	}

	public RENRETIXTriangle[] triangles()
	{
	    return _triangles;
	}

	public int[] leftToRight()
	{
	    return _leftToRight;
	}

	public int[] rightToLeft()
	{
	    return _rightToLeft;
	}

	public short[] leftToRightIndexes(ref int offset)
	{
	    offset = (int)_data.Layout.anims[0].frames[0].indicesOffset;
	    return _data.Layout.indices;
	}

	public short[] rightToLeftIndexes()
	{
	    return _rightToLeftIndices;
	}

	public float width()
	{
	    return _width;
	}
}
