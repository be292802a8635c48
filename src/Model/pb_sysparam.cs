using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table pb_sysparam.
    /// </summary>
    [Serializable]
    public class pb_sysparam
    {
        /// <summary>
        /// Column ParamID.
        /// </summary>
        public int ParamID { get; set; }

        /// <summary>
        /// Column IntParam.
        /// </summary>
        public int? IntParam { get; set; }
    }
}
