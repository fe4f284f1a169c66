using System;
using System.Collections;

namespace cocos2d
{
	/// <summary>
	/// A layer of CCMenuItems that takes touches as a targeted, swallowing delegate: the item under
	/// the touch is selected on began, followed as the touch moves, and activated if the touch
	/// ends on it.
	/// </summary>
	public class CCMenu : CCLayer, CCRGBAProtocol
	{
		protected MenuState state_;
		protected CCMenuItem selectedItem_;
		protected byte opacity_ = 255;
		protected ccColor3B color_ = ccColor3B.ccWHITE;

		/// <summary>
		/// rest is null-terminated, as the ObjC varargs were.
		/// </summary>
		public static CCMenu menuWithItems(CCMenuItem item, params object[] rest)
		{
			return (CCMenu)new CCMenu().initWithItems(item, rest == null ? null : rest.GetEnumerator());
		}

		public virtual object initWithItems(CCMenuItem item, IEnumerator args)
		{
			base.init();
			setIsTouchEnabled(true);
			CGSize s = CCDirector.sharedDirector().winSize();
			position_ = new CGPoint(s.width / 2, s.height / 2);
			int z = 0;
			if (item != null)
			{
				addChild(item, z);
				while (args != null && args.MoveNext() && args.Current != null)
					addChild((CCMenuItem)args.Current, ++z);
			}
			selectedItem_ = null;
			state_ = MenuState.kMenuStateWaiting;
			return this;
		}

		public override void registerWithTouchDispatcher()
		{
			CCTouchDispatcher.sharedDispatcher().addTargetedDelegate(this, (int)MenuPriority.kCCMenuTouchPriority, true);
		}

		/// <summary>
		/// The first visible, enabled item whose rect holds the touch, or null.
		/// </summary>
		public virtual CCMenuItem itemForTouch(UITouch touch)
		{
			CGPoint location = CCDirector.sharedDirector().convertToGL(touch.locationInView(touch.view()));
			if (children_ != null)
				foreach (CCMenuItem item in children_.items.ToArray())
				{
					if (!item.visible() || !item.isEnabled())
						continue;
					CGRect r = item.rect();
					r.origin = CGPoint.Zero;
					if (CGRectContainsPoint(r, item.convertToNodeSpace(location)))
						return item;
				}
			return null;
		}

		public override bool ccTouchBegan(UITouch touch, UIEvent @event)
		{
			if (state_ != MenuState.kMenuStateWaiting || !visible_)
				return false;
			for (CCNode c = parent_; c != null; c = c.parent())
				if (!c.visible())
					return false;
			selectedItem_ = itemForTouch(touch);
			if (selectedItem_ == null)
				return false;
			selectedItem_.selected();
			state_ = MenuState.kMenuStateTrackingTouch;
			return true;
		}

		public override void ccTouchMoved(UITouch touch, UIEvent @event)
		{
			CCMenuItem current = itemForTouch(touch);
			if (current == selectedItem_)
				return;
			if (selectedItem_ != null)
				selectedItem_.unselected();
			selectedItem_ = current;
			if (selectedItem_ != null)
				selectedItem_.selected();
		}

		public override void ccTouchEnded(UITouch touch, UIEvent @event)
		{
			if (selectedItem_ != null)
			{
				selectedItem_.unselected();
				selectedItem_.activate();
			}
			state_ = MenuState.kMenuStateWaiting;
		}

		public override void ccTouchCancelled(UITouch touch, UIEvent @event)
		{
			if (selectedItem_ != null)
				selectedItem_.unselected();
			state_ = MenuState.kMenuStateWaiting;
		}

		#region alignment
		/// <summary>
		/// One column, top to bottom, centred on the menu's origin.
		/// </summary>
		public virtual void alignItemsVerticallyWithPadding(float padding)
		{
			float height = -padding;
			foreach (CCNode item in items())
				height += item.ContentSize.height * item.ScaleY + padding;
			float y = height / 2;
			foreach (CCNode item in items())
			{
				float h = item.ContentSize.height * item.ScaleY;
				item.setPosition(new CGPoint(0, y - h / 2));
				y -= h + padding;
			}
		}

