/*
 * Starts and stops the ticket-box communication service through comm_util and answers its
 * connection callbacks. StartService initializes the library and its connection log, checks the
 * ModelInfo.GService flag and the 12-character system key, then registers callbacks, sets the
 * station and ports, and starts listening. GService is the shared running flag: only a zero result
 * from StartComm sets it, and StopService clears it. The static callbacks log through comm_util
 * only when ModelInfo.GGenLinkLog is on.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;

using ACS_Parking.Commons;
using ACS_SocketLib;
using ACS_Parking.BLL;
using Util;

namespace Rennemex.Parking.TicketBox
{
    public class ServiceManage
    {
        /// <summary>
        /// 开启票箱服务
        /// </summary>
        public void StartService()
        {
            try
            {
                // Init and the connection log are set up on every call, before the already-running
                // check below.
                comm_util.TOCS_Init(7, 0);
                LogFile.WriteLogMessage("通信服务开始监听成功");

                string LogName;
                LogName = Path.Combine(Application.StartupPath, "connect.log");
                comm_util.LinkLog(ModelInfo.GGenLinkLog, LogName);
                LogFile.WriteLogMessage("通信服务创建日志文件成功");
               
                // A second call while running returns here, after re-running the init and log
                // steps above.
                if (ModelInfo.GService) 
                {
                    LogFile.WriteLogMessage("已经开启，不能重复启动");
                    return;
                }

                if (string.IsNullOrEmpty(ModelInfo.str_SystemPassword))
                {
                    LogFile.WriteLogMessage("没有设置系统密钥，不能启动");
                    return;
                }
                string strKey = ModelInfo.str_SystemPassword;
                // The key must be exactly 12 characters long; any other length stops startup
                // before any callbacks are registered.
                if (strKey.Length != 12)
                {
                    LogFile.WriteLogMessage("密钥长度不正确");
                    return;
                }
                LogFile.WriteLogMessage("通信服务系统密钥验证成功");

                //先设置回调函数
                comm_util.RegisterFunctions(regf, acceptf, closef);
                LogFile.WriteLogMessage("注册基本回调函数成功");
                
                comm_util.SetTBFunction(TicketBox_Service.readcard, TicketBox_Service.record, TicketBox_Service.HistoryRecord);
                LogFile.WriteLogMessage("注册票箱回调函数成功");
                //设置本地化参数
                comm_util.SetLocalSystem(Convert.ToInt32(ModelInfo.GStationNo), strKey);
                LogFile.WriteLogMessage("通信服务设置本地化参数成功");

                //设置监听的端口号
                comm_util.SetUdpPort(ModelInfo.DeviceServicePort);
                // UDP and TCP listen on the same configured port.
                comm_util.SetTcpPort(ModelInfo.DeviceServicePort);
                //根据配置的端口号开始监听设备连接请求
                if (comm_util.StartComm() != 0) return;
                ModelInfo.GService = true;
                LogFile.WriteLogMessage("启动ACS通信服务成功");

            }
            catch (Exception ex)
            {
                // ToString logs the exception type, message and stack trace.
                LogFile.WriteErrorLogMessage("开始通信服务失败，"+ex.ToString());
            }


        }

        /// <summary>
        /// 关闭票箱服务
        /// </summary>
        public void StopService()
        {
            // Any StopComm exception is swallowed, so the flag is still cleared below.
            if (!ModelInfo.GService)return;

            try
            {
                comm_util.StopComm();
            }
            catch (Exception)
            {

            }
            ModelInfo.GService = false;
        }

        /// <summary>
        /// The same delegate instances stay referenced in these static fields and are the ones
        /// passed to RegisterFunctions.
        /// </summary>
        static comm_util.TAcceptFunction acceptf = new comm_util.TAcceptFunction(OnAccept);
        static comm_util.TRegisterFunction regf = new comm_util.TRegisterFunction(OnRegister);
        static comm_util.TCloseFunction closef = new comm_util.TCloseFunction(OnClose);

        public static int OnAccept(int SockID, string RmtIP, int RmtPort)
        {
            if (ModelInfo.GGenLinkLog)
                comm_util.LogtoFile("连接建立。从" + RmtIP + ":" + RmtPort.ToString());

            return 0;
        }

        public static int OnRegister(int SockID, string RmtIP, int RmtPort, char SrcType, string Station)
        {
            // Single quotes are doubled and a null station becomes empty, so station A'1 gives the
            // filter stationNo='A''1'.
            string s = string.Format("stationNo='{0}'", (Station ?? string.Empty).Replace("'", "''"));
            pb_station bll = new pb_station();
            DataSet ds = bll.GetList(s);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count>0)
            {
                if (ModelInfo.GGenLinkLog)
                    comm_util.LogtoFile("设备：" + Station + "注册成功");
            }
            else
            {
                if (ModelInfo.GGenLinkLog)
                    comm_util.LogtoFile(string.Format("{0}:{1}, {2}{3}认证失败，数据库中无对应设备", RmtIP, RmtPort, SrcType, Station));
                // Returning -1 rejects the registration when no matching station row is found.
                return -1;
            }

            return 0;
        }

        public static int OnClose(int SockID, string RmtIP, int RmtPort)
        {
           if(ModelInfo.GGenLinkLog)
             comm_util.LogtoFile("连接断开。从" + RmtIP + ":" + RmtPort.ToString());

            return 0;
        }
    }
}
