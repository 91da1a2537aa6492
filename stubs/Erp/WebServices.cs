// Stand-in for the ERP's web-services host (see README): the log-on it does for every call to a web
// service it hosts, against the users and companies of the ERP database.
using Agresso.Foundation;

namespace ErpStandIn
{
    public static class WebServiceLogon
    {
        /// <summary>
        /// True when the user exists with that password and the company exists; the calling thread's
        /// session then runs as that user in that company.
        /// </summary>
        public static bool Logon(string user, string client, string password)
        {
            var sql = new Sql("SELECT COUNT(*) FROM aaguser u, acrclient c WHERE u.user_id = @user AND u.password = @password AND c.client = @client");
            sql["user"] = user ?? string.Empty;
            sql["password"] = password ?? string.Empty;
            sql["client"] = client ?? string.Empty;
            var count = 0;
            DatabaseContext.Current.ReadValue(sql, ref count);
            if (count == 0)
                return false;
            var session = (Session)AppContext.Session;
            session.UserId = user;
            session.Client = client;
            return true;
        }
    }
}
