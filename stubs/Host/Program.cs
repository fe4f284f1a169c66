// Stand-in for the phone OS: it creates the app, navigates its frame to MainPage (whose constructor
// starts the game), runs frames of 1/60 s, hands in typed touches and the Back key between frames,
// prints what is on the screen, and raises the app's lifecycle events at the end.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using cocos2d;
using Cocos2D;
using Microsoft.Phone.Shell;
using SharpDXApp;

/// <summary>
/// Reads commands from standard input until input ends or the game stops running. The tap, down,
/// move and up commands each report one touch point and then run one frame; only the up command
/// moves on to a new touch id, so a tap keeps the current one. The wait command runs the given
/// seconds times 60 frames, truncated. Any exception is written to standard error and gives exit
/// code 1.
/// </summary>
static class Host
{
	static int touchId = 1;

	static int Main()
	{
		try
		{
			new App();
			PhoneApplicationService.Current.RaiseLaunching();
			App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
			XNAGlue.UIElement.RenderSize = new Size(XNAGlue.ScreenSize.width, XNAGlue.ScreenSize.height);
			string line;
			while ((line = Console.ReadLine()) != null && SharpDX.Toolkit.Game.Running != null)
			{
				string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0)
					continue;
				switch (w[0])
				{
					case "tap":
						Touch(TouchAction.Down, w);
						Touch(TouchAction.Up, w);
						break;
					case "down": Touch(TouchAction.Down, w); break;
					case "move": Touch(TouchAction.Move, w); break;
					case "up": Touch(TouchAction.Up, w); touchId++; break;
					case "back":
						if (App.RootFrame.PressBackKey())
						{
							Console.WriteLine("back: the app exits");
							PhoneApplicationService.Current.RaiseClosing();
							return 0;
						}
						Frame();
						break;
					case "wait":
						for (int i = (int)(float.Parse(w[1], CultureInfo.InvariantCulture) * 60); i > 0 && SharpDX.Toolkit.Game.Running != null; i--)
							Frame();
						break;
					case "screen": Screen(); break;
					case "quit": Quit(); return 0;
					default: Console.WriteLine("unknown command: " + line); break;
				}
			}
			if (SharpDX.Toolkit.Game.Running == null)
				Console.WriteLine("the game exited");
			else
				Quit();
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			return 1;
		}
	}

	static void Frame()
	{
		SharpDX.Toolkit.Game game = SharpDX.Toolkit.Game.Running;
		if (game != null)
			game.Tick();
		App.RootFrame.Dispatcher.RunQueued();
	}

	static void Touch(TouchAction action, string[] w)
	{
		Point p = new Point(double.Parse(w[1], CultureInfo.InvariantCulture), double.Parse(w[2], CultureInfo.InvariantCulture));
		System.Windows.Input.Touch.ReportFrame(new TouchFrameEventArgs(new TouchPoint(touchId, action, p)));
		Frame();
	}

	static void Quit()
	{
		PhoneApplicationService.Current.RaiseDeactivated();
		PhoneApplicationService.Current.RaiseClosing();
	}

	// Each visible node of the running scene, indented by depth: class, anchor point in screen pixels
	// (the pixels tap takes), sprite frame or texture, and a label's text; then the music player's
	// state and an open phone dialog.
	static void Screen()
	{
		Dictionary<CCSpriteFrame, string> frameNames = new Dictionary<CCSpriteFrame, string>();
		FieldInfo framesField = typeof(CCSpriteFrameCache).GetField("spriteFrames_", BindingFlags.NonPublic | BindingFlags.Instance);
		foreach (KeyValuePair<string, CCSpriteFrame> pair in (Dictionary<string, CCSpriteFrame>)framesField.GetValue(CCSpriteFrameCache.sharedSpriteFrameCache()))
			frameNames[pair.Value] = pair.Key;
		CCScene scene = CCDirector.sharedDirector().RunningScene;
		if (scene != null)
			Print(scene, 0, frameNames);
		Console.WriteLine("music: " + Microsoft.Xna.Framework.Media.MediaPlayer.State);
		if (Microsoft.Xna.Framework.GamerServices.Guide.LastMessageBoxText != null)
			Console.WriteLine("dialog: " + Microsoft.Xna.Framework.GamerServices.Guide.LastMessageBoxTitle + ": " + Microsoft.Xna.Framework.GamerServices.Guide.LastMessageBoxText);
	}

	static void Print(CCNode node, int depth, Dictionary<CCSpriteFrame, string> frameNames)
	{
		if (!node.Visible)
			return;
		CGPoint gl = node.convertToWorldSpaceAR(new CGPoint(0, 0));
		CGSize win = CCDirector.sharedDirector().winSize();
		float sx = XNAGlue.ScreenSize.width / win.width, sy = XNAGlue.ScreenSize.height / win.height;
		string text = new string(' ', depth * 2) + node.GetType().Name + " (" + (int)Math.Round(gl.x * sx) + "," + (int)Math.Round((win.height - gl.y) * sy) + ")";
		CCSprite sprite = node as CCSprite;
		if (sprite != null && sprite.Texture != null)
		{
			string frame = null;
			foreach (KeyValuePair<CCSpriteFrame, string> pair in frameNames)
				if (pair.Key.Texture == sprite.Texture && pair.Key.RectInPixels.Equals(sprite.TextureRect))
					frame = pair.Value;
			text += " " + (frame ?? sprite.Texture.displayName);
		}
		CCLabelProtocol label = node as CCLabelProtocol;
		if (label != null)
			text += " \"" + label.String + "\"";
		Console.WriteLine(text);
		if (node.Children != null)
			foreach (CCNode child in node.Children)
				Print(child, depth + 1, frameNames);
	}
}
