using System.Collections.Generic;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The lanes, table tc_channel.
    /// </summary>
    public class tc_channel
    {
        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as models.
        /// </summary>
        public List<ACS_Parking.Model.tc_channel> GetModelList(string strWhere)
        {
            return DbHelperMySQL.QueryList<ACS_Parking.Model.tc_channel>(DbHelperMySQL.SelectWhere("tc_channel", strWhere));
        }

        /// <summary>
        /// The lane with this id, or null.
        /// </summary>
        public ACS_Parking.Model.tc_channel GetModel(int channelId)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_channel>("select * from tc_channel where ChannelID=@ChannelID",
                DbHelperMySQL.P("@ChannelID", channelId));
        }

        /// <summary>
        /// The lane's direction as text: "0" in, "1" out; "" when the lane does not exist.
        /// </summary>
        public string Get_InorOutByChannelID(int channelId)
        {
            object value = DbHelperMySQL.GetSingle("select InOrOut from tc_channel where ChannelID=@ChannelID",
                DbHelperMySQL.P("@ChannelID", channelId));
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// The lane's TriggerMode for property "0" (long-term users), its TempTriggerMode for any
        /// other property; 0 when the lane does not exist.
        /// </summary>
        public int Get_TriggerMode(string channelId, string property)
        {
            string column = property == "0" ? "TriggerMode" : "TempTriggerMode";
            object value = DbHelperMySQL.GetSingle("select " + column + " from tc_channel where ChannelID=@ChannelID",
                DbHelperMySQL.P("@ChannelID", channelId));
            return value == null ? 0 : System.Convert.ToInt32(value);
        }
    }
}
