using System;

namespace cocos2d
{
	/// <summary>
	/// A screen-sized node that can take touches. With touches enabled it registers with the touch
	/// dispatcher while it is running: as a standard (multi-touch) delegate unless a subclass
	/// overrides registerWithTouchDispatcher.
	/// </summary>
	public class CCLayer : CCNode, CCTargetedTouchDelegate_optional, CCStandardTouchDelegate_optional
	{
		protected bool isTouchEnabled_;

		public static new CCLayer node()
		{
			return (CCLayer)new CCLayer().init();
		}

		public override object init()
		{
			base.init();
			isRelativeAnchorPoint_ = false;
			anchorPoint_ = new CGPoint(0.5f, 0.5f);
			setContentSize(CCDirector.sharedDirector().winSize());
			return this;
		}

		public virtual void registerWithTouchDispatcher()
		{
			CCTouchDispatcher.sharedDispatcher().addStandardDelegate(this, 0);
		}

		public bool IsTouchEnabled { get { return isTouchEnabled_; } set { setIsTouchEnabled(value); } }
		public virtual void setIsTouchEnabled(bool enabled)
		{
			if (isTouchEnabled_ == enabled)
				return;
			isTouchEnabled_ = enabled;
			if (isRunning_)
			{
				if (enabled)
					registerWithTouchDispatcher();
				else
					CCTouchDispatcher.sharedDispatcher().removeDelegate(this);
			}
		}

		public override void onEnter()
		{
			if (isTouchEnabled_)
				registerWithTouchDispatcher();
			base.onEnter();
		}

		public override void onExit()
		{
			if (isTouchEnabled_)
				CCTouchDispatcher.sharedDispatcher().removeDelegate(this);
			base.onExit();
		}

		// Subclasses override the callbacks they use; a layer claims no touch by default.
		public virtual bool ccTouchBegan(UITouch touch, UIEvent @event) { return false; }
		public virtual void ccTouchMoved(UITouch touch, UIEvent @event) { }
		public virtual void ccTouchEnded(UITouch touch, UIEvent @event) { }
		public virtual void ccTouchCancelled(UITouch touch, UIEvent @event) { }
		public virtual void ccTouchesBegan(NSSet touches, UIEvent @event) { }
		public virtual void ccTouchesMoved(NSSet touches, UIEvent @event) { }
		public virtual void ccTouchesEnded(NSSet touches, UIEvent @event) { }
		public virtual void ccTouchesCancelled(NSSet touches, UIEvent @event) { }
	}

	/// <summary>
	/// A layer filled with one colour.
	/// </summary>
	public class CCColorLayer : CCLayer, CCRGBAProtocol, CCBlendProtocol
	{
		protected ccColor3B color_;
		protected byte opacity_;
		protected ccBlendFunc blendFunc_ = new ccBlendFunc(gl.GL_SRC_ALPHA, gl.GL_ONE_MINUS_SRC_ALPHA);
		protected float[] squareVertices_ = new float[8];
		protected byte[] squareColors_ = new byte[16];
		CCDXTextureAtlas dxAtlas_;

		public static CCColorLayer layerWithColor(ccColor4B color)
		{
			CGSize s = CCDirector.sharedDirector().winSize();
			return layerWithColor(color, s.width, s.height);
		}

		public static CCColorLayer layerWithColor(ccColor4B color, float w, float h)
		{
			return (CCColorLayer)new CCColorLayer().initWithColor(color, w, h);
		}

		public virtual object initWithColor(ccColor4B color, float w, float h)
		{
			base.init();
			color_ = new ccColor3B(color.r, color.g, color.b);
			opacity_ = color.a;
			updateColor();
			setContentSize(new CGSize(w, h));
			return this;
		}

		public override void setContentSize(CGSize size)
		{
			squareVertices_[2] = squareVertices_[6] = size.width;
			squareVertices_[5] = squareVertices_[7] = size.height;
			base.setContentSize(size);
		}

		public void changeWidth(int w) { setContentSize(new CGSize(w, contentSize_.height)); }
		public void changeHeight(int h) { setContentSize(new CGSize(contentSize_.width, h)); }

		public ccColor3B Color { get { return color(); } set { setColor(value); } }
		public ccColor3B color() { return color_; }
		public virtual void setColor(ccColor3B color) { color_ = color; updateColor(); }

		public byte Opacity { get { return opacity(); } set { setOpacity(value); } }
		public virtual byte opacity() { return opacity_; }
		public virtual void setOpacity(byte opacity) { opacity_ = opacity; updateColor(); }
		public void setOpacity(int opacity) { setOpacity((byte)opacity); }

