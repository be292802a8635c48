namespace ACS_Parking.BLL
{
    /// <summary>
    /// The inner-lot presence of a car, kept in table tc_auxiliarychannelinoutrecord.
    /// </summary>
    public class tc_usercrdtm_in_auxiliary
    {
        /// <summary>
        /// Deletes this plate's rows in every inner lot; true when a row was deleted.
        /// </summary>
        public bool DeleteByCarCode(string carCode)
        {
            return DbHelperMySQL.ExecuteSql("delete from tc_auxiliarychannelinoutrecord where CarCode=@CarCode",
                DbHelperMySQL.P("@CarCode", carCode)) > 0;
        }
    }
}
