using System;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The hand-controlled gate openings, table tc_opengaterecord.
    /// </summary>
    public class tc_opengaterecord
    {
        /// <summary>
        /// Inserts the row and returns its new RecordID.
        /// </summary>
        public int Add(ACS_Parking.Model.tc_opengaterecord model)
        {
            object value = DbHelperMySQL.GetSingle(
                "insert into tc_opengaterecord (ChannelID, GateType, ImagePath, OperatorDate, OperatorId) " +
                "values (@ChannelID, @GateType, @ImagePath, @OperatorDate, @OperatorId); select LAST_INSERT_ID();",
                DbHelperMySQL.P("@ChannelID", model.ChannelID), DbHelperMySQL.P("@GateType", model.GateType),
                DbHelperMySQL.P("@ImagePath", model.ImagePath ?? ""), DbHelperMySQL.P("@OperatorDate", model.OperatorDate),
                DbHelperMySQL.P("@OperatorId", model.OperatorId));
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Sets the ImagePath of this lane's newest row (by OperatorDate, then RecordID); true
        /// when a row changed.
        /// </summary>
        public bool EditOpenWayImagePathByChannelID(int channelId, string image)
        {
            return DbHelperMySQL.ExecuteSql(
                "update tc_opengaterecord set ImagePath=@ImagePath where ChannelID=@ChannelID order by OperatorDate desc, RecordID desc limit 1",
                DbHelperMySQL.P("@ImagePath", image ?? ""), DbHelperMySQL.P("@ChannelID", channelId)) > 0;
        }
    }
}
