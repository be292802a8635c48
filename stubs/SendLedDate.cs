// Stand-in for the parking lot's free-space LED board: it only logs what the board would show.
namespace ACS_Parking.Commons.CommonBusiness
{
    /// <summary>
    /// Sends the free-space count of a lot to its LED board.
    /// </summary>
    public class SendLedDate
    {
        /// <summary>
        /// 0 entry, 1 exit.
        /// </summary>
        public int InOrOut;

        /// <summary>
        /// The free spaces left.
        /// </summary>
        public int PreCount;

        /// <summary>
        /// The lot (tc_parkinglotinfo RecordId).
        /// </summary>
        public int ParkingLotInfoID;

        /// <summary>
        /// Logs what the lot's board would show.
        /// </summary>
        public void LedShowPreCount()
        {
            Util.LogFile.WriteLogMessage("车场" + ParkingLotInfoID + "余位屏显示：余位 " + PreCount + "（" + (InOrOut == 0 ? "入场" : "出场") + "）");
        }
    }
}
