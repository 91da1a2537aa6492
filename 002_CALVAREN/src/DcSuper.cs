using System;
using System.Runtime.CompilerServices;
using AppContext = Agresso.Foundation.AppContext;

/// <summary>
/// Flag is read from each session once, on its first use, so On() reports that session's starting
/// state and not later SetOn/SetOff calls.
/// </summary>
internal static class DcSuper
{
    static readonly ConditionalWeakTable<object, object> Flags = new ConditionalWeakTable<object, object>();
    static bool Flag => (bool)Flags.GetValue(AppContext.Session, s => (object)(AppContext.Session.GetProperty("DCSuper") == "1"));
    public static bool On()
    {
        return Flag;
    }
    /// <summary>
    /// When the session already started with DCSuper on, this leaves it alone unless alwaysExecute
    /// is true.
    /// </summary>
    public static void SetOn(bool alwaysExecute)
    {
        if (!Flag || alwaysExecute)
        {
            AppContext.Session.SetProperty("DCSuper", "1");
        }
    }
    /// <summary>
    /// Skipped for a session that started elevated, so the caller does not switch off elevation it
    /// did not turn on; alwaysExecute overrides this.
    /// </summary>
    public static void SetOff(bool alwaysExecute)
    {
        if (!Flag || alwaysExecute)
        {
            AppContext.Session.SetProperty("DCSuper", "0");
            AppContext.Session.RemoveData("DCSuper");
            AppContext.Session.RemoveProperty("DCSuper");
        }
    }
}