		/// <summary>
		/// One row, left to right, centred on the menu's origin.
		/// </summary>
		public virtual void alignItemsHorizontallyWithPadding(float padding)
		{
			float width = -padding;
			foreach (CCNode item in items())
				width += item.ContentSize.width * item.ScaleX + padding;
			float x = -width / 2;
			foreach (CCNode item in items())
			{
				float w = item.ContentSize.width * item.ScaleX;
				item.setPosition(new CGPoint(x + w / 2, 0));
				x += w + padding;
			}
		}

		/// <summary>
		/// columns, then the null-terminated args, give how many items go on each row, top down;
		/// each row spreads its items evenly across the window's width.
		/// </summary>
		public virtual void alignItemsInColumns(NSNumber columns, IEnumerator args)
		{
			alignInLines(counts(columns, args), true);
		}

		/// <summary>
		/// rows, then the null-terminated args, give how many items go in each column, left to
		/// right; each column spreads its items evenly down the window's height.
		/// </summary>
		public virtual void alignItemsInRows(NSNumber rows, IEnumerator args)
		{
			alignInLines(counts(rows, args), false);
		}

		static System.Collections.Generic.List<int> counts(NSNumber first, IEnumerator args)
		{
			var list = new System.Collections.Generic.List<int>();
			if (first != null)
				list.Add((int)first.doubleValue());
			while (args != null && args.MoveNext() && args.Current != null)
				list.Add((int)((NSNumber)args.Current).doubleValue());
			return list;
		}

		/// <summary>
		/// Lines are rows (across) or columns (down); each line is as thick as its thickest item
		/// plus the default padding, and the lines are centred on the menu's origin.
		/// </summary>
		void alignInLines(System.Collections.Generic.List<int> perLine, bool rows)
		{
			CCNode[] all = items();
			float padding = (float)CCMenu_enum0.kDefaultPadding;
			float[] thickness = new float[perLine.Count];
			float total = -padding;
			int n = 0;
			for (int l = 0; l < perLine.Count; l++)
			{
				for (int i = 0; i < perLine[l] && n < all.Length; i++, n++)
					thickness[l] = Math.Max(thickness[l], rows ? all[n].ContentSize.height : all[n].ContentSize.width);
				total += thickness[l] + padding;
			}
			CGSize win = CCDirector.sharedDirector().winSize();
			float along = rows ? win.width : win.height;
			float across = total / 2;
			n = 0;
			for (int l = 0; l < perLine.Count; l++)
			{
				float step = along / (perLine[l] + 1);
				for (int i = 0; i < perLine[l] && n < all.Length; i++, n++)
				{
					float a = step * (i + 1) - along / 2, b = across - thickness[l] / 2;
					all[n].setPosition(rows ? new CGPoint(a, b) : new CGPoint(-b, -a));
				}
				across -= thickness[l] + padding;
			}
		}

		CCNode[] items()
		{
			return children_ == null ? new CCNode[0] : children_.items.ToArray();
		}
		#endregion

		#region colour
		public ccColor3B Color { get { return color(); } set { setColor(value); } }
		public ccColor3B color() { return color_; }
		public void setColor(ccColor3B color)
		{
			color_ = color;
			foreach (CCNode item in items())
				if (item is CCRGBAProtocol)
					((CCRGBAProtocol)item).setColor(color);
		}

		public byte Opacity { get { return opacity(); } set { setOpacity(value); } }
		public byte opacity() { return opacity_; }
		public void setOpacity(byte opacity)
		{
			opacity_ = opacity;
			foreach (CCNode item in items())
				if (item is CCRGBAProtocol)
					((CCRGBAProtocol)item).setOpacity(opacity);
		}
		#endregion
	}

	/// <summary>
	/// A touchable node of a CCMenu; activate sends the selector to the target with the item.
	/// </summary>
	public class CCMenuItem : CCNode
	{
		protected object target_;
		protected SEL selector_;
		protected bool isEnabled_;
		protected bool isSelected_;

		public virtual object initWithTarget(object target, SEL selector)
		{
			base.init();
			anchorPoint_ = new CGPoint(0.5f, 0.5f);
			target_ = target;
			selector_ = selector;
			isEnabled_ = true;
			isSelected_ = false;
			return this;
		}

