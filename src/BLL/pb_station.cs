using System.Collections.Generic;
using System.Data;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The stations (ticket boxes), table pb_station.
    /// </summary>
    public class pb_station
    {
        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as a DataSet.
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            return DbHelperMySQL.Query(DbHelperMySQL.SelectWhere("pb_station", strWhere));
        }

        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as models.
        /// </summary>
        public List<ACS_Parking.Model.pb_station> GetModelList(string strWhere)
        {
            return DbHelperMySQL.QueryList<ACS_Parking.Model.pb_station>(DbHelperMySQL.SelectWhere("pb_station", strWhere));
        }

        /// <summary>
        /// The RecordID of the station with this number, 0 if there is none.
        /// </summary>
        public int Get_DeviceIDByStationNo(string stationNo)
        {
            object value = DbHelperMySQL.GetSingle("select RecordID from pb_station where StationNo=@StationNo limit 1",
                DbHelperMySQL.P("@StationNo", stationNo));
            return value == null ? 0 : System.Convert.ToInt32(value);
        }
    }
}
