/*
 * Supplies localized message-box strings, optionally formatting in a value looked up by tag number
 * from a dictionary.
 */
using System;
using cocos2d;

public class MessageBoxLocalizationContentProvider : NullContentProvider
{

    /// <summary>
    /// Keys are tag numbers wrapped in NSNumber; when the dictionary is null every string comes
    /// back unformatted.
    /// </summary>
    protected NSDictionary<NSNumber, Object> _tagDictionary;

    public virtual object initWithTagDictionary(NSDictionary<NSNumber, Object> dic)
    {
        if (this.init() != null)
        {
            _tagDictionary = ((NSDictionary<NSNumber, Object>)(dic)).retain();
        }
        return this;
    }

    public static Object contentProviderWithTagDictonary(NSDictionary<NSNumber, Object> dic)
    {
        return ((MessageBoxLocalizationContentProvider)new MessageBoxLocalizationContentProvider().initWithTagDictionary(dic)).autorelease();
    }

    public override void dealloc()
    {
        ((NSDictionary<NSNumber, Object>)(_tagDictionary)).release();
        base.dealloc();
    }

    /// <summary>
    /// Looks up the localized text for format, and if the tag has a dictionary entry that value is
    /// formatted into the text, e.g. tag 2 mapped to 5 formats 5 in. Otherwise the localized text
    /// is returned as is.
    /// </summary>
    public override string stringContentFormat(string format, int tag)
    {
        string retVal = @global.GET_TEXT(format);
        object tagVal = (_tagDictionary != null) ? _tagDictionary.objectForKey(NSNumber.numberWithInt(tag)) : null;
        if (tagVal != null)
        {
            retVal = NSString.stringWithFormat(retVal, tagVal);
        }
        return retVal;
    }
}
