// Stand-in for the native call engine's network test (WinNetTool in WinRTCSDK.dll), which is not
// to be had here. It measures no bandwidth: start pings the given server once on a pool thread and
// reports the round trip as the only detail of each direction, or an exception when the ping
// fails, then onComplete. After stop nothing more is reported.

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
                mCallbacks.oBwTestResult(result);
            }
            else
            {
                mCallbacks.onPingException(new PingExceptionManaged());
                mCallbacks.onBwTestException(new BwTestExceptionManaged());
            }
            mCallbacks.onComplete();
        }
    }
}
