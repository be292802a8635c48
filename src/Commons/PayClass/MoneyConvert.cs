using System;

namespace ACS_Parking.Commons.PayClass
{
    /// <summary>
    /// Amounts as the voice module reads them.
    /// </summary>
    public static class MoneyConvert
    {
        /// <summary>
        /// The voice reading of an amount, e.g. 12.5 -> "12元5角", 12.35 -> "12元3角5分", 0.5 -> "5角".
        /// </summary>
        public static string Get_ChargeVioce(decimal amount)
        {
            long fen = (long)Math.Round(amount * 100);
            long yuan = fen / 100;
            long jiao = fen / 10 % 10;
            fen = fen % 10;
            string text = yuan > 0 ? yuan + "元" : "";
            if (jiao > 0)
                text += jiao + "角";
            if (fen > 0)
                text += fen + "分";
            return text == "" ? "0元" : text;
        }
    }
}
