/*
 * Tracks a per-session "DCSuper" flag: IsSuper is true when the session property equals "1", and
 * the two methods set or clear that property.
 */
using System.Runtime.CompilerServices;
using Agresso.Foundation;
namespace CALVAREN.Galnelin.Common
{
	internal class DataControl
	{
		/// <summary>
		/// This is read once per session, from that session's flag at first use.
		/// </summary>
		private static readonly ConditionalWeakTable<object, object> sessionSuper = new ConditionalWeakTable<object, object>();

		public static bool IsSuper
		{
			get
			{
				// The result is cached against the current session object, so a later change to
				// the property does not alter what IsSuper returns for that session.
				return (bool)DataControl.sessionSuper.GetValue(AppContext.Session, s => (object)(AppContext.Session.GetProperty("DCSuper") == "1"));
			}
		}

		public static void RemoveDataControlChecks(bool value = false)
		{
			// If IsSuper is already true, the property is only written when value is true.
			if (!DataControl.IsSuper || value)
			{
				AppContext.Session.SetProperty("DCSuper", "1");
			}
		}

		public static void RestoreDataControlChecks(bool value = false)
		{
			if (!DataControl.IsSuper || value)
			{
				AppContext.Session.SetProperty("DCSuper", "0");
				AppContext.Session.RemoveData("DCSuper");
				AppContext.Session.RemoveProperty("DCSuper");
			}
		}
	}
}
