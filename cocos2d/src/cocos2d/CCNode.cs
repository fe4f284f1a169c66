/*
 * Keeps a tree of nodes whose children are sorted by z and drawn around their parent by visit.
 * Each node applies its own translate, rotate, scale and anchor transform, and matching affine
 * transforms are used for coordinate conversion. Adding a child to a running node runs onEnter for
 * it. onEnter and onExit resume and pause the node's actions and timers in the shared manager and
 * scheduler, and removal with cleanup stops them. Actions and timers registered before the node
 * runs start paused until onEnter.
 */
using System;

namespace cocos2d
{
	/// <summary>
	/// Base of everything drawn: a tree of nodes kept in z order (then insertion order), each with
	/// its own position, anchor, size, scale and rotation, and with actions and timers run for it
	/// while it is on the running scene.
	/// </summary>
	public class CCNode : NSObject
	{
		protected CGPoint position_;
		protected CGPoint anchorPoint_;
		/// <summary>
		/// setAnchorPoint and setContentSize keep this at contentSize_ times anchorPoint_; example:
		/// size 100 by 50 with anchor (0.5, 0.5) gives (50, 25).
		/// </summary>
		protected CGPoint anchorPointInPixels_;
		protected CGSize contentSize_;
		protected float rotation_;
		protected float scaleX_ = 1f, scaleY_ = 1f;
		protected bool visible_ = true;
		protected bool isRelativeAnchorPoint_ = true;
		protected bool isRunning_;
		protected int zOrder_;
		protected int tag_ = (int)CCNode_enum0.kCCNodeTagInvalid;
		protected CCNode parent_;
		protected NSMutableArray<CCNode> children_;	// null until the first child is added
		/// <summary>
		/// When set, detachChild still cleans the child up but skips its dealloc.
		/// </summary>
		public bool hackDisableDeallocOnCleanup;

		public static CCNode node()
		{
			return (CCNode)new CCNode().init();
		}

		#region properties
		public CGPoint Position { get { return position(); } set { setPosition(value); } }
		public virtual CGPoint position() { return position_; }
		public virtual void setPosition(CGPoint position) { position_ = position; }

		public CGPoint AnchorPoint { get { return anchorPoint_; } set { setAnchorPoint(value); } }
		public virtual void setAnchorPoint(CGPoint point)
		{
			anchorPoint_ = point;
			anchorPointInPixels_ = new CGPoint(contentSize_.width * point.x, contentSize_.height * point.y);
		}

		public CGSize ContentSize { get { return contentSize(); } set { setContentSize(value); } }
		public CGSize contentSize() { return contentSize_; }
		public virtual void setContentSize(CGSize size)
		{
			contentSize_ = size;
			anchorPointInPixels_ = new CGPoint(size.width * anchorPoint_.x, size.height * anchorPoint_.y);
		}

		public bool Visible { get { return visible(); } set { setVisible(value); } }
		public bool visible() { return visible_; }
		public virtual void setVisible(bool visible) { visible_ = visible; }

		/// <summary>
		/// Reading Scale when X and Y differ asserts, as in cocos2d.
		/// </summary>
		public float Scale { get { return scale(); } set { setScale(value); } }
		public float scale()
		{
			NSAssert(scaleX_ == scaleY_, "CCNode#scale. ScaleX != ScaleY. Don't know which one to return");
			return scaleX_;
		}
		public virtual void setScale(float s) { scaleX_ = scaleY_ = s; }
		public float ScaleX { get { return scaleX_; } set { setScaleX(value); } }
		public virtual void setScaleX(float s) { scaleX_ = s; }
		public float ScaleY { get { return scaleY_; } set { setScaleY(value); } }
		public virtual void setScaleY(float s) { scaleY_ = s; }

		/// <summary>
		/// Degrees, clockwise.
		/// </summary>
		public float Rotation { get { return rotation(); } set { setRotation(value); } }
		public float rotation() { return rotation_; }
		public virtual void setRotation(float r) { rotation_ = r; }

