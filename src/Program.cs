using System;
using ACS_Parking.Commons;

namespace Rennemex.Parking.TicketBox
{
    /// <summary>
    /// The start of the ticket box service.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the service, waits until a line is entered or standard input ends, then stops it.
        /// </summary>
        public static void Main()
        {
            ServiceManage manage = Start();
            Console.ReadLine();
            manage.StopService();
        }

        /// <summary>
        /// Loads the caches, hands the box uploads to one Process_TicketBox and starts the
        /// communication service.
        /// </summary>
        public static ServiceManage Start()
        {
            TableDataCache.Load();
            Process_TicketBox process = new Process_TicketBox();
            TicketBox_Service.ProcessTicketBoxUpLoadCardNo = process.ProcessTicketBoxCardNo;
            TicketBox_Service.ProcessTicketBoxUpLoadRecord = process.ProcessTicketBox;
            ServiceManage manage = new ServiceManage();
            manage.StartService();
            return manage;
        }
    }
}
