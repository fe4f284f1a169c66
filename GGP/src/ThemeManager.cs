/*
 * Shared registry of tower visuals. On init it reads "themeVisuals.plist" and, for themes 1 to 3,
 * builds an immutable array of TowerDescriptor objects from that theme's dictionaries. Each tower
 * dictionary has "terminator", "area" and "platform" entries, turned into a VisualDescriptor, an
 * AreaDescriptor and a PlatformDescriptor. Building the area and platform descriptors splits their
 * images into frames, so those images must already be in the sprite frame cache. The arrays are
 * stored in _towers under the theme number as a string. getTowerDescForTheme draws a random tower
 * for a theme, and its overload looks for a given terminator width. Like the animation cache, the
 * shared instance never releases itself.
 */
using Cocos2D;

public class ThemeManager : NSObject
{
    protected NSMutableDictionary _towers = null;

    private static ThemeManager sharedThemeManager_ = null;
    public override object init()
    {
        if ((base.init()) != null)
        {
            string fName = Utils.sharedResourcePath("themeVisuals.plist");
            NSDictionary absoluteTheme = NSDictionary.dictionaryWithContentsOfFile(fName);
            _towers = new NSMutableDictionary().init();
            // i runs from 1 to 3 and serves both as the plist key suffix ("Theme1" to "Theme3")
            // and, cast to ThemeId, as the _towers key.
            for (int i = 1; i < 4; i++)
            {
                /* i HOLDS ThemeID no need to try to move it */
                NSArray theme = (NSArray)absoluteTheme.objectForKey(NSString.stringWithFormat("Theme%d", i));
                processThemeFromDic(theme, (ThemeId)i);
            }
        }
        return this;
    }
    public override void dealloc()
    {
        @global.SAFE_RELEASE_VAR<NSMutableDictionary>(ref this._towers, false);
        base.dealloc();
    }

    public void processThemeFromDic(NSArray themeDic, ThemeId theme)
    {
        NSMutableArray towers = NSMutableArray.array();
        // A theme missing from the plist still gets an empty array, so a later lookup finds an
        // empty array rather than null.
        if (themeDic != null)
        {
            foreach (NSDictionary tower in themeDic)
            {
                towers.addObject(createTowerDescFromDic(tower));
            }
        }
        // The stored array is an immutable copy of the list built here, keyed by the theme number
        // as text, for example "2".
        _towers.setObject(NSArray.arrayWithArray(towers), NSString.stringWithFormat("%d", (int)theme));
    }

    public TowerDescriptor createTowerDescFromDic(NSDictionary towerDic)
    {
        // Built in this order: terminator, then area, then platform; the area and platform builds
        // add their split frames to the cache as they are made.
        VisualDescriptor terminator = createTerminatorDescFromDic((NSDictionary)towerDic.objectForKey("terminator"));
        AreaDescriptor area = createAreaDescFromDic((NSDictionary)towerDic.objectForKey("area"));
        PlatformDescriptor platform = createPlatformDescFromDic((NSDictionary)towerDic.objectForKey("platform"));

        TowerDescriptor tower = (TowerDescriptor) new TowerDescriptor().initWithTerminatorDesc(terminator, area, platform).autorelease();
        return tower;
    }
    public VisualDescriptor createTerminatorDescFromDic(NSDictionary terminatorDic)
    {
        VisualDescriptor tDesc = (VisualDescriptor) new VisualDescriptor().initFromDic(terminatorDic).autorelease();
        return tDesc;
    }
    public AreaDescriptor createAreaDescFromDic(NSDictionary areaDic)
    {
        // Widths from the plist are scaled by IPTL before the split. Example: leftWidth 10 with an
        // IPTL of 2 becomes 20.
        float leftWidth = areaDic.objectForKey("leftWidth").floatValue() * @global.IPTL();
        float rightWidth = areaDic.objectForKey("rightWidth").floatValue() * @global.IPTL();
        AreaDescriptor aDesc = (AreaDescriptor) new AreaDescriptor().initWithDic(areaDic, leftWidth, rightWidth).autorelease();
        return aDesc;
    }
    public PlatformDescriptor createPlatformDescFromDic(NSDictionary platformDic)
    {
        float leftWidth = platformDic.objectForKey("leftWidth").floatValue() * @global.IPTL();
        float rightWidth = platformDic.objectForKey("rightWidth").floatValue() * @global.IPTL();
        // The platform gets its own terminator descriptor from its own "terminator" entry.
        VisualDescriptor tDesc = createTerminatorDescFromDic((NSDictionary)platformDic.objectForKey("terminator"));
        PlatformDescriptor pDesc = (PlatformDescriptor) new PlatformDescriptor().initWithDic(platformDic, leftWidth, rightWidth, tDesc).autorelease();
        return pDesc;
    }

