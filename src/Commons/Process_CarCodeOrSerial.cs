using System;
using System.Collections.Generic;
using System.Linq;
using ACS_Parking.Commons;

namespace Rennemex.Parking.Process_Trigger
{
    /// <summary>
    /// The plates in hand on plate-or-card lanes.
    /// </summary>
    public static class Process_CarCodeOrSerial
    {
        private static readonly Dictionary<string, DateTime> carCodeList = new Dictionary<string, DateTime>();

        /// <summary>
        /// Drops entries older than RepeatRecordTime seconds; then with add: false when the plate is
        /// already there, else adds it and returns true; without add: removes the plate and returns true.
        /// </summary>
        public static bool InsertCarCodeList(bool add, string carCode)
        {
            lock (carCodeList)
            {
                DateTime now = DateTime.Now;
                foreach (string old in carCodeList.Where(e => (now - e.Value).TotalSeconds > ConfigInfo.RepeatRecordTime).Select(e => e.Key).ToList())
                    carCodeList.Remove(old);
                if (!add)
                {
                    carCodeList.Remove(carCode);
                    return true;
                }
                if (carCodeList.ContainsKey(carCode))
                    return false;
                carCodeList.Add(carCode, now);
                return true;
            }
        }
    }
}
