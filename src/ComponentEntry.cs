using System;
using Obvobex;

internal sealed partial class ComponentEntry : IDisposable
{
    private readonly BindingKind kind;

    public int Slot;

    public int priority { get { return Slot; } set { Slot = value; } }

    private readonly ObjectAction objectAction;

    private readonly ObvobexDelegateNull nullAction;

    private readonly DelegateCustom customAction;

    private readonly Delegate genericAction;

    protected bool Disposed;

    public object target;

    public ComponentEntry(object owner, int slot, string methodName)
    {
        SetTarget(owner);
        Slot = slot;
        kind = BindingKind.ObjectDelegate;
        objectAction = Delegate.CreateDelegate(typeof(ObjectAction), owner, methodName) as ObjectAction;
    }

    public ComponentEntry(object owner, int slot, string methodName, bool noParameter)
    {
        SetTarget(owner);
        Slot = slot;
        nullAction = Delegate.CreateDelegate(typeof(ObvobexDelegateNull), owner, methodName) as ObvobexDelegateNull;
        kind = BindingKind.NullDelegate;
    }

    public ComponentEntry(object owner, int slot, string methodName, DelegateCustom custom)
    {
        SetTarget(owner);
        Slot = slot;
        kind = BindingKind.CustomDelegate;
        customAction = custom;
    }

    public ComponentEntry(object owner, int slot, string methodName, Delegate action)
    {
        SetTarget(owner);
        Slot = slot;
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
                if (genericAction.Method.GetParameters().Length == 0)
                    genericAction.DynamicInvoke();
                else
                    genericAction.DynamicInvoke(value);
                break;
        }
    }
}
