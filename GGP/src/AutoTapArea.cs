/*
 * A half-screen touch layer carrying a button sprite, set up as either the right-side lift control
 * or the left-side double-jump control. initWithParent picks the side and the sign of _factor, and
 * subscribes to notifications. It then lays out the area and the sprites and adds itself to the
 * parent. Touches passed in from outside are tested against this half, and a hit plays either a
 * persistent highlight (right side) or a short-lived one (left side).
 */
using Microsoft.Xna.Framework;
using cocos2d;

public class AutoTapArea : CCLayer
{
	/// <summary>
	/// -1 for the right side and 1 for the left; it multiplies MARGIN so that each area is pushed
	/// inward from its screen edge.
	/// </summary>
	protected int _factor;
	protected TapAreaType _side;
	protected CCSprite _buttonVisuals;
	protected CCSprite _buttonVisualsHL;
	protected bool _canJump;
	/// <summary>
	/// Set when CAN_JUMP reports false, so that _canJump is cleared on the next startFade rather
	/// than at once.
	/// </summary>
	protected bool _markDisable;

	public virtual object initWithParent(CCNode parent, TapAreaType type, int depth)
	{
		base.init();
		if (this != null)
		{
			_side = type;
			if (_side == TapAreaType.kTapAreaRight)
			{
				_factor = -1;
				NSNotificationCenter.defaultCenter().addObserver(this, new SEL("notifyGameImpactEnded"), "TOWER_LEFT_SCREEN", null);
			}
			else
			{
				_factor = 1;
				NSNotificationCenter.defaultCenter().addObserver(this, new SEL("canJump"), "CAN_JUMP", null);
				_canJump = true;
			}
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("playerDied"), "DIE_ANY", null);
			_buttonVisualsHL = null;
			createArea();
			createVisuals();
			parent.addChild(this, depth);
		}
		return this;
	}

	public override void dealloc()
	{
		prepareDeletion();
		base.dealloc();
	}

	/// <summary>
	/// Also run from dealloc: it stops actions, drops every observer and this layer's entry in the
	/// game layer's tapAreas list, then removes the layer from the scene.
	/// </summary>
	public void prepareDeletion()
	{
		stopAllActions();
		NSNotificationCenter.defaultCenter().removeObserver(this);
		Manager.sharedManager().GameLayer.tapAreas().removeObject(this);
		this.removeFromParentAndCleanup(true);
	}

	/// <summary>
	/// Also stops actions on both button sprites, which base.stopAllActions on this layer does not
	/// reach.
	/// </summary>
	public override void stopAllActions()
	{
		this._buttonVisuals.stopAllActions();
		if (this._buttonVisualsHL != null)
		{
			this._buttonVisualsHL.stopAllActions();
		}
		base.stopAllActions();
	}

	public void createArea()
	{
		CGSize winSize = Utils.winSize();
        // On a 480-wide screen the right area, anchored at (1,0), sits at x 480 - MARGIN and
        // covers 240 - MARGIN to 480 - MARGIN. The left area sits at MARGIN and covers MARGIN to
        // 240 + MARGIN.
        ContentSize = new CGSize(winSize.width * 0.5f, winSize.height);
		if (_side == TapAreaType.kTapAreaRight)
		{
            AnchorPoint = new CGPoint(1f, 0f);
		}
		else
		{
            AnchorPoint = new CGPoint(0f, 0f);
		}
        Position = new CGPoint(winSize.width * AnchorPoint.x + (float)_factor * @global.MARGIN, @global.MARGIN);
	}

	public void createVisuals()
	{
		string pNameVar;
		if (_side == TapAreaType.kTapAreaRight)
		{
			pNameVar = "liftButton.png";
		}
		else
		{
			pNameVar = "doubleJumpButton.png";
		}
		this._buttonVisuals = CCSprite.spriteWithSpriteFrameName(pNameVar);
		// With hackPortrait180 false, the left offset becomes 38 * IPTL() * 3 and the right offset
		// becomes -42 * IPTL() * 2; setting the flag swaps the two multipliers.
		float xOffset = (_side == TapAreaType.kTapAreaRight) ? (-42f * @global.IPTL()) : (38f * @global.IPTL());
		if (_side == TapAreaType.kTapAreaLeft ^ XNAGlue.hackPortrait180)
		{
			xOffset *= 3f;
		}
		else
		{
			xOffset *= 2f;
		}
        this._buttonVisuals.Position = new CGPoint(xOffset, this._buttonVisuals.ContentSize.height * 0.25f);

		base.addChild(this._buttonVisuals, 1);
		if (_side == TapAreaType.kTapAreaRight)
		{
			// The highlight sits under the button (z 0 versus 1) at half scale; startHL grows it
			// to 1 and endHL shrinks it back to 0.5.
			this._buttonVisualsHL = CCSprite.spriteWithSpriteFrameName("HighlightButton.png");
            this._buttonVisualsHL.Position = this._buttonVisuals.Position;
            this._buttonVisualsHL.Scale = 0.5f;
			base.addChild(this._buttonVisualsHL, 0);
		}
	}

	public bool notifyTouchesBegan(NSSet touches, UIEvent @event)
	{
		if (touches != null)
		{
			foreach (UITouch item in touches)
			{
				CGPoint location = item.locationInView(item.view());
				location = CCDirector.sharedDirector().convertToGL(location);
				// Only touches on this half react, and the method returns true in every case.
				if (isPointOnSide(location))
				{
					if (_side == TapAreaType.kTapAreaRight)
					{
						stopAllActions();
						startHL();
					}
					else
					{
						startFade();
					}
				}
			}
		}
		return true;
	}

	public bool notifyTouchesEnd(NSSet touches, UIEvent @event)
	{
		if (_side == TapAreaType.kTapAreaLeft)
		{
			return true;
		}
		if (touches != null)
		{
			foreach (UITouch item in touches)
			{
				CGPoint location = item.locationInView(item.view());
				location = CCDirector.sharedDirector().convertToGL(location);
				if (isPointOnSide(location) && _side == TapAreaType.kTapAreaRight)
				{
					stopAllActions();
					endHL();
				}
			}
		}
		return true;
	}

	public void notifyGameImpactEnded(NSNotification notification)
	{
		if (this._buttonVisualsHL != null)
		{
			// Tints to (255, 80, 80) over half a second; removeColor or startHL turns the sprites
			// back to white.
			this._buttonVisualsHL.runAction(CCTintTo.actionWithDuration(0.5f, byte.MaxValue, 80, 80));
		}
		this._buttonVisuals.runAction(CCTintTo.actionWithDuration(0.5f, byte.MaxValue, 80, 80));
	}

	public void removeColor()
	{
		if (this._buttonVisualsHL != null)
		{
			this._buttonVisualsHL.Color = ccColor3B.ccWHITE;
		}
		this._buttonVisuals.Color = ccColor3B.ccWHITE;
	}

	/// <summary>
	/// A true object sets _canJump and fades the button back to full opacity. A false object fades
	/// it to 130 and marks a pending disable, and does nothing if the button is already at 130.
	/// </summary>
	public virtual void canJump(NSNotification notification)
	{
		if (ObjectExtensions.boolValue(notification.@object()))
		{
			_canJump = true;
			if (_buttonVisuals.Opacity != 255)
			{
				this._buttonVisuals.runAction(CCFadeTo.actionWithDuration(0.1f, byte.MaxValue));
				return;
			}
		}
		else
		{
			if (_buttonVisuals.Opacity == 130)
			{
				return;
			}
			this._buttonVisuals.runAction(CCFadeTo.actionWithDuration(0.05f, 130));
			this._markDisable = true;
		}
	}

	public void playerDied()
	{
		if (_side == TapAreaType.kTapAreaRight)
		{
			stopAllActions();
			endHL();
		}
	}

	public void startHL()
	{
		if (this._buttonVisualsHL != null)
		{
			this._buttonVisualsHL.Color = ccColor3B.ccWHITE;
		}
		this._buttonVisuals.Color = ccColor3B.ccWHITE;
		if (this._buttonVisualsHL != null)
		{
			this._buttonVisualsHL.runAction(CCScaleTo.actionWithDuration(0.2f, 1f));
		}
	}

    public void endHL()
	{
		if (this._buttonVisualsHL != null)
		{
			// Once the shrink finishes, removeColor resets both sprites to white, undoing any tint
			// applied by notifyGameImpactEnded.
			this._buttonVisualsHL.runAction(CCSequence.actions(CCScaleTo.actionWithDuration(0.2f, 0.5f), CCCallFunc.actionWithTarget(this, new SEL("removeColor")), null));
		}
	}

	public void startFade()
	{
		// Adds a temporary highlight that grows to scale 1, then grows to 1.5 while fading out,
		// each step taking 0.2 s, and ends with RemoveFromParentAction.
		if (_canJump)
		{
			CCSprite highlight = CCSprite.spriteWithSpriteFrameName("HighlightButton.png");
            highlight.Position = this._buttonVisuals.Position;
            highlight.Scale = 0.5f;
			base.addChild(highlight, 0);
            highlight.runAction(CCSequence.actions(CCScaleTo.actionWithDuration(0.2f, 1f), CCSpawn.actions(CCScaleTo.actionWithDuration(0.2f, 1.5f), new CCFiniteTimeAction[]
			{
				CCFadeOut.actionWithDuration(0.2f),
				null
			}), RemoveFromParentAction.actionWithCleanup(false), null));
		}
		// The disable is applied after this tap's effect has been queued, so the first tap after a
		// false CAN_JUMP still shows the highlight.
		if (this._markDisable)
		{
			_canJump = false;
			_markDisable = false;
		}
	}

	public void removeFromParent(CCNode child)
	{
		child.removeFromParentAndCleanup(true);
	}

    public float getLeftBound()
    {
        return position_.x - contentSize_.width*anchorPoint_.x;
    }
    
    public float getRightBound()
    {
        return getLeftBound() + contentSize_.width;
    }

    public bool isPointInside(CGPoint point)
	{
        float leftBound = getLeftBound();
        float rightBound = getRightBound();

        if (point.x >= leftBound && point.x <= rightBound)
        {
            return true;
        }

        return false;
	}

    /// <summary>
    /// Undoes the MARGIN shift from createArea: in the 480-wide example the right side tests 240 to
    /// 480 and the left side tests 0 to 240, whereas isPointInside uses the shifted bounds.
    /// </summary>
    public bool isPointOnSide(CGPoint point)
	{
        float leftBound = getLeftBound() - (float)_factor*@global.MARGIN;
        float rightBound = leftBound + contentSize_.width;
        if (point.x >= leftBound && point.x <= rightBound)
        {
            return true;
        }

        return false;
	}
}
