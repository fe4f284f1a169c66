using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// An ObjC selector: a method name. The part before the first ':' names the C# method; the
/// colons only mark arguments ("foo:" and "foo:bar:" both call foo).
/// </summary>
public class SEL
{
    public string FullName { get; private set; }

    public SEL(string name)
    {
        FullName = name;
    }

    public string MethodName
    {
        get { int i = FullName.IndexOf(':'); return i < 0 ? FullName : FullName.Substring(0, i); }
    }

    public override bool Equals(object obj)
    {
        var s = obj as SEL;
        return s != null && s.FullName == FullName;
    }

    public override int GetHashCode()
    {
        return FullName.GetHashCode();
    }

    public override string ToString()
    {
        return FullName;
    }
}

public class NSMethodSignature : NSObject
{
    internal SEL selector_;

    public NSMethodSignature(SEL selector)
    {
        selector_ = selector;
    }
}

/// <summary>
/// A target, a selector and arguments kept to be sent later. As in ObjC, argument index 2 is the
/// first argument (0 and 1 are the target and the selector).
/// </summary>
public class NSInvocation : NSObject
{
    protected object target_;
    protected SEL selector_;
    protected List<object> arguments_ = new List<object>();
    protected object returnValue_;

    public static NSInvocation invocationWithMethodSignature(NSMethodSignature signature)
    {
        var inv = new NSInvocation();
        if (signature != null) inv.selector_ = signature.selector_;
        return inv;
    }

    public void setTarget(object target) { target_ = target; }
    public void setSelector(SEL selector) { selector_ = selector; }

    public void setArgument(object argument, int index)
    {
        while (arguments_.Count <= index - 2) arguments_.Add(null);
        arguments_[index - 2] = argument;
    }

    public void setArgument<T>(ref T argument, int index)
    {
        setArgument((object)argument, index);
    }

    /// <summary>
    /// Arguments are held by reference already.
    /// </summary>
    public void retainArguments()
    {
    }

    public void invoke()
    {
        returnValue_ = ObjectRTTID.performSelector(target_, selector_, arguments_.ToArray());
    }

    public void getReturnValue(ref object result)
    {
        result = returnValue_;
    }
}

/// <summary>
/// The ObjC runtime calls, done by reflection on the method name.
/// </summary>
public static class ObjectRTTID
{
    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static IEnumerable<MethodInfo> methods(object obj, SEL sel)
    {
        string name = sel.MethodName;
        return obj.GetType().GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition);
    }

    public static bool respondsToSelector(object obj, SEL sel)
    {
        return obj != null && sel != null && methods(obj, sel).Any();
    }

    static object convert(object value, Type type)
    {
        if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(value)) return value;
        if (value is NSNumber) value = ((NSNumber)value)._rawNumber;
        if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value));
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(value, type);
        return value;
    }

    static bool fits(object value, Type type)
    {
        if (value == null) return true;
        if (type.IsByRef) type = type.GetElementType();
        return type.IsInstanceOfType(value) || (value is IConvertible && (type.IsPrimitive || type.IsEnum));
    }

    /// <summary>
    /// Picks the overload taking as many arguments as given; failing that, one taking fewer (the
    /// rest are dropped) or more (the rest are null or zero). A null args is one nil argument. A
    /// selector without colons names the overload without arguments where there is one.
    /// </summary>
    public static object performSelector(object obj, SEL sel, params object[] args)
    {
        if (obj == null || sel == null) return null;
        if (args == null) args = new object[] { null };
        MethodInfo best = null;
        int bestScore = int.MaxValue;
        foreach (var m in methods(obj, sel))
        {
            var ps = m.GetParameters();
            int n = Math.Min(ps.Length, args.Length);
            bool ok = true;
            for (int i = 0; i < n && ok; i++) ok = fits(args[i], ps[i].ParameterType);
            if (!ok) continue;
            int score = ps.Length == args.Length ? 0 : ps.Length < args.Length ? args.Length - ps.Length : 100 + ps.Length - args.Length;
            if (ps.Length == 0 && sel.FullName.IndexOf(':') < 0) score = -1;
            if (score < bestScore) { best = m; bestScore = score; }
        }
        if (best == null) throw new MissingMethodException(obj.GetType().Name, sel.FullName);
        var pars = best.GetParameters();
        var call = new object[pars.Length];
        for (int i = 0; i < pars.Length; i++)
        {
            var t = pars[i].ParameterType.IsByRef ? pars[i].ParameterType.GetElementType() : pars[i].ParameterType;
            call[i] = i < args.Length ? convert(args[i], t) : (pars[i].HasDefaultValue ? pars[i].DefaultValue : convert(null, t));
        }
        try
        {
            return best.Invoke(obj, call);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    public static void performSelectorWithObjectAfterDelay(object obj, SEL sel, object arg, float delay)
    {
        NSTimer.scheduledTimerWithTimeInterval(delay, obj, sel, arg, false);
    }

    public static object alloc(Type type)
    {
        return Activator.CreateInstance(type, true);
    }

    public static bool isKindOfClass(object obj, Type type)
    {
        return type.IsInstanceOfType(obj);
    }

    public static Type @class(object obj)
    {
        return obj.GetType();
    }

    public static NSMethodSignature instanceMethodSignatureForSelector(Type type, SEL sel)
    {
        return new NSMethodSignature(sel);
    }

    static MemberInfo member(object obj, string key)
    {
        return (MemberInfo)obj.GetType().GetProperty(key, flags) ?? obj.GetType().GetField(key, flags);
    }

    /// <summary>
    /// Key-value coding over a property or field of that name.
    /// </summary>
    public static object getValue(object obj, string key)
    {
        var m = member(obj, key);
        if (m is PropertyInfo) return ((PropertyInfo)m).GetValue(obj, null);
        if (m is FieldInfo) return ((FieldInfo)m).GetValue(obj);
        return null;
    }

    public static void setValue(object obj, object value, string key)
    {
        var m = member(obj, key);
        if (m is PropertyInfo) ((PropertyInfo)m).SetValue(obj, convert(value, ((PropertyInfo)m).PropertyType), null);
        else if (m is FieldInfo) ((FieldInfo)m).SetValue(obj, convert(value, ((FieldInfo)m).FieldType));
    }
}
