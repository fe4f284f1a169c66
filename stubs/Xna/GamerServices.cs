// Stand-in for XNA gamer services (Microsoft.Xna.Framework.GamerServices): the licence answer,
// the phone's message box and the store page. Plain: the licence is unpaid (trial), a message
// box is written to standard output and completes as dismissed, the store opens nowhere.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
	public enum MessageBoxIcon { None, Alert }

	public class GameUpdateRequiredException : Exception
	{
	}

	public static class Guide
	{
		/// <summary>
		/// The store's licence answer: true, unpaid. The setter is for tests only; nothing else
		/// sets it.
		/// </summary>
		public static bool IsTrialMode { get; set; } = true;

		/// <summary>False: a message box closes as soon as it is shown.</summary>
		public static bool IsVisible { get { return false; } }

		/// <summary>Title and text of the last message box shown, for the host to print.</summary>
		public static string LastMessageBoxTitle { get; private set; }
		public static string LastMessageBoxText { get; private set; }

		/// <summary>
		/// Writes title and text to standard output, then completes at once as dismissed (as the
		/// Back key would) and calls the callback.
		/// </summary>
		public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
		{
			LastMessageBoxTitle = title;
			LastMessageBoxText = text;
			Console.WriteLine("Message box: " + title + "\n" + text);
			var result = new DismissedMessageBox(state);
			if (callback != null) callback(result);
			return result;
		}

		/// <summary>Null: the box was dismissed without a button.</summary>
		public static int? EndShowMessageBox(IAsyncResult result)
		{
			return null;
		}

		public static void ShowMarketplace(PlayerIndex player)
		{
			Console.WriteLine("Marketplace: the store page opened.");
		}

		sealed class DismissedMessageBox : IAsyncResult
		{
			public DismissedMessageBox(object state) { AsyncState = state; }

			public object AsyncState { get; }
			public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
			public bool CompletedSynchronously { get { return true; } }
			public bool IsCompleted { get { return true; } }
		}
	}
}