		public int Tag { get { return tag_; } set { setTag(value); } }
		public int tag() { return tag_; }
		public void setTag(int tag) { tag_ = tag; }

		public int ZOrder { get { return zOrder_; } }
		public int zOrder() { return zOrder_; }

		public CCNode Parent { get { return parent_; } set { setParent(value); } }
		public CCNode parent() { return parent_; }
		public virtual void setParent(CCNode parent) { parent_ = parent; }

		public NSMutableArray<CCNode> Children { get { return children_; } }
		public NSMutableArray<CCNode> children() { return children_; }

		/// <summary>
		/// When false the node's origin, not its anchor, sits on its position (layers and scenes).
		/// </summary>
		public bool IsRelativeAnchorPoint { get { return isRelativeAnchorPoint_; } set { isRelativeAnchorPoint_ = value; } }

		public virtual bool isRunning() { return isRunning_; }
		#endregion

		#region children
		/// <summary>
		/// Without a z or tag, the child's own stored values are used.
		/// </summary>
		public void addChild(CCNode child) { addChild(child, child.zOrder_, child.tag_); }
		public void addChild(CCNode child, int z) { addChild(child, z, child.tag_); }
		public virtual void addChild(CCNode child, int z, int tag)
		{
			NSAssert(child != null, "Argument must be non-nil");
			// A child belongs to one parent at a time and must be removed before it is added
			// elsewhere.
			NSAssert(child.parent_ == null, "child already added. It can't be added again");
			if (children_ == null)
				children_ = new NSMutableArray<CCNode>();
			insertChild(child, z);
			child.tag_ = tag;
			child.setParent(this);
			// A child added to a node already on stage is brought to the same state at once.
			if (isRunning_)
			{
				child.onEnter();
				child.onEnterTransitionDidFinish();
			}
		}

		/// <summary>
		/// Puts the child after every child whose z is not greater, so equal z keeps insertion order.
		/// </summary>
		void insertChild(CCNode child, int z)
		{
			int i = 0;
			// Example: with children at z -1, 0, 0, 2, a new child at z 0 goes to index 3, after
			// both existing zeros.
			while (i < children_.count() && children_.objectAtIndex(i).zOrder_ <= z)
				i++;
			children_.insertObject(child, i);
			child.zOrder_ = z;
		}

		public virtual void reorderChild(CCNode child, int z)
		{
			NSAssert(child != null, "Child must be non-nil");
			// Reordering puts the child after its siblings with the same new z, even when z is
			// unchanged.
			children_.removeObject(child);
			insertChild(child, z);
		}

		public CCNode getChildByTag(int tag)
		{
			NSAssert(tag != (int)CCNode_enum0.kCCNodeTagInvalid, "Invalid tag");
			// Linear search; the first child with the tag wins.
			if (children_ != null)
				foreach (CCNode child in children_)
					if (child.tag_ == tag)
						return child;
			return null;
		}

		public virtual void removeChild(CCNode child, bool cleanup)
		{
			// Anything that is not a current child is ignored.
			if (child == null || children_ == null || !children_.containsObject(child))
				return;
			detachChild(child, cleanup);
		}

		public void removeChildByTag(int tag, bool cleanup)
		{
			NSAssert(tag != (int)CCNode_enum0.kCCNodeTagInvalid, "Invalid tag");
			CCNode child = getChildByTag(tag);
			if (child != null)
				removeChild(child, cleanup);
		}

		public virtual void removeAllChildrenWithCleanup(bool cleanup)
		{
			if (children_ == null)
				return;
			// Iterates a copy because detachChild removes from children_.
			foreach (CCNode child in children_.items.ToArray())
				detachChild(child, cleanup);
		}

		public void removeFromParentAndCleanup(bool cleanup)
		{
			if (parent_ != null)
				parent_.removeChild(this, cleanup);
		}

