/*
 * Keeps one shared stack of back-button handlers: screens push a target and selector, and
 * performCallback invokes only the newest entry. Adding a MainMenu target clears the stack first,
 * so the menu becomes its bottom entry.
 */
using System;
using CocosSharp;
using System.Collections.Generic;

public class BackCallbackManager: NSObject
{
	struct Entry
	{
		public NSObject Target;
		public SEL Selector;
		public Func<bool> IsEnabled;
	}

    const int maxDepth = 3;

	List<Entry> entries = new List<Entry>();

	static BackCallbackManager instance = new BackCallbackManager();

	[System.Diagnostics.DebuggerStepThrough]
	public static BackCallbackManager sharedManager()
	{
		return instance;
	}

	public int callbackCount()
	{
		return entries.Count;
	}

	public void addCallback(NSObject target, SEL selector, Func<bool> isEnabled = null)
    {
        if (target is MainMenu)
        {
            entries.Clear();
        }
		entries.Add(new Entry()
			{
				Target = target,
				Selector = selector,
				IsEnabled = isEnabled,
			});
	}

	public void removeCallback(NSObject target, SEL selector = null)
    {
		for(int i = 0; i < entries.Count; ++i)
		{
			if(entries[i].Target == target)
			{
				// A null selector removes every entry for the target; the i-- keeps the loop from
				// skipping the entry that shifts into slot i.
				if(selector == null || entries[i].Selector.FullName == selector.FullName)
				{
					entries.RemoveAt(i);
					i--;
				}
			}
		}
	}

	public bool performCallback()
	{
		// Back presses are ignored while a screen transition is the running scene.
		if(CCDirector.sharedDirector().RunningScene is ScreenTransition)
			return false;

		if(entries.Count == 0)
			return false;

		var last = entries[entries.Count - 1];

		if(last.IsEnabled == null || last.IsEnabled())
			last.Target.performSelector(last.Selector);

		// Returns true whenever an entry exists, even if IsEnabled said no, so the press counts as
		// handled without anything being called.
		return true;
	}
}
