/*
 * Holds a selector, a target and an optional parameter, and later invokes the selector on the
 * target with performSelector. getCallback builds an instance through the global AUTO_ALLOC helper
 * and fills all three fields through the properties. execute does nothing unless both selector and
 * target are set. It passes the parameter only when it is non-null, so a null parameter means a
 * call with no argument. dealloc clears the target and parameter before the base teardown.
 */
using Cocos2D;

public class Callback : NSObject
{
    protected SEL mSelector;
    protected object mTarget;
    protected object mParameter;
    /* Accessor methods for C++ padlet setter for selector */
    public SEL Selector
    {
        get
        {
            return selector();
        }
        set
        {
            setSelector(value);
        }
    }
    public SEL selector()
    {
        return mSelector;
    }
    public void setSelector(SEL selector)
    {
        mSelector = selector;
    }
    /* End C++ Accessor */
    /* Accessor methods for C++ padlet setter for Target */
    public object Target
    {
        get
        {
            return target();
        }
        set
        {
            setTarget(value);
        }
    }
    public object target()
    {
        return mTarget;
    }
    public void setTarget(object target)
    {
        mTarget = target;
    }
    /* End C++ Accessor */
    /* Accessor methods for C++ padlet setter for Parameter */
    public object Parameter
    {
        get
        {
            return parameter();
        }
        set
        {
            setParameter(value);
        }
    }
    public object parameter()
    {
        return mParameter;
    }
    public void setParameter(object parameter)
    {
        mParameter = parameter;
}


    public static Callback getCallback(SEL selector, object target, object parameter)
    {
        Callback cb = @global.AUTO_ALLOC<Callback>();
        cb.Selector = selector;
        cb.Target = target;
        cb.Parameter = parameter;

        return cb;
    }

    /// <summary>
    /// Returns an empty callback; execute on it does nothing until Selector and Target are
    /// assigned.
    /// </summary>
    public static Callback getCallback()
    {
        return @global.AUTO_ALLOC<Callback>();
    }

    public override void dealloc()
    {
        this.Target = null;
        this.Parameter = null;
        base.dealloc();
    }

    public void execute()
    {
        // A callback missing either its selector or its target is silently skipped.
        if (mSelector == null || mTarget == null)
        {
            return;
        }

        // The overload is chosen by the parameter, so the selector must take one argument exactly
        // when a parameter is set.
        if (mParameter != null)
        {
            mTarget.performSelector(mSelector, mParameter);
        }
        else
        {
            mTarget.performSelector(mSelector);
        }
    }
}
