namespace ACS_Parking.BLL
{
    /// <summary>
    /// The department cars, table view_deptuser.
    /// </summary>
    public class view_deptuser
    {
        /// <summary>
        /// The department row of this plate, or null.
        /// </summary>
        public ACS_Parking.Model.view_deptuser GetModelByCarCode(string carCode)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.view_deptuser>("select * from view_deptuser where CarCode=@CarCode limit 1",
                DbHelperMySQL.P("@CarCode", carCode));
        }
    }
}
