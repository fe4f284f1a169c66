using System;

namespace Cocos2D
{
    /// <summary>
    /// Owns the running scene and the frame clock. Cocos2DGame calls calculateDeltaTime and ticks
    /// the scheduler in its Update, and calls drawScene in its Draw; CCXNADirector is the
    /// concrete director.
    /// </summary>
    public abstract class CCDirector : NSObject
    {
        static CCDirector shared;

        protected DateTime lastUpdate_;
        protected double animationInterval_;
        protected double oldAnimationInterval_;
        protected float dt_;
        protected bool nextDeltaTimeZero_;
        protected bool isPaused_;
        protected int contentScaleFactor_ = 1;
        protected CCScene runningScene_;
        protected CCScene nextScene_;
        protected EAGLView openGLView_;

        public CCNode NotificationNode { get; set; }
        public ccDeviceOrientation deviceOrientation { get; set; }

        public static CCDirector sharedDirector()
        {
            if (shared == null) shared = new CCXNADirector();
            return shared;
        }

        /// <summary>
        /// There is one kind of director here; every type is accepted.
        /// </summary>
        public static bool setDirectorType(ccDirectorType type)
        {
            sharedDirector();
            return true;
        }

        public abstract void startAnimation();
        public abstract void stopAnimation();
        public abstract void setAnimationInterval(double interval);

        public CCScene RunningScene { get { return runningScene_; } }
        public CCScene runningScene() { return runningScene_; }

        public EAGLView OpenGLView { get { return openGLView_; } }
        public EAGLView openGLView() { return openGLView_; }
        public EAGLView getOpenGLView() { return openGLView_; }

        /// <summary>
        /// The view's touches go to the touch dispatcher from now on.
        /// </summary>
        public void setOpenGLView(EAGLView view)
        {
            openGLView_ = view;
            view.setTouchDelegate(CCTouchDispatcher.sharedDispatcher());
        }

        public void setContentScaleFactor(int scale)
        {
            contentScaleFactor_ = scale;
        }

        public CGSize winSize()
        {
            return XNAGlue.ScreenSize;
        }

        /// <summary>
        /// UIKit points have y going down from the top; GL points have y going up.
        /// </summary>
        public CGPoint convertToGL(CGPoint p)
        {
            return new CGPoint(p.x, winSize().height - p.y);
        }

        public float CCDirectorDeltaTime { get { return dt_; } }

        public bool isPaused { get { return isPaused_; } }

        /// <summary>
        /// The first frame, and the one after setNextDeltaTimeZero(true), get a delta of 0.
        /// </summary>
        public void calculateDeltaTime()
        {
            DateTime now = default(DateTime);
            StdC.gettimeofday(ref now, null);
            if (nextDeltaTimeZero_ || lastUpdate_ == default(DateTime))
            {
                dt_ = 0;
                nextDeltaTimeZero_ = false;
            }
            else
            {
                dt_ = Math.Max(0f, (float)(now - lastUpdate_).TotalSeconds);
            }
            lastUpdate_ = now;
        }

        public void setNextDeltaTimeZero(bool zero)
        {
            nextDeltaTimeZero_ = zero;
        }

        public void pause()
        {
            if (isPaused_) return;
            oldAnimationInterval_ = animationInterval_;
            // Fewer frames while paused.
            setAnimationInterval(1 / 4.0);
            isPaused_ = true;
        }

        public void resume()
        {
            if (!isPaused_) return;
            setAnimationInterval(oldAnimationInterval_);
            StdC.gettimeofday(ref lastUpdate_, null);
            isPaused_ = false;
            dt_ = 0;
        }

        public void runWithScene(CCScene scene)
        {
            nextScene_ = scene;
            startAnimation();
        }

        /// <summary>
        /// The scene changes at the next drawScene; the old one is left and cleaned up.
        /// </summary>
        public void replaceScene(CCScene scene)
        {
            nextScene_ = scene;
        }

        protected void setNextScene()
        {
            if (runningScene_ != null)
            {
                runningScene_.onExit();
                runningScene_.cleanup();
            }
            runningScene_ = nextScene_;
            nextScene_ = null;
            runningScene_.onEnter();
            runningScene_.onEnterTransitionDidFinish();
        }

        public void drawScene()
        {
            if (nextScene_ != null) setNextScene();
            glPushMatrix();
            if (runningScene_ != null) runningScene_.visit();
            if (NotificationNode != null) NotificationNode.visit();
            glPopMatrix();
        }

        public void purgeCachedData()
        {
            CCTextureCache.sharedTextureCache().removeUnusedTextures();
        }

        public void end()
        {
            if (runningScene_ != null)
            {
                runningScene_.onExit();
                runningScene_.cleanup();
            }
            runningScene_ = null;
            nextScene_ = null;
            stopAnimation();
        }
    }
}
