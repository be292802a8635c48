using System;
using System.Text;
using ACS_Parking.BLL;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// Small shared helpers: alarms, stop time, plates for the voice module, card lookups.
    /// </summary>
    public static class PublicClass
    {
        /// <summary>
        /// Saves a lane alarm (a pb_systemalarm row, timed now).
        /// </summary>
        public static void Save_SystemAlarm(int channelId, string stationNo, int warnType, string description)
        {
            DbHelperMySQL.ExecuteSql("insert into pb_systemalarm (ChannelID, StationNo, WarnType, Description, AlarmTime)"
                + " values (@ChannelID, @StationNo, @WarnType, @Description, @AlarmTime)",
                DbHelperMySQL.P("@ChannelID", channelId), DbHelperMySQL.P("@StationNo", stationNo ?? ""),
                DbHelperMySQL.P("@WarnType", warnType), DbHelperMySQL.P("@Description", description ?? ""),
                DbHelperMySQL.P("@AlarmTime", DateTime.Now));
        }

        /// <summary>
        /// The stay from inTime to outTime as text, e.g. "1天2小时5分".
        /// </summary>
        public static string Get_StopTime(DateTime outTime, DateTime inTime)
        {
            TimeSpan span = outTime - inTime;
            return span.Days + "天" + span.Hours + "小时" + span.Minutes + "分";
        }

        /// <summary>
        /// The plate as the voice module reads it: its letters (upper-cased) and digits only.
        /// </summary>
        public static string Get_NewCarCode(string carCode)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in carCode.ToUpperInvariant())
            {
                if ((c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// For a user with this card and an EndDate: days gets the whole days left, and true; else false.
        /// </summary>
        public static bool GetLongUserInforBySerial(string serial, ref int days)
        {
            Model.tc_userinfo user = DbHelperMySQL.QueryModel<Model.tc_userinfo>("select * from tc_userinfo where Serial=@Serial",
                DbHelperMySQL.P("@Serial", serial));
            if (user == null || !user.EndDate.HasValue)
                return false;
            days = (user.EndDate.Value.Date - DateTime.Today).Days;
            return true;
        }

        /// <summary>
        /// Records a remotely issued card: false when the serial is already a user's card or in
        /// tc_remotecard; else saves the tc_remotecard row and returns true.
        /// </summary>
        public static bool Save_RemoteCardNo(string serial, string time, string stationNo)
        {
            object count = DbHelperMySQL.GetSingle("select (select count(*) from tc_userinfo where Serial=@Serial)"
                + " + (select count(*) from tc_remotecard where Serial=@Serial)", DbHelperMySQL.P("@Serial", serial));
            if (Convert.ToInt32(count) > 0)
                return false;
            DbHelperMySQL.ExecuteSql("insert into tc_remotecard (Serial, IssueTime, StationNo) values (@Serial, @IssueTime, @StationNo)",
                DbHelperMySQL.P("@Serial", serial), DbHelperMySQL.P("@IssueTime", time ?? ""), DbHelperMySQL.P("@StationNo", stationNo ?? ""));
            return true;
        }
    }
}
