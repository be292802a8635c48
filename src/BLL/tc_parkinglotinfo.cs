using System.Collections.Generic;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The lots, table tc_parkinglotinfo.
    /// </summary>
    public class tc_parkinglotinfo
    {
        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as models.
        /// </summary>
        public List<ACS_Parking.Model.tc_parkinglotinfo> GetModelList(string strWhere)
        {
            return DbHelperMySQL.QueryList<ACS_Parking.Model.tc_parkinglotinfo>(DbHelperMySQL.SelectWhere("tc_parkinglotinfo", strWhere));
        }
    }
}