		protected virtual void detachChild(CCNode child, bool doCleanup)
		{
			// Off-stage first, then cleanup; a cleaned-up child is deallocated unless it opted out,
			// once it is off its parent (its dealloc may remove itself again).
			if (isRunning_)
				child.onExit();
			if (doCleanup)
				child.cleanup();
			child.setParent(null);
			children_.removeObject(child);
			if (doCleanup && !child.hackDisableDeallocOnCleanup)
				child.dealloc();
		}
		#endregion

		#region life cycle
		public virtual void onEnter()
		{
			// Children enter first; the node resumes its own actions and timers and marks itself
			// running last.
			if (children_ != null)
				foreach (CCNode child in children_.items.ToArray())
					child.onEnter();
			CCScheduler.sharedScheduler().resumeTarget(this);
			CCActionManager.sharedManager().resumeTarget(this);
			isRunning_ = true;
		}

		public virtual void onEnterTransitionDidFinish()
		{
			if (children_ != null)
				foreach (CCNode child in children_.items.ToArray())
					child.onEnterTransitionDidFinish();
		}

		public virtual void onExit()
		{
			// The reverse of onEnter: the node pauses and stops running first, then its children
			// exit.
			CCScheduler.sharedScheduler().pauseTarget(this);
			CCActionManager.sharedManager().pauseTarget(this);
			isRunning_ = false;
			if (children_ != null)
				foreach (CCNode child in children_.items.ToArray())
					child.onExit();
		}

		/// <summary>
		/// Stops the node's actions and timers and those of all its children.
		/// </summary>
		public virtual void cleanup()
		{
			// Removes the node's actions from the manager and its selectors from the scheduler,
			// then recurses.
			stopAllActions();
			unscheduleAllSelectors();
			if (children_ != null)
				foreach (CCNode child in children_.items.ToArray())
					child.cleanup();
		}
		#endregion

		#region drawing
		/// <summary>
		/// Draws the node itself in its own space; the base draws nothing.
		/// </summary>
		public virtual void draw()
		{
		}

		/// <summary>
		/// Children with z below 0 are drawn before the node, the others after it.
		/// </summary>
		public virtual void visit()
		{
			if (!visible_)
				return;
			// The push and pop keep this node's transform out of its siblings.
			glPushMatrix();
			transform();
			int i = 0;
			if (children_ != null)
			{
				CCNode[] children = children_.items.ToArray();
				// Because children are sorted by z, this loop stops at the first child with z 0 or
				// more.
				for (; i < children.Length && children[i].zOrder_ < 0; i++)
					children[i].visit();
				draw();
				for (; i < children.Length; i++)
					children[i].visit();
			}
			else
				draw();
			glPopMatrix();
		}

		/// <summary>
		/// Applies the node-to-parent transform to the GL matrix.
		/// </summary>
		public void transform()
		{
			// When isRelativeAnchorPoint_ is false, this translate cancels the last one, so the
			// origin sits on position_; example: anchor pixels (50, 50) and position (100, 100)
			// put the origin at (100, 100) instead of (50, 50).
			if (!isRelativeAnchorPoint_)
				glTranslatef(anchorPointInPixels_.x, anchorPointInPixels_.y, 0);
			glTranslatef(position_.x, position_.y, 0);
			// Negated because rotation_ is clockwise, while a positive GL rotation about z turns
			// counterclockwise.
			if (rotation_ != 0)
				glRotatef(-rotation_, 0, 0, 1);
			if (scaleX_ != 1 || scaleY_ != 1)
				glScalef(scaleX_, scaleY_, 1);
			glTranslatef(-anchorPointInPixels_.x, -anchorPointInPixels_.y, 0);
		}
		#endregion

		#region coordinates
		internal CGAffineTransform nodeToParentTransform()
		{
			CGAffineTransform t = CGAffineTransformIdentity;
			if (!isRelativeAnchorPoint_)
				t = CGAffineTransformTranslate(t, anchorPointInPixels_.x, anchorPointInPixels_.y);
			t = CGAffineTransformTranslate(t, position_.x, position_.y);
			// The same steps as transform, with degrees converted to radians: 90 becomes -π/2.
			t = CGAffineTransformRotate(t, -rotation_ * (float)Math.PI / 180f);
			t = CGAffineTransformScale(t, scaleX_, scaleY_);
			return CGAffineTransformTranslate(t, -anchorPointInPixels_.x, -anchorPointInPixels_.y);
		}

