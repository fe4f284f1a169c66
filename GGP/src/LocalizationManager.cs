/*
 * Loads all localized texts into one shared lookup, once, on the first call to the singleton
 * accessor. The language is chosen from the device's language and culture settings. Lookups return
 * the key itself when no text is found.
 */
using cocos2d;
using System.Runtime.CompilerServices;

public class LocalizationManager : NSObject
{
	protected NSDictionary _texts;
	
	private static LocalizationManager sharedLocalizationManager_ = null;
	
	public override  object init()
	{
		if (null != base.init())
		{
			int fileCount = 8;
			string lang = "eng";
			// The checks run in order, so a later match wins. The two culture-name checks come
			// last, so "pt-br" or "zh-cn" overrides the plain language; anything unmatched stays
			// "eng".
			if (NSObject.CurrentLanguage == "de")
			{
				lang = "de";
			}
			if (NSObject.CurrentLanguage == "es")
			{
				lang = "es";
			}
			if (NSObject.CurrentLanguage == "fr")
			{
				lang = "fr";
			}
			if (NSObject.CurrentLanguage == "it")
			{
				lang = "it";
			}
			if (NSObject.CurrentCultureName == "pt-br")
			{
				lang = "pt-br";
			}
			if (NSObject.CurrentCultureName == "zh-cn")
			{
				lang = "zh-cn";
			}
			NSMutableDictionary mutableTexts = new NSMutableDictionary().init();
			// Eight numbered files are read, named from the language code, for example
			// "de_texts3.plist" for German file 3.
			for (int i = 1; i <= fileCount; i = i + 1)
			{
				string file = NSString.stringWithFormat("%@_texts%d.plist", new object [] {lang, i});
				if (i == 6)
				{
					// Not available in other languages!
					file = "eng_texts6.plist";
				}
				NSDictionary textsFromFile = NSDictionary.dictionaryWithContentsOfFile(Utils.sharedResourcePath(file));
				// Each file holds a "texts" array of dictionaries with "k" and "v" entries.
				// Because existing keys are kept, the lower-numbered file wins when a key repeats.
				foreach (NSDictionary item in (NSArray<object>)textsFromFile.objectForKey("texts") )
				{
					var k = (string)item.objectForKey("k");
					var v = (string)item.objectForKey("v");
					// don't overwrite the value that's already set
					if (mutableTexts.objectForKey(k) == null)
					{
						mutableTexts.setObject(v, k);
					}
				}
			}
			// An immutable retained copy is kept. The mutable builder came from init, so it is
			// released here.
			_texts = NSDictionary.dictionaryWithDictionary(mutableTexts).retain();
			mutableTexts.release();
		}
		return this;
	}
	
	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR<NSDictionary>(ref _texts, false);
		base.dealloc();
	}
	
	public string textForKey(string key)
	{
		var value = (string)_texts.objectForKey(key);
		if (null == value)
		{
			// couldn't find the supplied key, we use the supplied key mostly as a "default" value
			return key;
		}

		return value;
	}
	
	/// <summary>
	/// The instance is created lazily under a lock on the type, so concurrent first calls build
	/// only one.
	/// </summary>
	public static LocalizationManager sharedLocalizationManager()
	{
		lock (typeof(LocalizationManager))
		{
			if (sharedLocalizationManager_ == null)
			{
				sharedLocalizationManager_ = (LocalizationManager)new LocalizationManager().init();
			}
		}
		
		return sharedLocalizationManager_;
	}
	
	/// <summary>
	/// Only the first allocation returns an object; after that it returns null.
	/// </summary>
	public new static object allocWithZone(NSZone zone)
	{
		lock (typeof(LocalizationManager))
		{
			if (sharedLocalizationManager_ == null)
			{
				sharedLocalizationManager_ = NSObject.allocWithZone<LocalizationManager>(zone);
				return sharedLocalizationManager_;
			}
		}
		
		return null;
	}
	
	public override  object copyWithZone(NSZone zone)
	{
		return this;
	}
	
	/// <summary>
	/// Retain, release and autorelease do nothing, and retainCount reports int.MaxValue, so
	/// reference counting never frees the singleton.
	/// </summary>
	public new object retain()
	{
		return this;
	}
	
	public override int retainCount()
	{
		return int.MaxValue;
	}
	
	public new void release()
	{
		//do nothing
	}
	
	public new object autorelease()
	{
		return this;
	}
}
