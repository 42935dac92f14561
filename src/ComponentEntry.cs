/*
 * Wraps one handler for the event registry. Each constructor stores the owner as target and the
 * priority, then binds exactly one of four delegate kinds and records which in kind. Invoke
 * switches on kind, so only the delegate that the constructor filled is ever called. Dispose runs
 * its body once and then clears target.
 */
using System;
using Obvobex;

internal sealed class ComponentEntry : IDisposable
{
    private readonly BindingKind kind;

    public int priority;

    private readonly ObjectAction objectAction;

    private readonly ObvobexDelegateNull nullAction;

    private readonly DelegateCustom customAction;

    private readonly Delegate genericAction;

    private bool Disposed;

    public object target;

    public ComponentEntry(object owner, int priority, string methodName)
    {
        SetTarget(owner);
        this.priority = priority;
        kind = BindingKind.ObjectDelegate;
        // Binds by name a method that takes one object. This CreateDelegate overload throws
        // ArgumentException when owner has no matching instance method.
        objectAction = Delegate.CreateDelegate(typeof(ObjectAction), owner, methodName) as ObjectAction;
    }

    /// <summary>
    /// Binds by name a method with no parameters; the extra bool only selects this overload.
    /// </summary>
    public ComponentEntry(object owner, int priority, string methodName, bool noParameter)
    {
        SetTarget(owner);
        this.priority = priority;
        nullAction = Delegate.CreateDelegate(typeof(ObvobexDelegateNull), owner, methodName) as ObvobexDelegateNull;
        kind = BindingKind.NullDelegate;
    }

    public ComponentEntry(object owner, int priority, string methodName, DelegateCustom custom)
    {
        SetTarget(owner);
        this.priority = priority;
        kind = BindingKind.CustomDelegate;
        customAction = custom;
    }

    public ComponentEntry(object owner, int priority, string methodName, Delegate action)
    {
        SetTarget(owner);
        this.priority = priority;
        kind = BindingKind.GenericDelegate;
        genericAction = action;
    }

    public void Dispose()
    {
        if (Disposed)
        {
            return;
        }
        Disposed = true;
        SetTarget(null);
    }

    private enum BindingKind
    {
        ObjectDelegate,
        NullDelegate,
        CustomDelegate,
        GenericDelegate
    }

    private void SetTarget(object owner)
    {
        target = owner;
    }

    public void Invoke(object value)
    {
        switch (kind)
        {
            case BindingKind.ObjectDelegate:
                objectAction(value);
                break;
            case BindingKind.NullDelegate:
                nullAction();
                break;
            case BindingKind.CustomDelegate:
                customAction(value);
                break;
            default:
                // A parameterless delegate gets no argument, so value is dropped. Otherwise value
                // goes to its one parameter, and DynamicInvoke throws ArgumentException if value
                // doesn't fit that parameter's type, as an int would for an Action<string>.
                if (genericAction.Method.GetParameters().Length == 0)
                    genericAction.DynamicInvoke();
                else
                    genericAction.DynamicInvoke(value);
                break;
        }
    }
}
