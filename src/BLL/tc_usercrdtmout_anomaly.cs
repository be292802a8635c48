using System;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The anomalous exits, table tc_usercrdtmout_anomaly.
    /// </summary>
    public class tc_usercrdtmout_anomaly
    {
        /// <summary>
        /// Deletes the rows of this lane, plate and time; true when a row was deleted.
        /// </summary>
        public bool DeleteByChannelID(int channelId, string carCode, DateTime crdtm)
        {
            return DbHelperMySQL.ExecuteSql(
                "delete from tc_usercrdtmout_anomaly where ChannelID=@ChannelID and CarCode=@CarCode and Crdtm=@Crdtm",
                DbHelperMySQL.P("@ChannelID", channelId), DbHelperMySQL.P("@CarCode", carCode),
                DbHelperMySQL.P("@Crdtm", crdtm)) > 0;
        }
    }
}
