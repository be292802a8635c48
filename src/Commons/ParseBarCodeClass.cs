namespace ACS_Parking.Commons
{
    /// <summary>
    /// Reads the barcodes of the printed slips.
    /// </summary>
    public static class ParseBarCodeClass
    {
        /// <summary>
        /// stationType gets the barcode's first character (the type of the station that printed
        /// it; "" for an empty barcode); true when that is "D", a ticket box.
        /// </summary>
        public static bool Is_BoxPrintBarCode(string barcode, ref string stationType)
        {
            stationType = string.IsNullOrEmpty(barcode) ? "" : barcode.Substring(0, 1);
            return stationType == "D";
        }
    }
}
