using System;
using System.Collections.Generic;
using ACS_Parking.BLL;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// The checks made before a gate opens.
    /// </summary>
    public class ValidationGateClass
    {
        /// <summary>
        /// Finds the lot with RecordId lotId in lots (null if none); true when it is an inner lot (ParentId not 0).
        /// </summary>
        public bool IsAuxiliaryChannelInOrOut(int lotId, List<Model.tc_parkinglotinfo> lots, ref Model.tc_parkinglotinfo lot)
        {
            lot = lots.Find(l => l.RecordId == lotId);
            return lot != null && lot.ParentId != 0;
        }

        /// <summary>
        /// True when the read's plate, exactly, has an in-lot row.
        /// </summary>
        public bool ValidationInField(Model.tc_cartriggerrecords trigger)
        {
            object count = DbHelperMySQL.GetSingle("select count(*) from tc_usercrdtm_in where CarCode=@CarCode",
                DbHelperMySQL.P("@CarCode", trigger.CarCode));
            return Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// True when the two plates are the same (case and spaces aside), or of the same length
        /// with exactly one character different; false when either is empty.
        /// </summary>
        public bool CompareCarCode(string carCode1, string carCode2)
        {
            string a = (carCode1 ?? "").Replace(" ", "").ToUpperInvariant();
            string b = (carCode2 ?? "").Replace(" ", "").ToUpperInvariant();
            if (a.Length == 0 || b.Length == 0 || a.Length != b.Length)
                return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    diff++;
            }
            return diff <= 1;
        }

        /// <summary>
        /// Fills list with the in-lot rows of the user's plates; true when they already fill the
        /// user's ParkingSpaceNum (false for no user).
        /// </summary>
        public bool LongUerInTempUserCharge(string carCode, Model.tc_userinfo user, ref List<Model.tc_usercrdtm_in> list)
        {
            if (user == null)
                return false;
            List<string> names = new List<string>();
            List<MySqlConnector.MySqlParameter> parameters = new List<MySqlConnector.MySqlParameter>();
            foreach (string plate in new[] { user.CarCode, user.CarCode1, user.CarCode2, user.CarCode3, user.CarCode4 })
            {
                if (string.IsNullOrEmpty(plate))
                    continue;
                names.Add("@c" + names.Count);
                parameters.Add(DbHelperMySQL.P(names[names.Count - 1], plate));
            }
            list = names.Count == 0
                ? new List<Model.tc_usercrdtm_in>()
                : DbHelperMySQL.QueryList<Model.tc_usercrdtm_in>("select * from tc_usercrdtm_in where CarCode in (" + string.Join(",", names) + ")", parameters.ToArray());
            return list.Count >= user.ParkingSpaceNum;
        }

        /// <summary>
        /// False when the rule is fixed; else true when the lot has no free space (PrepCw &lt;= 0).
        /// The last argument is not read.
        /// </summary>
        public bool Judge_ParkingFull(int ruleId, List<Model.tc_chargerule> rules, Model.tc_parkinglotinfo lot, bool flag)
        {
            Model.tc_chargerule rule = rules.Find(r => r.ChargeRuleID == ruleId);
            if (rule != null && rule.IsFixed)
                return false;
            return lot != null && lot.PrepCw <= 0;
        }

        /// <summary>
        /// True when the plate is in tc_blacklist; allowAwayCarCode is then set to the plate.
        /// </summary>
        public bool IsBlackCarCode(string carCode, ref string allowAwayCarCode)
        {
            object count = DbHelperMySQL.GetSingle("select count(*) from tc_blacklist where CarCode=@CarCode",
                DbHelperMySQL.P("@CarCode", carCode));
            if (Convert.ToInt32(count) == 0)
                return false;
            allowAwayCarCode = carCode;
            return true;
        }

        /// <summary>
        /// True when the user's EndDate has passed.
        /// </summary>
        public bool EachIssue_IsValidity(Model.tc_userinfo user)
        {
            return user.EndDate.HasValue && user.EndDate.Value < DateTime.Now;
        }
    }
}
