/*
 * Shows a UIKit-style alert through the XNA Guide message box. The title, message, delegate and
 * button titles are collected first. show builds the button list, and queueShow opens the box,
 * waiting while another Guide dialog is visible. The index the user picks is mapped back to UIKit
 * order and passed to the delegate's alertView on the main thread.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace cocos2d
{
	public class UIAlertView : UIView
	{
		private string title, message, cancelButtonTitle;
		private UIAlertViewDelegate @delegate;
		List<string> otherButtonTitles = new List<string>();
		/// <summary>
		/// Button order as handed to the Guide, built by show. reversedCancelButton records whether
		/// cancel was moved to second place.
		/// </summary>
		private List<string> buttons;
		private bool reversedCancelButton;
		
		public new UIAlertView init()
		{
			base.init();
			return this;
		}

		#region WP8 Only AlertView (While UIKit uses AlertView pattern where ow we provide similar functionality with shorthand)
		public UIAlertView initWithTitle(string title, string message, UIAlertViewDelegate @delegate, string cancelButtonTitle, params string[] otherButtonTitles)
		{
			setTitle(title);
			setMessage(message);
			setDelegate(@delegate);
			this.cancelButtonTitle = cancelButtonTitle;
			if (otherButtonTitles != null)
			{
				this.otherButtonTitles.AddRange(otherButtonTitles);
			}
			// A trailing null is dropped, so a list ending in null acts as terminated; only the
			// last entry is checked.
			if (this.otherButtonTitles.Count > 0 && this.otherButtonTitles[this.otherButtonTitles.Count - 1] == null)
			{
				this.otherButtonTitles.RemoveAt(this.otherButtonTitles.Count - 1);
			}
			return this;
		}
		
		public void setTitle(string title)
		{
			if (title == null)
			{
				title = "<no title>";
			}
			if (title.Length > 256)
			{
				title = title.Substring(0, 256); // no more than 256 chars
			}
			this.title = title;
		}

		public void setMessage(string message)
		{
			this.message = message;
		}

		public void setDelegate(UIAlertViewDelegate @delegate)
		{
			this.@delegate = @delegate;
		}

		public void addButtonWithTitle(string title)
		{
			// The first title added becomes the cancel button when none was set; later titles
			// become other buttons.
			if (cancelButtonTitle == null)
			{
				cancelButtonTitle = title;
			}
			else
			{
				otherButtonTitles.Add(title);
			}
		}
		#endregion // WP8 Only AlertView
		
		public void show()
		{
			buttons = new List<string>();
			// With a cancel button plus exactly one other, the other comes first, e.g. [OK,
			// Cancel]. The callback swaps indices 0 and 1 back, so the delegate still sees cancel
			// as 0.
			if (cancelButtonTitle != null && otherButtonTitles.Count == 1)
			{
				buttons.Add(otherButtonTitles[0]); // Valid and Cancel buttons are reversed on Microsoft platform
				buttons.Add(cancelButtonTitle);
				reversedCancelButton = true;
			}
			else
			{
				// Otherwise cancel, if set, takes index 0, and the non-null other titles follow in
				// order.
				if (cancelButtonTitle != null)
					buttons.Add(cancelButtonTitle);
				foreach (string s in otherButtonTitles)
				{
					if (s != null)
					{
						buttons.Add(s);
					}
				}
			}
			queueShow();
		}
		
		void queueShow()
		{
			Action action = null;
			// While another Guide dialog is visible, the call re-queues itself on the main thread
			// and retries on a later pass instead of opening a second box.
			if (Guide.IsVisible)
			{
				if (action == null)
					action = new Action(() => queueShow());
				XnaTaskQueue.RunOnMainThread(action);
				return;
			}
			
			// An empty or null message is replaced by the title as the body text; 0 makes the
			// first button the default.
			Guide.BeginShowMessageBox(title,
			                          string.IsNullOrEmpty(message) ? title : message, 
			                          buttons,
			                          0,
			                          Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.None,
			                          delegate (IAsyncResult userResult) 
			                          	{
			                          		int? result = Guide.EndShowMessageBox(userResult);
			                          		// A dismissal without a choice gives no value and is
			                          		// reported as 0, unswapped, which is the cancel index
			                          		// whenever a cancel title is set.
			                          		int buttonToPress = result.HasValue ? result.Value : 0;
			                          		if (result.HasValue && reversedCancelButton)
			                          			buttonToPress = buttonToPress == 0 ? 1 : 0;
			                          		if (@delegate != null)
			                          		{
			                          			// The delegate call is posted through XnaTaskQueue
			                          			// to run on the main thread rather than inside the
			                          			// message box callback.
			                          			XnaTaskQueue.RunOnMainThread(() => 
			                          			                             	{
			                          			                             		@delegate.alertView(this, buttonToPress);
			                          			                             	});
			                          		}
			                          	}, null);
		}
	}
}
