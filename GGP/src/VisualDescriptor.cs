/*
 * Describes one piece of art: image name, art unit size, anchor point in pixels and a "single"
 * flag. It can be filled directly through initWithImgName, or through initFromDic from a plist
 * dictionary with keys name, unitX, unitY, anchorPixels (x, y) and single. The anchor read from a
 * dictionary is scaled by IPTL, but the unit size is not. Only the image name can be changed after
 * init; size, anchor and flag are read-only. AreaDescriptor and PlatformDescriptor build on this
 * type and use the image name to find their source frame.
 */
using System;

using Cocos2D;


public class VisualDescriptor : NSObject
{
    protected string _imgName = null;
    /// <summary>
    /// Set only by initWithImgName; ThemeManager compares its width when matching terminators.
    /// </summary>
    protected CGSize _artUnitSize;
    protected CGPoint _anchorPixels;

    protected bool _single;

    /* Accessor methods for C++ padlet access to imgName */
    public string ImgName
    {
        get
        {
            return imgName();
        }
        set
        {
            setImgName(value);
        }
    }

    public string imgName()
    {
        return _imgName;
    }
    public void setImgName(string imgName)
    {
        _imgName = imgName;
    }
    /* End C++ Accessor */
    /* Accessor methods for C++ padlet access to artUnitSize */
    public CGSize ArtUnitSize
    {
        get
        {
            return artUnitSize();
        }
    }
    public CGSize artUnitSize()
    {
        return _artUnitSize;
    }

    /* End C++ Accessor */
    /* Accessor methods for C++ padlet access to anchorPixels */
    public CGPoint AnchorPixels
    {
        get
        {
            return anchorPixels();
        }
    }
    public CGPoint anchorPixels()
    {
        return _anchorPixels;
    }
    /* End C++ Accessor */
    /* Accessor methods for C++ padlet access to single */
    public bool Single
    {
        get
        {
            return single();
        }
    }
    public bool single()
    {
        return _single;
    }
    /* End C++ Accessor */

    public virtual object initWithImgName(string imgName, CGSize artSize, CGPoint anchor, bool single)
    {
        if ((base.init()) != null)
        {
            ImgName = imgName;
            _artUnitSize = artSize;
            _anchorPixels = anchor;
            _single = single;
        }
        return this;
    }

    public virtual object initWithImgName(string imgName, CGSize artSize, CGPoint anchor)
    {
        // The shorter overload sets single to false.
        return initWithImgName(imgName, artSize, anchor, false);
    }

    public virtual object initFromDic(NSDictionary dic)
    {
        if ((base.init()) != null)
        {
            string iName = (string)dic.objectForKey("name");
            // unitX and unitY are stored as given, without the IPTL scale used for the anchor.
            CGSize iSize = new CGSize(dic.objectForKey("unitX").floatValue(), dic.objectForKey("unitY").floatValue());

            NSDictionary iAnchorDic = (NSDictionary)dic.objectForKey("anchorPixels");
            // Example: anchor x 12 with an IPTL of 2 is stored as 24; a missing anchorPixels
            // dictionary gives no anchor values here.
            CGPoint iAnchor = new CGPoint(iAnchorDic.objectForKey("x").floatValue() * @global.IPTL(), iAnchorDic.objectForKey("y").floatValue() * @global.IPTL());

            bool iSingle = dic.objectForKey("single").boolValue();

            // The result of initWithImgName is returned, so the fields are set through the same
            // path as direct construction.
            return initWithImgName(iName, iSize, iAnchor, iSingle);
        }
        return this;
    }

    public override void dealloc()
    {
        // Only the name is cleared here; the other fields are value types.
        this.ImgName = null;
        base.dealloc();
    }
}