		public ccBlendFunc BlendFunc { get { return blendFunc_; } }
		public ccBlendFunc blendFunc() { return blendFunc_; }
		public void setBlendFunc(ccBlendFunc blendFunc) { blendFunc_ = blendFunc; }

		/// <summary>
		/// Corners in strip order bl, br, tl, tr, 4 bytes each.
		/// </summary>
		protected virtual void updateColor()
		{
			for (int i = 0; i < 4; i++)
			{
				squareColors_[i * 4] = color_.r;
				squareColors_[i * 4 + 1] = color_.g;
				squareColors_[i * 4 + 2] = color_.b;
				squareColors_[i * 4 + 3] = opacity_;
			}
		}

		public override void draw()
		{
			if (dxAtlas_ == null)
				dxAtlas_ = new CCDXTextureAtlas();
			glDisableClientState(gl.GL_TEXTURE_COORD_ARRAY);
			glDisable(gl.GL_TEXTURE_2D);
			glVertexPointer(2, gl.GL_FLOAT, 0, squareVertices_);
			glColorPointer(4, gl.GL_UNSIGNED_BYTE, 0, squareColors_);
			glBlendFunc(blendFunc_.src, blendFunc_.dst);
			glDrawArrays(gl.GL_TRIANGLE_STRIP, 0, 4, ref dxAtlas_);
			glEnable(gl.GL_TEXTURE_2D);
			glEnableClientState(gl.GL_TEXTURE_COORD_ARRAY);
		}
	}

	/// <summary>
	/// A colour layer shaded from a start to an end colour along a direction vector. Its opacity
	/// scales both ends' opacities. Made with one colour (initWithColor(color, w, h)) it is a plain
	/// colour layer.
	/// </summary>
	public class CCLayerGradient : CCColorLayer
	{
		protected ccColor3B endColor_;
		protected byte startOpacity_, endOpacity_;
		protected CGPoint vector_;

		public static CCLayerGradient layerWithColor(ccColor4B start, ccColor4B end, CGPoint v)
		{
			return (CCLayerGradient)new CCLayerGradient().initWithColor(start, end, v);
		}

		public virtual object initWithColor(ccColor4B start, ccColor4B end, CGPoint v)
		{
			endColor_ = new ccColor3B(end.r, end.g, end.b);
			startOpacity_ = start.a;
			endOpacity_ = end.a;
			vector_ = v;
			CGSize s = CCDirector.sharedDirector().winSize();
			return base.initWithColor(new ccColor4B(start.r, start.g, start.b, 255), s.width, s.height);
		}

		/// <summary>
		/// Corners bl, br, tl, tr at (-1,-1), (1,-1), (-1,1), (1,1): the start colour lies toward
		/// -vector, the end colour toward +vector.
		/// </summary>
		protected override void updateColor()
		{
			float h = ccpLength(vector_);
			if (h == 0)
			{
				base.updateColor();
				return;
			}
			float c = (float)Math.Sqrt(2);
			CGPoint u = new CGPoint(vector_.x / h, vector_.y / h);
			u = ccpMult(u, c / (Math.Abs(u.x) + Math.Abs(u.y)));
			float o = opacity_ / 255f;
			float[] k = { c + u.x + u.y, c - u.x + u.y, c + u.x - u.y, c - u.x - u.y };
			for (int i = 0; i < 4; i++)
			{
				float t = k[i] / (2f * c);	// 1 = all start colour
				squareColors_[i * 4] = (byte)(endColor_.r + (color_.r - endColor_.r) * t);
				squareColors_[i * 4 + 1] = (byte)(endColor_.g + (color_.g - endColor_.g) * t);
				squareColors_[i * 4 + 2] = (byte)(endColor_.b + (color_.b - endColor_.b) * t);
				squareColors_[i * 4 + 3] = (byte)((endOpacity_ + (startOpacity_ - endOpacity_) * t) * o);
			}
		}
	}

	/// <summary>
	/// The root of a screen; centred on the window, anchor at its origin.
	/// </summary>
	public class CCScene : CCNode
	{
		public static new CCScene node()
		{
			return (CCScene)new CCScene().init();
		}

		public override object init()
		{
			base.init();
			isRelativeAnchorPoint_ = false;
			anchorPoint_ = new CGPoint(0.5f, 0.5f);
			setContentSize(CCDirector.sharedDirector().winSize());
			return this;
		}
	}
}
