namespace ACS_Parking.BLL
{
    /// <summary>
    /// The registered users (long-term cards and plates), table tc_userinfo.
    /// </summary>
    public class tc_userinfo
    {
        private const string ByCarCode = " where CarCode=@CarCode or CarCode1=@CarCode or CarCode2=@CarCode or CarCode3=@CarCode or CarCode4=@CarCode";

        /// <summary>
        /// The user with this card serial, or null.
        /// </summary>
        public ACS_Parking.Model.tc_userinfo GetModelBySerial(string serial)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_userinfo>("select * from tc_userinfo where Serial=@Serial limit 1",
                DbHelperMySQL.P("@Serial", serial));
        }

        /// <summary>
        /// The user with this plate in any of CarCode, CarCode1..CarCode4, or null.
        /// </summary>
        public ACS_Parking.Model.tc_userinfo GetModelByCarCode(string carCode)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_userinfo>("select * from tc_userinfo" + ByCarCode + " limit 1",
                DbHelperMySQL.P("@CarCode", carCode));
        }

        /// <summary>
        /// The CardAwayType of the user with this card serial, -1 if there is none.
        /// </summary>
        public int Get_CardType(string serial)
        {
            object value = DbHelperMySQL.GetSingle("select CardAwayType from tc_userinfo where Serial=@Serial limit 1",
                DbHelperMySQL.P("@Serial", serial));
            return value == null ? -1 : System.Convert.ToInt32(value);
        }

        /// <summary>
        /// True when a user has this plate in any of CarCode, CarCode1..CarCode4.
        /// </summary>
        public bool Get_UserInfo(string carCode)
        {
            object value = DbHelperMySQL.GetSingle("select count(*) from tc_userinfo" + ByCarCode,
                DbHelperMySQL.P("@CarCode", carCode));
            return System.Convert.ToInt32(value) > 0;
        }
    }
}
