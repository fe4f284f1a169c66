using System;
using System.Collections.Generic;

namespace cocos2d
{
	/// <summary>
	/// A texture plus the rect of one image in it. Rect is in points; the InPixels members are in
	/// texture pixels (they differ when a sheet is registered with a scale factor).
	/// </summary>
	public class CCSpriteFrame : NSObject
	{
		protected CCTexture2D texture_;
		protected CGRect rect_, rectInPixels_;
		protected bool rotated_;
		protected CGPoint offsetInPixels_;
		protected CGSize originalSizeInPixels_;

		public static CCSpriteFrame frameWithTexture(CCTexture2D texture, CGRect rect, CGPoint offset)
		{
			return frameWithTexture(texture, rect, false, offset, rect.size);
		}

		public static CCSpriteFrame frameWithTexture(CCTexture2D texture, CGRect rect, bool rotated, CGPoint offset, CGSize originalSize)
		{
			return new CCSpriteFrame().initWithTexture(texture, rect, rotated, offset, originalSize, 1f);
		}

		public CCSpriteFrame initWithTexture(CCTexture2D texture, CGRect rectInPixels, bool rotated, CGPoint offset, CGSize originalSize, float scale)
		{
			init();
			texture_ = texture;
			rectInPixels_ = rectInPixels;
			rect_ = new CGRect(rectInPixels.origin.x * scale, rectInPixels.origin.y * scale, rectInPixels.size.width * scale, rectInPixels.size.height * scale);
			rotated_ = rotated;
			offsetInPixels_ = offset;
			originalSizeInPixels_ = originalSize;
			return this;
		}

		public CCTexture2D Texture { get { return texture_; } }
		public CGRect Rect { get { return rect_; } }
		public CGRect RectInPixels { get { return rectInPixels_; } }
		public bool Rotated { get { return rotated_; } }
		public CGPoint OffsetInPixels { get { return offsetInPixels_; } }
		public CGSize OriginalSizeInPixels { get { return originalSizeInPixels_; } }
	}

	/// <summary>
	/// Named sprite frames, filled from cocos2d sprite-sheet plists.
	/// </summary>
	public class CCSpriteFrameCache : NSObject
	{
		static CCSpriteFrameCache sharedCache_;
		readonly Dictionary<string, CCSpriteFrame> spriteFrames_ = new Dictionary<string, CCSpriteFrame>();

		public static CCSpriteFrameCache sharedSpriteFrameCache()
		{
			if (sharedCache_ == null)
				sharedCache_ = new CCSpriteFrameCache();
			return sharedCache_;
		}

		/// <summary>
		/// Each entry of "frames" gives frame "{{x,y},{w,h}}", offset "{x,y}", rotated and
		/// sourceSize "{w,h}", all in texture pixels; scale turns pixels into points.
		/// </summary>
		public void addSpriteFramesWithDictionary(NSDictionary dict, CCTexture2D texture, float scale)
		{
			NSDictionary frames = (NSDictionary)dict.valueForKey("frames");
			foreach (string name in frames.Keys)
			{
				NSDictionary f = (NSDictionary)frames.valueForKey(name);
				spriteFrames_[name] = new CCSpriteFrame().initWithTexture(texture,
					CGRectFromString((string)f.valueForKey("frame")), f.valueForKey("rotated").boolValue(),
					CGPointFromString((string)f.valueForKey("offset")),
					CGSizeFromString((string)f.valueForKey("sourceSize")), scale);
			}
		}

		public void addSpriteFrame(CCSpriteFrame frame, string name)
		{
			spriteFrames_[name] = frame;
		}

		/// <summary>
		/// Null when no frame has that name.
		/// </summary>
		public CCSpriteFrame spriteFrameByName(string name)
		{
			CCSpriteFrame frame;
			spriteFrames_.TryGetValue(name, out frame);
			return frame;
		}
	}
}