		/// <summary>
		/// The item's bounds in its parent's space.
		/// </summary>
		public virtual CGRect rect()
		{
			return new CGRect(position_.x - contentSize_.width * anchorPoint_.x, position_.y - contentSize_.height * anchorPoint_.y,
				contentSize_.width, contentSize_.height);
		}

		public virtual void activate()
		{
			if (isEnabled_ && target_ != null && selector_ != null)
				target_.performSelector(selector_, this);
		}

		public virtual void selected() { isSelected_ = true; }
		public virtual void unselected() { isSelected_ = false; }

		public bool IsSelected { get { return isSelected_; } }
		public bool IsEnabled { get { return isEnabled(); } set { setIsEnabled(value); } }
		public bool isEnabled() { return isEnabled_; }
		public virtual void setIsEnabled(bool enabled) { isEnabled_ = enabled; }
	}

	/// <summary>
	/// A menu item showing the normal, selected or disabled image (children of the item).
	/// </summary>
	public class CCMenuItemSprite : CCMenuItem, CCRGBAProtocol
	{
		protected CCNode normalImage_, selectedImage_, disabledImage_;

		public static CCMenuItemSprite itemFromNormalSprite(CCSprite normalSprite, CCSprite selectedSprite, object target, SEL selector)
		{
			return itemFromNormalSprite(normalSprite, selectedSprite, null, target, selector);
		}

		public static CCMenuItemSprite itemFromNormalSprite(CCSprite normalSprite, CCSprite selectedSprite, CCSprite disabledSprite, object target, SEL selector)
		{
			return (CCMenuItemSprite)new CCMenuItemSprite().initFromNormalSprite(normalSprite, selectedSprite, disabledSprite, target, selector);
		}

		public virtual object initFromNormalSprite(CCSprite normalSprite, CCSprite selectedSprite, CCSprite disabledSprite, object target, SEL selector)
		{
			base.initWithTarget(target, selector);
			normalImage_ = addImage(normalSprite);
			selectedImage_ = addImage(selectedSprite);
			disabledImage_ = addImage(disabledSprite);
			setContentSize(normalSprite.ContentSize);
			updateImages();
			return this;
		}

		CCNode addImage(CCSprite image)
		{
			if (image == null)
				return null;
			addChild(image, 0, (int)CCMenuItem_enum0.kCurrentItem);
			image.setAnchorPoint(CGPoint.Zero);
			return image;
		}

		/// <summary>
		/// Shows the disabled image when disabled (if any), the selected one when selected (if
		/// any), else the normal one.
		/// </summary>
		void updateImages()
		{
			CCNode shown = normalImage_;
			if (!isEnabled_ && disabledImage_ != null)
				shown = disabledImage_;
			else if (isEnabled_ && isSelected_ && selectedImage_ != null)
				shown = selectedImage_;
			foreach (CCNode image in new[] { normalImage_, selectedImage_, disabledImage_ })
				if (image != null)
					image.setVisible(image == shown);
		}

		public override void selected() { base.selected(); updateImages(); }
		public override void unselected() { base.unselected(); updateImages(); }
		public override void setIsEnabled(bool enabled) { base.setIsEnabled(enabled); updateImages(); }

		public ccColor3B Color { get { return color(); } set { setColor(value); } }
		public ccColor3B color() { return ((CCRGBAProtocol)normalImage_).color(); }
		public virtual void setColor(ccColor3B color)
		{
			foreach (CCNode image in new[] { normalImage_, selectedImage_, disabledImage_ })
				if (image != null)
					((CCRGBAProtocol)image).setColor(color);
		}

		public byte Opacity { get { return opacity(); } set { setOpacity(value); } }
		public byte opacity() { return ((CCRGBAProtocol)normalImage_).opacity(); }
		public virtual void setOpacity(byte opacity)
		{
			foreach (CCNode image in new[] { normalImage_, selectedImage_, disabledImage_ })
				if (image != null)
					((CCRGBAProtocol)image).setOpacity(opacity);
		}
	}

	/// <summary>
	/// A text menu item; the game sets only the shared font size, and makes no text items.
	/// </summary>
	public class CCMenuItemFont : CCMenuItem
	{
		public static void setFontSize(int size) { }
	}
}
