// Stand-in for the native call engine's network test (WinNetTool in WinRTCSDK.dll), which is not
// to be had here. It measures no bandwidth: start pings the given server once on a pool thread and
// reports the round trip as the only detail of each direction, with a quality level from it, or an
// exception when the ping fails, then onComplete. After stop nothing more is reported.

using System;
using System.Net.NetworkInformation;
using System.Threading;

namespace WinRTCSDK
{
    public class WinNetTool
    {
        private IWinNetToolCallbacks mCallbacks;
        private volatile bool mStopped;

        public WinNetTool(IWinNetToolCallbacks callbacks)
        {
            mCallbacks = callbacks;
        }

        public void start(ClientParamManaged param)
        {
            mStopped = false;
            string serverIp = param.serverIp;
            ThreadPool.QueueUserWorkItem(state => pingServer(serverIp));
        }

        public void stop()
        {
            mStopped = true;
        }

        private void pingServer(string serverIp)
        {
            PingReply reply = null;
            try
            {
                reply = new Ping().Send(serverIp, 1000);
            }
            catch (Exception)
            {
            }

            if (mStopped)
            {
                return;
            }

            if (reply != null && reply.Status == IPStatus.Success)
            {
                mCallbacks.onPingResult(new PingResultManaged());

                BwTestDetailManaged detail = new BwTestDetailManaged();
                detail.rtt = (int)reply.RoundtripTime;
                BwTestResultManaged result = new BwTestResultManaged();
                result.recvDetail = new BwTestDetailManaged[] { detail };
                result.sendDetail = new BwTestDetailManaged[] { detail };
                result.result = new BwTestQualityManaged();
                result.result.recvQualityLevel = qualityLevel(detail.rtt);
                result.result.sendQualityLevel = qualityLevel(detail.rtt);
                mCallbacks.oBwTestResult(result);
            }
            else
            {
                mCallbacks.onPingException(new PingExceptionManaged());
                mCallbacks.onBwTestException(new BwTestExceptionManaged());
            }
            mCallbacks.onComplete();
        }

        /// <summary>
        /// 1 (best) to 5 (weakest): a round trip under 50 ms is 1, under 100 ms 2, under 200 ms 3,
        /// under 400 ms 4, longer 5.
        /// </summary>
        private static int qualityLevel(int rtt)
        {
            if (rtt < 50)
            {
                return 1;
            }
            else if (rtt < 100)
            {
                return 2;
            }
            else if (rtt < 200)
            {
                return 3;
            }
            else if (rtt < 400)
            {
                return 4;
            }
            return 5;
        }
    }
}
