namespace ACS_Parking.BLL
{
    /// <summary>
    /// The system parameters, table pb_sysparam.
    /// </summary>
    public class pb_sysParam
    {
        /// <summary>
        /// The parameter with this id, or null.
        /// </summary>
        public ACS_Parking.Model.pb_sysparam GetModel(int ParamID)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.pb_sysparam>("select * from pb_sysparam where ParamID=@ParamID",
                DbHelperMySQL.P("@ParamID", ParamID));
        }
    }
}
