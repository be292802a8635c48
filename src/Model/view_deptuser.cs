using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table view_deptuser.
    /// </summary>
    [Serializable]
    public class view_deptuser
    {
        /// <summary>
        /// Column RecordID.
        /// </summary>
        public int RecordID { get; set; }

        /// <summary>
        /// Column DeptId.
        /// </summary>
        public int DeptId { get; set; }

        /// <summary>
        /// Column CarCode.
        /// </summary>
        public string CarCode { get; set; }
    }
}
