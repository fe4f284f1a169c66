/*
 * Groups the three descriptors that make up one tower: terminator, area and platform.
 * initWithTerminatorDesc stores them through the setters after base init succeeds. The setters
 * only assign and do not retain, while dealloc releases all three through SAFE_RELEASE_VAR. A
 * descriptor handed in must therefore carry a reference that this tower may release, and replacing
 * one through a setter releases nothing. ThemeManager builds each tower from descriptors made from
 * one tower dictionary.
 */
using Cocos2D;


public class TowerDescriptor : NSObject
{
    /// <summary>
    /// Each field is released in dealloc, so it counts as owned by this tower.
    /// </summary>
    protected VisualDescriptor _terminatorDesc;
    protected AreaDescriptor _areaDesc;
    protected PlatformDescriptor _platformDesc;
    /* Accessor methods for C++ padlet access to terminatorDesc */
    public VisualDescriptor TerminatorDesc
    {
        get
        {
            return terminatorDesc();
        }
        set
        {
            setTerminatorDesc(value);
        }
    }
    public VisualDescriptor terminatorDesc()
    {
        return _terminatorDesc;
    }
    public void setTerminatorDesc(VisualDescriptor terminatorDesc)
    {
        _terminatorDesc = terminatorDesc;
    }
    /* End C++ Accessor */
    /* Accessor methods for C++ padlet access to areaDesc */
    public AreaDescriptor AreaDesc
    {
        get
        {
            return areaDesc();
        }
        set
        {
            setAreaDesc(value);
        }
    }
    public AreaDescriptor areaDesc()
    {
        return _areaDesc;
    }
    public void setAreaDesc(AreaDescriptor areaDesc)
    {
        _areaDesc = areaDesc;
    }
    /* End C++ Accessor */
    /* Accessor methods for C++ padlet access to platformDesc */
    public PlatformDescriptor PlatformDesc
    {
        get
        {
            return platformDesc();
        }
        set
        {
            setPlatformDesc(value);
        }
    }
    public PlatformDescriptor platformDesc()
    {
        return _platformDesc;
    }
    public void setPlatformDesc(PlatformDescriptor platformDesc)
    {
        _platformDesc = platformDesc;
    }
    /* End C++ Accessor */

    public virtual object initWithTerminatorDesc(VisualDescriptor tDesc, AreaDescriptor aDesc, PlatformDescriptor pDesc)
    {
        // If base init fails, no descriptor is stored and this is still returned.
        if ((base.init()) != null)
        {
            this.TerminatorDesc = tDesc;
            this.AreaDesc = aDesc;
            this.PlatformDesc = pDesc;
        }
        return this;
    }

    public override void dealloc()
    {
        // Released in declaration order; each one passes through SAFE_RELEASE_VAR.
        @global.SAFE_RELEASE_VAR<VisualDescriptor>(ref _terminatorDesc, false);
        @global.SAFE_RELEASE_VAR<AreaDescriptor>(ref _areaDesc, false);
        @global.SAFE_RELEASE_VAR<PlatformDescriptor>(ref _platformDesc, false);
        base.dealloc();
    }
}
