namespace ACS_Parking.BLL
{
    /// <summary>
    /// The system (administrator) cards, table tc_systemcard.
    /// </summary>
    public class tc_systemcard
    {
        /// <summary>
        /// The UserID of the administrator linked to this card serial, 0 if there is none.
        /// </summary>
        public int Get_SystemCard(string serial)
        {
            object value = DbHelperMySQL.GetSingle("select UserID from tc_systemcard where Serial=@Serial limit 1",
                DbHelperMySQL.P("@Serial", serial));
            return value == null ? 0 : System.Convert.ToInt32(value);
        }
    }
}
