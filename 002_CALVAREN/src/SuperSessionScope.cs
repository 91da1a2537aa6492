/*
 * Sets the session's DCSuper property to "1" for the scope's lifetime and resets it on dispose.
 */
using System;
using AppContext = Agresso.Foundation.AppContext;

internal sealed class SuperSessionScope : IDisposable
{
    /// <summary>
    /// This records whether the session was already super, so that only the scope that switched it
    /// on switches it off and nested scopes keep the outer setting.
    /// </summary>
    private readonly bool _wasSuper;

    public SuperSessionScope()
    {
        _wasSuper = AppContext.Session.GetProperty("DCSuper") == "1";
        if (!_wasSuper)
        {
            AppContext.Session.SetProperty("DCSuper", "1");
        }
    }

    public void Dispose()
    {
        if (_wasSuper)
        {
            return;
        }

        AppContext.Session.SetProperty("DCSuper", "0");
        AppContext.Session.RemoveData("DCSuper");
        AppContext.Session.RemoveProperty("DCSuper");
    }
}
