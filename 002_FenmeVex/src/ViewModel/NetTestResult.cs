/*
 * Copies the fields of one engine bandwidth-test detail into read-only properties that the detail
 * tables bind to. ToString prints them on one line as name: value pairs.
 */
using WinRTCSDK;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// One row of the net test detail tables: one receive or send measurement of the engine's
    /// bandwidth test.
    /// </summary>
    public class NetTestResult
    {
        public int Bandwidth { get; private set; }
        public int SetBandwidth { get; private set; }
        public int Jitter { get; private set; }
        public float LostRate { get; private set; }
        public int Missorder { get; private set; }
        public int PktNum { get; private set; }
        public int Rtt { get; private set; }

        /// <summary>
        /// The values are read once from the detail, so this row keeps the numbers it had when it
        /// was built.
        /// </summary>
        public NetTestResult(BwTestDetailManaged detail)
        {
            Bandwidth = detail.bandwidth;
            SetBandwidth = detail.setBandwidth;
            Jitter = detail.jitter;
            LostRate = detail.lostRate;
            Missorder = detail.missorder;
            PktNum = detail.pktNum;
            Rtt = detail.rtt;
        }

        public override string ToString()
        {
            // For example, bandwidth 2048 and rtt 30 give a line starting "bandwidth: 2048,
            // setBandwidth: " and ending ", rtt: 30". LostRate uses the float's default string
            // form.
            return "bandwidth: " + Bandwidth + ", setBandwidth: " + SetBandwidth + ", jitter: " + Jitter
                + ", lostRate: " + LostRate + ", missorder: " + Missorder + ", pktNum: " + PktNum + ", rtt: " + Rtt;
        }
    }
}
