// Stand-in for the lane LED board: it only logs what the board would show.
namespace ACS_Parking.Commons.CommonBusiness
{
    /// <summary>
    /// Sends a car's plate, stay and amount to the lane board of a channel.
    /// </summary>
    public class OutUserinfo
    {
        /// <summary>
        /// The plate to show.
        /// </summary>
        public string NewCarCode;

        /// <summary>
        /// The channel whose board shows it.
        /// </summary>
        public int ChannelID;

        /// <summary>
        /// 0 entry, 1 exit.
        /// </summary>
        public int InOrOut;

        /// <summary>
        /// The amount paid.
        /// </summary>
        public decimal PaidAmount;

        /// <summary>
        /// The length of stay as text.
        /// </summary>
        public string StopTime;

        /// <summary>
        /// True when the charge is settled.
        /// </summary>
        public bool IsChargeOK;

        /// <summary>
        /// Logs what the lane board would show.
        /// </summary>
        public void LedShowMoney()
        {
            Util.LogFile.WriteLogMessage(string.Format("通道{0}条屏显示：车牌{1}，{2}，停车时长{3}，已付{4}元，{5}",
                ChannelID, NewCarCode, InOrOut == 0 ? "入场" : "出场", StopTime, PaidAmount, IsChargeOK ? "已缴费" : "未缴费"));
        }
    }
}
