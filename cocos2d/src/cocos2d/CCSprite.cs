/*
 * Builds one textured quad from a texture or a sprite frame. setDisplayFrame and setTextureRect
 * store the rect, its rotation and its points-per-pixel scale. updateTexCoords then maps the rect
 * to normalised texture coordinates, updateVertices places the four corners in points inside the
 * content size, and updateColor fills the per-vertex colour. Flip, colour and opacity changes
 * rerun only the steps they affect.
 */
using System;

namespace cocos2d
{
	/// <summary>
	/// A textured quad. On its own it draws its quad_ with its texture; inside a CCSpriteBatchNode
	/// the batch node draws the quad instead, in one call for all its sprites.
	/// </summary>
	public class CCSprite : CCNode, CCRGBAProtocol, CCTextureProtocol
	{
		protected CCTexture2D texture_;
		protected CGRect rect_;				// texture rect, in texture pixels
		protected bool rectRotated_;
		protected float rectScale_ = 1f;	// points per texture pixel (from the sprite frame)
		protected CGPoint offsetPosition_;	// where the trimmed rect sits inside the untrimmed size
		/// <summary>
		/// This is in texture pixels and taken before flipping; updateVertices negates it for each
		/// flip and scales it to points.
		/// </summary>
		protected CGPoint unflippedOffsetPositionFromCenter_;
		protected bool flipX_, flipY_;
		protected ccColor3B color_ = ccColor3B.ccWHITE;
		protected byte opacity_ = 255;
		protected ccBlendFunc blendFunc_ = new ccBlendFunc(gl.GL_SRC_ALPHA, gl.GL_ONE_MINUS_SRC_ALPHA);
		protected ccV3F_C4B_T2F_Quad quad_;
		internal ccV3F_C4B_T2F_Quad quad { get { return quad_; } }
		CCDXTextureAtlas dxAtlas_;

		#region creation
		public static CCSprite spriteWithTexture(CCTexture2D texture)
		{
			return new CCSprite().initWithTexture(texture);
		}

		public static CCSprite spriteWithFile(string filename)
		{
			// The cast is needed because initWithFile is declared to return object.
			return (CCSprite)new CCSprite().initWithFile(filename);
		}

		public static CCSprite spriteWithSpriteFrame(CCSpriteFrame frame)
		{
			return new CCSprite().initWithSpriteFrame(frame);
		}

		public static CCSprite spriteWithSpriteFrameName(string name)
		{
			return (CCSprite)new CCSprite().initWithSpriteFrameName(name);
		}

		public override object init()
		{
			base.init();
			anchorPoint_ = new CGPoint(0.5f, 0.5f);
			// texture_ is still null here, so updateTexCoords returns early; only the zero-size
			// vertices and the colours are set.
			setTextureRect(CGRect.Zero);
			return this;
		}

		public CCSprite initWithTexture(CCTexture2D texture)
		{
			init();
			CGRect rect = CGRect.Zero;
			// A null texture leaves a zero rect, so the sprite has no size and draw skips it.
			if (texture != null)
				rect.size = texture.ContentSize;
			// The texture must be set before setTextureRect, because updateTexCoords divides by
			// its pixel size.
			texture_ = texture;
			setTextureRect(rect);
			return this;
		}

		public virtual object initWithFile(string filename)
		{
			return initWithTexture(CCTextureCache.sharedTextureCache().addImage(filename));
		}

		public CCSprite initWithSpriteFrame(CCSpriteFrame frame)
		{
			init();
			setDisplayFrame(frame);
			return this;
		}

		public virtual object initWithSpriteFrameName(string name)
		{
			CCSpriteFrame frame = CCSpriteFrameCache.sharedSpriteFrameCache().spriteFrameByName(name);
			NSAssert(frame != null, "Invalid spriteFrameName: " + name);
			return initWithSpriteFrame(frame);
		}
		#endregion

