namespace ACS_Parking.BLL
{
    /// <summary>
    /// The dictionary of names for coded values, table pb_dictype.
    /// </summary>
    public class pb_dictype
    {
        /// <summary>
        /// The DicName of the row with this TypeName and DicValue, "" if there is none.
        /// </summary>
        public string Get_DicTypeName(string typeName, string value)
        {
            object name = DbHelperMySQL.GetSingle("select DicName from pb_dictype where TypeName=@TypeName and DicValue=@DicValue limit 1",
                DbHelperMySQL.P("@TypeName", typeName), DbHelperMySQL.P("@DicValue", value));
            return name == null ? "" : name.ToString();
        }
    }
}
