using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_chargerule.
    /// </summary>
    [Serializable]
    public class tc_chargerule
    {
        /// <summary>
        /// Column ChargeRuleID.
        /// </summary>
        public int ChargeRuleID { get; set; }

        /// <summary>
        /// Column RuleName.
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// Column FreeMinutes.
        /// </summary>
        public int FreeMinutes { get; set; }

        /// <summary>
        /// Column UnitMinutes.
        /// </summary>
        public int UnitMinutes { get; set; }

        /// <summary>
        /// Column UnitPrice.
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// Column HolidayUnitPrice.
        /// </summary>
        public decimal HolidayUnitPrice { get; set; }

        /// <summary>
        /// Column IsFixed.
        /// </summary>
        public bool IsFixed { get; set; }
    }
}