		CGAffineTransform nodeToWorldTransform()
		{
			CGAffineTransform t = nodeToParentTransform();
			for (CCNode p = parent_; p != null; p = p.parent_)
				t = CGAffineTransformConcat(t, p.nodeToParentTransform());
			return t;
		}

		public CGPoint convertToWorldSpace(CGPoint nodePoint)
		{
			return CGPointApplyAffineTransform(nodePoint, nodeToWorldTransform());
		}

		public CGPoint convertToNodeSpace(CGPoint worldPoint)
		{
			// The inverse of the same world transform maps world points back.
			return CGPointApplyAffineTransform(worldPoint, CGAffineTransformInvert(nodeToWorldTransform()));
		}

		public CGPoint convertToWorldSpaceAR(CGPoint nodePoint)
		{
			// The AR variants measure points from the anchor instead of the node's origin.
			return convertToWorldSpace(ccpAdd(nodePoint, anchorPointInPixels_));
		}

		public CGPoint convertToNodeSpaceAR(CGPoint worldPoint)
		{
			return ccpSub(convertToNodeSpace(worldPoint), anchorPointInPixels_);
		}
		#endregion

		#region actions
		public CCAction runAction(CCAction action)
		{
			NSAssert(action != null, "Argument must be non-nil");
			// A node that is not yet running gets the action paused until onEnter resumes it.
			CCActionManager.sharedManager().addAction(action, this, !isRunning_);
			return action;
		}

		public virtual void stopAllActions()
		{
			// Removes the node's actions from the manager, which drops the empty entry at its next
			// update.
			CCActionManager.sharedManager().removeAllActionsFromTarget(this);
		}

		public void stopAction(CCAction action)
		{
			CCActionManager.sharedManager().removeAction(action);
		}

		public void stopActionByTag(int tag)
		{
			CCActionManager.sharedManager().removeActionByTag(tag, this);
		}

		public CCAction getActionByTag(int tag)
		{
			return CCActionManager.sharedManager().getActionByTag(tag, this);
		}

		public int numberOfRunningActions()
		{
			return CCActionManager.sharedManager().numberOfRunningActionsInTarget(this);
		}
		#endregion

		#region timers
		public void schedule(SEL selector) { schedule(selector, 0); }
		public void schedule(SEL selector, float interval)
		{
			// The one-argument overload passes interval 0; as with actions, the selector starts
			// paused while the node is not running.
			CCScheduler.sharedScheduler().scheduleSelector(selector, this, interval, !isRunning_);
		}

		public void unschedule(SEL selector)
		{
			// A null selector is ignored.
			if (selector != null)
				CCScheduler.sharedScheduler().unscheduleSelector(selector, this);
		}

		public void unscheduleAllSelectors()
		{
			CCScheduler.sharedScheduler().unscheduleAllSelectorsForTarget(this);
		}

		/// <summary>
		/// Calls update(float) every tick, through CCSchedulerUpdatable where the node implements it, else by selector.
		/// </summary>
		public void scheduleUpdate()
		{
			// Registered paused while the node is not running; onEnter resumes it.
			CCScheduler.sharedScheduler().scheduleUpdateForTarget(this, 0, !isRunning_);
		}

		public void unscheduleUpdate()
		{
			CCScheduler.sharedScheduler().unscheduleUpdateForTarget(this);
		}
		#endregion
	}

	public static class CCNode_Extensions
	{
		public static void removeFromParentAndCleanup(CCNode node, bool cleanup)
		{
			// Static form that forwards to the instance method.
			node.removeFromParentAndCleanup(cleanup);
		}
	}
}
