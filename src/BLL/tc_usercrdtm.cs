using System;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// Every pass through a lane, table tc_usercrdtm (InOrOut 0 in, 1 out).
    /// </summary>
    public class tc_usercrdtm
    {
        /// <summary>
        /// True when a pass of this card serial in direction <paramref name="isIn"/> ("0" in,
        /// "1" out) has its Crdtm within the last <paramref name="seconds"/> seconds.
        /// </summary>
        public bool TimeInOneMintuesBySerial(string serial, int seconds, string isIn)
        {
            object value = DbHelperMySQL.GetSingle(
                "select count(*) from tc_usercrdtm where Serial=@Serial and InOrOut=@InOrOut and Crdtm>=@Since",
                DbHelperMySQL.P("@Serial", serial), DbHelperMySQL.P("@InOrOut", isIn),
                DbHelperMySQL.P("@Since", DateTime.Now.AddSeconds(-seconds)));
            return Convert.ToInt32(value) > 0;
        }

        /// <summary>
        /// The time (as text) of the newest exit pass of this card serial, "" if none.
        /// </summary>
        public string Get_OutTime(string serial)
        {
            return NewestTime(serial, 1);
        }

        /// <summary>
        /// The time (as text) of the newest entry pass of this card serial, "" if none.
        /// </summary>
        public string Get_InTime(string serial)
        {
            return NewestTime(serial, 0);
        }

        private static string NewestTime(string serial, int inOrOut)
        {
            object value = DbHelperMySQL.GetSingle(
                "select Crdtm from tc_usercrdtm where Serial=@Serial and InOrOut=@InOrOut order by Crdtm desc, RecordID desc limit 1",
                DbHelperMySQL.P("@Serial", serial), DbHelperMySQL.P("@InOrOut", inOrOut));
            return value == null ? "" : Convert.ToDateTime(value).ToString();
        }
    }
}
