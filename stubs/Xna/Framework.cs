// Stand-in for XNA's title storage and framework pump (Microsoft.Xna.Framework.TitleContainer,
// FrameworkDispatcher) and the Microsoft.Xna.Framework.Content types the project names.
using System;
using System.IO;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Read-only access to the files shipped with the app, relative to the app's folder
	/// (AppContext.BaseDirectory); "Content\\x.plist" opens Content/x.plist there.
	/// </summary>
	public static class TitleContainer
	{
		public static Stream OpenStream(string name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Replace('\\', '/').TrimStart('/'));
			return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}
	}

	/// <summary>
	/// Pumps the framework's audio and gamer-services events; the plain devices here raise none.
	/// </summary>
	public static class FrameworkDispatcher
	{
		public static void Update()
		{
		}
	}
}

namespace Microsoft.Xna.Framework.Content
{
	public class ContentLoadException : Exception
	{
		public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
	}

	/// <summary>
	/// Named only as a field type (Cocos2DGame.contentManager); the loader the game uses is the
	/// project's own SharpDX.Xna.Framework.Content.ContentManager.
	/// </summary>
	public class ContentManager
	{
	}
}
