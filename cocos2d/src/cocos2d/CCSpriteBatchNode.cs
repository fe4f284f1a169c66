using System;

namespace cocos2d
{
	/// <summary>
	/// Draws all the sprites below it (which share its texture) from one texture atlas in one
	/// call. The quads are rebuilt each frame in the batch node's space, in z order.
	/// </summary>
	public class CCSpriteBatchNode : CCNode, CCTextureProtocol
	{
		const uint kDefaultCapacity = 29;
		protected CCTextureAtlas textureAtlas_;
		protected ccBlendFunc blendFunc_ = new ccBlendFunc(gl.GL_SRC_ALPHA, gl.GL_ONE_MINUS_SRC_ALPHA);

		public static CCSpriteBatchNode batchNodeWithTexture(CCTexture2D tex)
		{
			return batchNodeWithTexture(tex, kDefaultCapacity);
		}

		public static CCSpriteBatchNode batchNodeWithTexture(CCTexture2D tex, uint capacity)
		{
			return (CCSpriteBatchNode)new CCSpriteBatchNode().initWithTexture(tex, capacity);
		}

		public static CCSpriteBatchNode batchNodeWithFile(string file, int capacity)
		{
			return batchNodeWithTexture(CCTextureCache.sharedTextureCache().addImage(file), (uint)capacity);
		}

		public virtual object initWithTexture(CCTexture2D tex, uint capacity)
		{
			base.init();
			children_ = new NSMutableArray<CCNode>();	// a batch node always has its child list
			textureAtlas_ = new CCTextureAtlas().initWithTexture(tex, capacity == 0 ? kDefaultCapacity : capacity);
			return this;
		}

		public CCTextureAtlas TextureAtlas { get { return textureAtlas_; } }

		public CCTexture2D Texture { get { return texture(); } }
		public CCTexture2D texture() { return textureAtlas_.Texture; }
		public void setTexture(CCTexture2D texture) { textureAtlas_.Texture = texture; }
		public ccBlendFunc BlendFunc { get { return blendFunc_; } }
		public ccBlendFunc blendFunc() { return blendFunc_; }
		public void setBlendFunc(ccBlendFunc blendFunc) { blendFunc_ = blendFunc; }

		/// <summary>
		/// Every sprite below the batch node, in drawing order (lowest z first).
		/// </summary>
		public NSMutableArray<CCSprite> Descendants { get { return descendants(); } }
		public NSMutableArray<CCSprite> descendants()
		{
			NSMutableArray<CCSprite> list = new NSMutableArray<CCSprite>();
			addDescendants(this, list);
			return list;
		}

		static void addDescendants(CCNode node, NSMutableArray<CCSprite> list)
		{
			if (node.Children == null)
				return;
			foreach (CCNode child in node.Children)
			{
				if (child is CCSprite)
					list.addObject((CCSprite)child);
				addDescendants(child, list);
			}
		}

		/// <summary>
		/// Children are drawn by draw(), not visited one by one.
		/// </summary>
		public override void visit()
		{
			if (!visible_)
				return;
			glPushMatrix();
			transform();
			draw();
			glPopMatrix();
		}

		public override void draw()
		{
			textureAtlas_.removeAllQuads();
			uint n = 0;
			addQuads(this, CGAffineTransformIdentity, ref n);
			if (n == 0)
				return;
			glBlendFunc(blendFunc_.src, blendFunc_.dst);
			textureAtlas_.drawQuads();
		}

		/// <summary>
		/// toBatch maps the node's space into the batch node's.
		/// </summary>
		void addQuads(CCNode node, CGAffineTransform toBatch, ref uint n)
		{
			if (node.Children == null)
				return;
			foreach (CCNode child in node.Children.items.ToArray())
			{
				if (!child.Visible)
					continue;
				CGAffineTransform t = CGAffineTransformConcat(child.nodeToParentTransform(), toBatch);
				if (child is CCSprite)
				{
					ccV3F_C4B_T2F_Quad q = ((CCSprite)child).quad;
					applyTransform(ref q.bl.vertices, ref t);
					applyTransform(ref q.br.vertices, ref t);
					applyTransform(ref q.tl.vertices, ref t);
					applyTransform(ref q.tr.vertices, ref t);
					if (n == textureAtlas_.capacity)
						textureAtlas_.resizeCapacity(n * 4 / 3 + 1);
					textureAtlas_.updateQuad(ref q, n++);
				}
				addQuads(child, t, ref n);
			}
		}

		static void applyTransform(ref ccVertex3F v, ref CGAffineTransform t)
		{
			CGPoint p = CGPointApplyAffineTransform(new CGPoint(v.x, v.y), ref t);
			v.x = p.x;
			v.y = p.y;
		}
	}
}
