using System;
using Obvobex;

internal sealed partial class DelegateBinding : IDisposable
{
    private readonly BindingKind kind;

    public int Slot;

    private readonly ObjectAction objectAction;

    private readonly ObvobexDelegateNull nullAction;

    private readonly DelegateCustom customAction;

    private readonly Delegate genericAction;

    protected bool Disposed;

    private object target;

    public DelegateBinding(object owner, int slot, string methodName)
    {
        SetTarget(owner);
        Slot = slot;
        kind = BindingKind.ObjectDelegate;
        objectAction = Delegate.CreateDelegate(typeof(ObjectAction), owner, methodName) as ObjectAction;
    }

    public DelegateBinding(object owner, int slot, string methodName, bool noParameter)
    {
        SetTarget(owner);
        Slot = slot;
        nullAction = Delegate.CreateDelegate(typeof(ObvobexDelegateNull), owner, methodName) as ObvobexDelegateNull;
        kind = BindingKind.NullDelegate;
    }

    public DelegateBinding(object owner, int slot, string methodName, DelegateCustom custom)
    {
        SetTarget(owner);
        Slot = slot;
        kind = BindingKind.CustomDelegate;
        customAction = custom;
    }

    public DelegateBinding(object owner, int slot, string methodName, Delegate action)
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
}
