namespace ACS_Parking.BLL
{
    /// <summary>
    /// The cars inside an inner lot, table tc_auxiliarychannelinoutrecord.
    /// </summary>
    public class tc_auxiliarychannelinoutrecord
    {
        /// <summary>
        /// The newest row (by Crdtm) of this card serial in this lot, or null.
        /// </summary>
        public ACS_Parking.Model.tc_auxiliarychannelinoutrecord GetModelBySerial(string serial, string lotId)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_auxiliarychannelinoutrecord>(
                "select * from tc_auxiliarychannelinoutrecord where Serial=@Serial and ParkingLotID=@ParkingLotID order by Crdtm desc, RecordID desc limit 1",
                DbHelperMySQL.P("@Serial", serial), DbHelperMySQL.P("@ParkingLotID", lotId));
        }

        /// <summary>
        /// The newest row (by Crdtm) of this plate in this lot, or null.
        /// </summary>
        public ACS_Parking.Model.tc_auxiliarychannelinoutrecord GetModelByCarCode(string carCode, string lotId)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_auxiliarychannelinoutrecord>(
                "select * from tc_auxiliarychannelinoutrecord where CarCode=@CarCode and ParkingLotID=@ParkingLotID order by Crdtm desc, RecordID desc limit 1",
                DbHelperMySQL.P("@CarCode", carCode), DbHelperMySQL.P("@ParkingLotID", lotId));
        }

        /// <summary>
        /// Deletes the rows of this card serial in this lot; true when a row was deleted.
        /// </summary>
        public bool DeleteBySerial(string serial, string lotId)
        {
            return DbHelperMySQL.ExecuteSql(
                "delete from tc_auxiliarychannelinoutrecord where Serial=@Serial and ParkingLotID=@ParkingLotID",
                DbHelperMySQL.P("@Serial", serial), DbHelperMySQL.P("@ParkingLotID", lotId)) > 0;
        }
    }
}
