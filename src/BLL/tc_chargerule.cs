using System.Collections.Generic;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The charge rules, table tc_chargerule.
    /// </summary>
    public class tc_chargerule
    {
        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as models.
        /// </summary>
        public List<ACS_Parking.Model.tc_chargerule> GetModelList(string strWhere)
        {
            return DbHelperMySQL.QueryList<ACS_Parking.Model.tc_chargerule>(DbHelperMySQL.SelectWhere("tc_chargerule", strWhere));
        }
    }
}
