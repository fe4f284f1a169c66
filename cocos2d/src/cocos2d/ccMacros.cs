/*
 * Static helpers that set up and tear down the GL client state and the director.
 * CC_ENABLE_DEFAULT_GL_STATES turns on the vertex, colour and texture-coordinate arrays and 2D
 * texturing. CC_DISABLE_DEFAULT_GL_STATES turns them off in reverse order, so the two are called
 * as a pair around drawing. CC_DIRECTOR_INIT attaches a full-screen view to the director and shows
 * the window, and CC_DIRECTOR_END detaches that view and ends the director.
 */
namespace Cocos2D
{
    /// <summary>
    /// The cocos2d setup macros.
    /// </summary>
    public static class ccMacros
    {
        /// <summary>
        /// The states every textured quad draw expects.
        /// </summary>
        public static void CC_ENABLE_DEFAULT_GL_STATES()
        {
            NSObject.glEnableClientState(gl.GL_VERTEX_ARRAY);
            NSObject.glEnableClientState(gl.GL_COLOR_ARRAY);
            NSObject.glEnableClientState(gl.GL_TEXTURE_COORD_ARRAY);
            NSObject.glEnable(gl.GL_TEXTURE_2D);
        }

        public static void CC_DISABLE_DEFAULT_GL_STATES()
        {
            NSObject.glDisable(gl.GL_TEXTURE_2D);
            NSObject.glDisableClientState(gl.GL_TEXTURE_COORD_ARRAY);
            NSObject.glDisableClientState(gl.GL_COLOR_ARRAY);
            NSObject.glDisableClientState(gl.GL_VERTEX_ARRAY);
        }

        /// <summary>
        /// A full-screen window holding the director's view, at 60 frames a second.
        /// </summary>
        public static UIWindow CC_DIRECTOR_INIT()
        {
            var window = new UIWindow().initWithFrame(UIScreen.mainScreen().bounds());
            CCDirector.setDirectorType(ccDirectorType.kCCDirectorTypeDefault);
            var director = CCDirector.sharedDirector();
            // The view fills the window's bounds and uses a 16-bit RGB565 colour buffer.
            var view = EAGLView.viewWithFrame(window.bounds(), NSObject.kEAGLColorFormatRGB565, 0, false);
            director.setOpenGLView(view);
            // The animation interval is given in seconds per frame, so 1/60.0 asks for 60 frames
            // per second.
            director.setAnimationInterval(1 / 60.0);
            window.addSubview(view);
            window.makeKeyAndVisible();
            return window;
        }

        public static void CC_DIRECTOR_END()
        {
            var director = CCDirector.sharedDirector();
            // The view is taken out of the window before the director ends.
            director.openGLView().removeFromSuperview();
            director.end();
        }
    }
}
