namespace ACS_Parking.BLL
{
    /// <summary>
    /// The card whitelist of the stations, table tc_userinfo_station.
    /// </summary>
    public class tc_userinfo_station
    {
        /// <summary>
        /// True when this card serial is on the whitelist.
        /// </summary>
        public bool IsExistBySerial(string serial)
        {
            object value = DbHelperMySQL.GetSingle("select count(*) from tc_userinfo_station where Serial=@Serial",
                DbHelperMySQL.P("@Serial", serial));
            return System.Convert.ToInt32(value) > 0;
        }
    }
}