		#region texture and rect
		public CCTexture2D Texture { get { return texture_; } }
		public CCTexture2D texture() { return texture_; }
		/// <summary>
		/// Only the texture coordinates are recomputed: the current rect, content size and vertices
		/// are reused against the new texture's pixel dimensions.
		/// </summary>
		public void setTexture(CCTexture2D texture) { texture_ = texture; updateTexCoords(); }

		public CCTextureAtlas TextureAtlas
		{
			// This is null when the parent is not a CCSpriteBatchNode.
			get { return parent_ is CCSpriteBatchNode ? ((CCSpriteBatchNode)parent_).TextureAtlas : null; }
		}

		public CGRect TextureRect { get { return rect_; } }
		public bool TextureRectRotated { get { return rectRotated_; } }
		/// <summary>
		/// Converts the content size from points back to texture pixels; for example, 100×50 points
		/// with rectScale_ 0.5 gives 200×100.
		/// </summary>
		public CGSize ContentSizeInPixels { get { return new CGSize(contentSize_.width / rectScale_, contentSize_.height / rectScale_); } }

		public void setDisplayFrame(CCSpriteFrame frame)
		{
			// The offset and rectScale_ must be set before setTextureRect, because the content
			// size and the vertices are computed from them.
			unflippedOffsetPositionFromCenter_ = frame.OffsetInPixels;
			texture_ = frame.Texture;
			// Rect width 32 over RectInPixels width 64 gives 0.5 points per pixel; a zero pixel
			// width falls back to 1 instead of dividing by zero.
			rectScale_ = frame.RectInPixels.size.width != 0 ? frame.Rect.size.width / frame.RectInPixels.size.width : 1f;
			setTextureRect(frame.RectInPixels, frame.Rotated, frame.OriginalSizeInPixels);
		}

		public void setTextureRect(CGRect rect)
		{
			// Without trimming or rotation, the untrimmed size is simply the rect size.
			setTextureRect(rect, false, rect.size);
		}

		/// <summary>
		/// rect is the trimmed part of the texture; untrimmedSize (pixels) becomes the content size.
		/// </summary>
		public virtual void setTextureRect(CGRect rect, bool rotated, CGSize untrimmedSize)
		{
			rect_ = rect;
			rectRotated_ = rotated;
			// The content size is set first because updateVertices centres the rect inside it.
			setContentSize(new CGSize(untrimmedSize.width * rectScale_, untrimmedSize.height * rectScale_));
			updateTexCoords();
			updateVertices();
		}

		void updateVertices()
		{
			CGPoint off = unflippedOffsetPositionFromCenter_;
			if (flipX_) off.x = -off.x;
			if (flipY_) off.y = -off.y;
			float w = rect_.size.width * rectScale_, h = rect_.size.height * rectScale_;
			// With rectScale_ 1, content 100×100, rect 80×60 and offset (5,-3), offsetPosition_ is
			// (5+10, -3+20) = (15,17), so the quad spans x 15..95 and y 17..77.
			offsetPosition_ = new CGPoint(off.x * rectScale_ + (contentSize_.width - w) / 2, off.y * rectScale_ + (contentSize_.height - h) / 2);
			float x1 = offsetPosition_.x, y1 = offsetPosition_.y, x2 = x1 + w, y2 = y1 + h;
			quad_.bl.vertices = new ccVertex3F(x1, y1, 0);
			quad_.br.vertices = new ccVertex3F(x2, y1, 0);
			quad_.tl.vertices = new ccVertex3F(x1, y2, 0);
			quad_.tr.vertices = new ccVertex3F(x2, y2, 0);
			updateColor();
		}

