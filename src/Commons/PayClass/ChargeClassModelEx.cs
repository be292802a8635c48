namespace ACS_Parking.Commons.PayClass
{
    /// <summary>
    /// The device and invoice details of a charge.
    /// </summary>
    public class ChargeClassModelEx
    {
        /// <summary>
        /// The station's RecordID.
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// 1 when an invoice is to be issued.
        /// </summary>
        public int InvoiceStatus { get; set; }

        /// <summary>
        /// The kind of invoice (2: ticket box).
        /// </summary>
        public int InvoiceType { get; set; }
    }
}
