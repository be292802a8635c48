using System;
using System.Collections.Generic;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The plate reads of the cameras, table tc_cartriggerrecords.
    /// </summary>
    public class tc_cartriggerrecords
    {
        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as models; the
        /// clause may end in "order by ...".
        /// </summary>
        public List<ACS_Parking.Model.tc_cartriggerrecords> GetModelList(string strWhere)
        {
            return DbHelperMySQL.QueryList<ACS_Parking.Model.tc_cartriggerrecords>(DbHelperMySQL.SelectWhere("tc_cartriggerrecords", strWhere));
        }

        /// <summary>
        /// The newest read (by TriggerDate) of this lane no older than <paramref name="minutes"/>
        /// minutes (0: any age), or null.
        /// </summary>
        public ACS_Parking.Model.tc_cartriggerrecords GetModelByChannelID(int channelId, int minutes)
        {
            string sql = "select * from tc_cartriggerrecords where ChannelID=@ChannelID";
            if (minutes != 0)
                sql += " and TriggerDate>=@Since";
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_cartriggerrecords>(sql + " order by TriggerDate desc, Id desc limit 1",
                DbHelperMySQL.P("@ChannelID", channelId), DbHelperMySQL.P("@Since", DateTime.Now.AddMinutes(-minutes)));
        }

        /// <summary>
        /// The newest read (by TriggerDate) of this lane of any age, or null.
        /// </summary>
        public ACS_Parking.Model.tc_cartriggerrecords GetModelByChannelID(int channelId)
        {
            return GetModelByChannelID(channelId, 0);
        }

        /// <summary>
        /// Deletes the read with this id; true when a row was deleted.
        /// </summary>
        public bool Delete(int Id)
        {
            return DbHelperMySQL.ExecuteSql("delete from tc_cartriggerrecords where Id=@Id", DbHelperMySQL.P("@Id", Id)) > 0;
        }

        /// <summary>
        /// Deletes every read of this plate; true when a row was deleted.
        /// </summary>
        public bool Delete_TriggerRecodes(string carCode)
        {
            return DbHelperMySQL.ExecuteSql("delete from tc_cartriggerrecords where CarCode=@CarCode",
                DbHelperMySQL.P("@CarCode", carCode)) > 0;
        }

        /// <summary>
        /// Deletes this lane's reads older than 5 minutes; true when a row was deleted.
        /// </summary>
        public bool DeleteByChannelIDAndTime(string channelId)
        {
            return DbHelperMySQL.ExecuteSql("delete from tc_cartriggerrecords where ChannelID=@ChannelID and TriggerDate<@Before",
                DbHelperMySQL.P("@ChannelID", channelId), DbHelperMySQL.P("@Before", DateTime.Now.AddMinutes(-5))) > 0;
        }

        /// <summary>
        /// True when an exit read (InOrOut 1) of this plate has its TriggerDate within the last
        /// <paramref name="seconds"/> seconds; false for an empty plate.
        /// </summary>
        public bool OutTimeInOneMintuesByCarCode(string carCode, int seconds)
        {
            if (string.IsNullOrEmpty(carCode))
                return false;
            object value = DbHelperMySQL.GetSingle(
                "select count(*) from tc_cartriggerrecords where CarCode=@CarCode and InOrOut=1 and TriggerDate>=@Since",
                DbHelperMySQL.P("@CarCode", carCode), DbHelperMySQL.P("@Since", DateTime.Now.AddSeconds(-seconds)));
            return Convert.ToInt32(value) > 0;
        }

        /// <summary>
        /// Sets the TriggerState of this station's reads of this plate; true when a row changed.
        /// </summary>
        public bool Edit_TriggerState(string stationNo, string carCode, int state)
        {
            return DbHelperMySQL.ExecuteSql(
                "update tc_cartriggerrecords set TriggerState=@TriggerState where StationNo=@StationNo and CarCode=@CarCode",
                DbHelperMySQL.P("@TriggerState", state), DbHelperMySQL.P("@StationNo", stationNo),
                DbHelperMySQL.P("@CarCode", carCode)) > 0;
        }

        /// <summary>
        /// Inserts a read; a null text is stored as "". True when the row was written.
        /// </summary>
        public bool Save_TriggerRecord(string stationNo, int inOrOut, string carCode, string carCode2, string carImage, string imagePath, int triggerState, int triggerType, int channelId, DateTime triggerDate)
        {
            return DbHelperMySQL.ExecuteSql(
                "insert into tc_cartriggerrecords (StationNo, InOrOut, CarCode, CarCode2, CarImage, ImagePath, TriggerState, TriggerType, ChannelID, TriggerDate) " +
                "values (@StationNo, @InOrOut, @CarCode, @CarCode2, @CarImage, @ImagePath, @TriggerState, @TriggerType, @ChannelID, @TriggerDate)",
                DbHelperMySQL.P("@StationNo", stationNo ?? ""), DbHelperMySQL.P("@InOrOut", inOrOut),
                DbHelperMySQL.P("@CarCode", carCode ?? ""), DbHelperMySQL.P("@CarCode2", carCode2 ?? ""),
                DbHelperMySQL.P("@CarImage", carImage ?? ""), DbHelperMySQL.P("@ImagePath", imagePath ?? ""),
                DbHelperMySQL.P("@TriggerState", triggerState), DbHelperMySQL.P("@TriggerType", triggerType),
                DbHelperMySQL.P("@ChannelID", channelId), DbHelperMySQL.P("@TriggerDate", triggerDate)) > 0;
        }
    }
}
