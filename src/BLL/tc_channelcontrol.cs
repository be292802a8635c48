using System;
using System.Collections.Generic;
using System.Linq;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The lane control windows, table tc_channelcontrol: in a window a lane lets only the rules
    /// named by its rows through.
    /// </summary>
    public class tc_channelcontrol
    {
        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as models.
        /// </summary>
        public List<ACS_Parking.Model.tc_channelcontrol> GetModelList(string strWhere)
        {
            return DbHelperMySQL.QueryList<ACS_Parking.Model.tc_channelcontrol>(DbHelperMySQL.SelectWhere("tc_channelcontrol", strWhere));
        }

        /// <summary>
        /// False when some row of this lane covers the time of day of <paramref name="now"/> and no
        /// covering row of this lane names <paramref name="ruleId"/>; else true. Works on the
        /// list given; isLongUser is not used by the rule.
        /// </summary>
        public bool Judge_ChannleCutUserIsGate(int channelId, int ruleId, string now, bool isLongUser, List<ACS_Parking.Model.tc_channelcontrol> all)
        {
            TimeSpan time = DateTime.Parse(now).TimeOfDay;
            List<ACS_Parking.Model.tc_channelcontrol> covering = all
                .Where(r => r.ChannelID == channelId && r.StartTime <= time && time <= r.EndTime)
                .ToList();
            return covering.Count == 0 || covering.Any(r => r.ChargeRuleID == ruleId);
        }
    }
}