    public TowerDescriptor getTowerDescForTheme(ThemeId theme, int widthGU)
    {
        string hash = NSString.stringWithFormat("%d", (int)theme);
        NSArray towers = (NSArray)_towers.objectForKey(hash);

        int count = towers.count();
        int idx = 0;
        if (count != 0)
        {
            // The index is arc4random modulo count, which falls in 0 to count-1; with count 0 it
            // stays 0.
            idx = (int)(StdC.arc4random() % (uint)count);
        }
        return (TowerDescriptor)towers.objectAtIndex(idx);
    }

    /// <summary>
    /// Draws without repeats until a terminator's art width equals terminatorWidth. If none
    /// matches, the last tower drawn is returned once the index list runs out.
    /// </summary>
    public TowerDescriptor getTowerDescForTheme(ThemeId theme, int widthGU, int terminatorWidth)
    {
        string hash = NSString.stringWithFormat("%d", (int)theme);
        NSArray towers = (NSArray)_towers.objectForKey(hash);

        int count = towers.count();

        TowerDescriptor desc = null;
        // The list holds every index from 0 to count-1. Each pass draws one remaining index at
        // random and removes it, so no tower is tried twice. Example: with 3 towers, drawing slot
        // 1 from [0,1,2] leaves [0,2] for the next pass.
        NSMutableArray indexes = NSMutableArray.array();
        for (int i = 0; i < count; i++)
        {
            indexes.addObject(NSNumber.numberWithInt(i));
        }

        do
        {
            count = indexes.count();
            int idx = 0;
            if (count != 0)
            {
                idx = (int)(StdC.arc4random() % (uint)count);
            }

            int tgtIndex = indexes.objectAtIndex((uint)idx).intValue();
            indexes.removeObjectAtIndex(idx);
            desc = (TowerDescriptor)towers.objectAtIndex(tgtIndex);
        }
        while (desc.TerminatorDesc.ArtUnitSize.width != terminatorWidth && indexes.count() != 0);

        return desc;
    }

    public static ThemeManager sharedThemeManager()
    {
        // Double-checked lock, so only the first caller builds the manager and reads the plist.
        if (sharedThemeManager_ == null)
        {
            lock (typeof(ThemeManager))
            {
                if (sharedThemeManager_ == null)
                {
                    sharedThemeManager_ = (ThemeManager)new ThemeManager().init();
                }
            }
        }
        return sharedThemeManager_;
    }

    public static object allocWithZone(NSZone zone)
    {
        // Only the first allocation creates the instance; every later call returns null.
        lock (typeof(ThemeManager))
        {
            if (sharedThemeManager_ == null)
            {
                sharedThemeManager_ = NSObject.allocWithZone<ThemeManager>(zone);
                return sharedThemeManager_;  // assignment occurs here
            }
        }

        return null;  // on subsequent calls, return nil
    }

    public override object copyWithZone(NSZone zone)
    {
        return this;
    }

    public object retain()
    {
        return this;
    }

    public override int retainCount()
    {
        // Reports the largest int so that the shared manager is never treated as releasable.
        return int.MaxValue;  // denotes an object that cannot be released
    }

    public void release()
    {
        // never release
    }

    public object autorelease()
    {
        return this;
    }
}