		void updateTexCoords()
		{
			// Without a loaded texture there are no pixel sizes to divide by, so the old
			// coordinates are kept.
			if (texture_ == null || texture_.texture == null)
				return;
			float aw = texture_.PixelsWide, ah = texture_.PixelsHigh;
			// Rect coordinates are normalised by the texture's pixel size; for example, a
			// 256-pixel-wide texture with rect x 64 and width 32 gives left 0.25 and right 0.375.
			float left = rect_.origin.x / aw, top = rect_.origin.y / ah, right, bottom;
			// A rotated rect lies turned in the texture, so width and height swap when measuring
			// its span and the corners are assigned turned as well. That is why flipX swaps top
			// and bottom here, and flipY swaps left and right.
			if (rectRotated_)
			{
				right = left + rect_.size.height / aw;
				bottom = top + rect_.size.width / ah;
				if (flipX_) { float t = top; top = bottom; bottom = t; }
				if (flipY_) { float t = left; left = right; right = t; }
				quad_.bl.texCoords = new ccVertex2F(left, top);
				quad_.br.texCoords = new ccVertex2F(left, bottom);
				quad_.tl.texCoords = new ccVertex2F(right, top);
				quad_.tr.texCoords = new ccVertex2F(right, bottom);
			}
			else
			{
				right = left + rect_.size.width / aw;
				bottom = top + rect_.size.height / ah;
				if (flipX_) { float t = left; left = right; right = t; }
				if (flipY_) { float t = top; top = bottom; bottom = t; }
				// The bottom vertices take the bottom texture row: vertex y grows upward, while
				// texture y grows downward from the rect origin.
				quad_.bl.texCoords = new ccVertex2F(left, bottom);
				quad_.br.texCoords = new ccVertex2F(right, bottom);
				quad_.tl.texCoords = new ccVertex2F(left, top);
				quad_.tr.texCoords = new ccVertex2F(right, top);
			}
		}

		public bool FlipX { get { return flipX_; } set { setFlipX(value); } }
		public void setFlipX(bool b)
		{
			// Setting the same value returns early and skips recomputing the quad.
			if (flipX_ == b) return;
			flipX_ = b;
			updateTexCoords();
			// Both steps are needed: the texture coordinates mirror the image, and the vertices
			// mirror the frame offset.
			updateVertices();
		}

		public bool FlipY { get { return flipY_; } set { setFlipY(value); } }
		public void setFlipY(bool b)
		{
			if (flipY_ == b) return;
			flipY_ = b;
			updateTexCoords();
			updateVertices();
		}
		#endregion

		#region colour
		public ccColor3B Color { get { return color(); } set { setColor(value); } }
		public virtual ccColor3B color() { return color_; }
		public virtual void setColor(ccColor3B color)
		{
			color_ = color;
			updateColor();
		}

		public byte Opacity { get { return opacity(); } set { setOpacity(value); } }
		public virtual byte opacity() { return opacity_; }
		public virtual void setOpacity(byte opacity)
		{
			opacity_ = opacity;
			updateColor();
		}

		void updateColor()
		{
			ccColor4B c = new ccColor4B(color_.r, color_.g, color_.b, opacity_);
			// All four corners share one colour, so the tint and opacity are uniform over the
			// quad.
			quad_.bl.colors = quad_.br.colors = quad_.tl.colors = quad_.tr.colors = c;
		}

		public ccBlendFunc BlendFunc { get { return blendFunc_; } }
		public ccBlendFunc blendFunc() { return blendFunc_; }
		public void setBlendFunc(ccBlendFunc blendFunc) { blendFunc_ = blendFunc; }
		#endregion

		public override void draw()
		{
			// Inside a batch node the parent draws this quad, so drawing here as well would draw
			// it twice.
			if (texture_ == null || parent_ is CCSpriteBatchNode)
				return;
			// The atlas is created on the first draw and then reused on every later draw through
			// the ref argument.
			if (dxAtlas_ == null)
				dxAtlas_ = new CCDXTextureAtlas();
			glBlendFunc(blendFunc_.src, blendFunc_.dst);
			glBindTexture(gl.GL_TEXTURE_2D, texture_);
			glCCQuadPointer(ref quad_);
			glDrawArrays(gl.GL_TRIANGLE_STRIP, 0, 4, ref dxAtlas_);
		}
	}
}
