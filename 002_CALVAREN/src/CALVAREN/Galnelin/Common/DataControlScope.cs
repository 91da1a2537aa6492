namespace CALVAREN.Galnelin.Common
{
    using System;
    using Agresso.Foundation;
    using AppContext = Agresso.Foundation.AppContext;

	/// <summary>
	/// Raises the session's DCSuper property to "1" for the life of the scope and puts it back on
	/// dispose; wrap work in a using block so it is always dropped.
	/// </summary>
	internal class DataControlScope : IDisposable
    {
        private readonly bool _isDataSuper;

        public DataControlScope()
        {
            this._isDataSuper = AppContext.Session.GetProperty("DCSuper") == "1";

            if (!this._isDataSuper)
            {
                AppContext.Session.SetProperty("DCSuper", "1");
            }
        }

        /// <summary>
        /// Called by the server programs with the report's database before they work on it. The
        /// process works on the one database of its context, so there is nothing to switch.
        /// </summary>
        public static void RefreshContext(string database)
        {
        }

        /// <summary>Called by the generator with the report's database before it retrieves data; see RefreshContext.</summary>
        public static void SetActiveRealm(string database)
        {
        }

        public void Dispose()
        {
            // A session that already had DCSuper set before the scope began keeps it untouched.
            if (this._isDataSuper)
            {
                return;
            }

            AppContext.Session.SetProperty("DCSuper", "0");
            AppContext.Session.RemoveData("DCSuper");
			AppContext.Session.RemoveProperty("DCSuper");
		}
    }
}
