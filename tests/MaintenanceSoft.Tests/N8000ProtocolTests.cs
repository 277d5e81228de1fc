/*
 * Feeds byte chunks straight to an N8000Protocol, with the test class as its required interface,
 * and records each callback as a string in arrival order. The chunks cut a log report mid-number
 * and pad one line with NUL bytes, so one expected list checks joining, report decoding and that
 * nothing extra is notified.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using MaintenanceSoft.N8000;
using Xunit;

namespace MaintenanceSoft.Tests
{
    public class N8000ProtocolTests : IN8000ProtocolRequired
    {
        /// <summary>
        /// Compared whole at the end, so a duplicate, missing or extra notification fails the test.
        /// </summary>
        private List<string> received = new List<string>();

        [Fact]
        public void LinesSplitAcrossReadsAreParsedOnceWhole()
        {
            N8000Protocol protocol = new N8000Protocol();
            protocol.SetRequiredInterface(this);

            // The report breaks after NO=10 and the next chunk starts with 03; the expected number
            // 1003 holds only if the fragment is kept and joined.
            protocol.AnalyzeMessage(Encoding.ASCII.GetBytes("R_MNG_ACK OK\r\nR_LOG_REPORT NO=10"));
            // LINE2=2:* is expected as 2:-1 and LINE3=NONE as -1:-1, and the NULs after the line
            // must add no entry.
            protocol.AnalyzeMessage(Encoding.ASCII.GetBytes("03 DATE=Feb/29/2024 TIME=23:59:58 LINE1=P7 LINE2=2:* LINE3=NONE ERROR=0\r\n\0\0"));
            // Expected as net 1,2: indices 1 and 2 of the first array set, nothing from x or 300,
            // and a single entry for both lines.
            protocol.AnalyzeMessage(Encoding.ASCII.GetBytes("R_NET_REPORT NO=2,x,300,3\r\nR_NET_END\r\n"));

            Assert.Equal(new[] { "login Success", "log 1003 2024-02-29 23:59:58 P7 2:-1 -1:-1", "net 1,2" }, received);
        }

        void IN8000ProtocolRequired.NotifyLoginResult(N8000Protocol.LoginState state) { received.Add("login " + state); }
        void IN8000ProtocolRequired.NotifyLogReport(N8000Protocol.RLogReport report)
        {
            received.Add("log " + report.No + " " + report.Date.ToString("yyyy-MM-dd HH:mm:ss") + " P" + report.Line1.Paging
                + " " + report.Line2.Equipment + ":" + report.Line2.Line + " " + report.Line3.Equipment + ":" + report.Line3.Line);
        }
        void IN8000ProtocolRequired.NotifyNetReport(ObservableCollection<bool[]> reports)
        {
            List<int> answered = new List<int>();
            for (int i = 0; i < reports[0].Length; i++)
            {
                if (reports[0][i]) { answered.Add(i); }
            }
            received.Add("net " + string.Join(",", answered));
        }
        void IN8000ProtocolRequired.NotifyLinkReport(N8000Protocol.RLinkReport report) { }
        void IN8000ProtocolRequired.NotifyLineReport(N8000Protocol.RLineReport report) { }
        void IN8000ProtocolRequired.NotifyContactReport(N8000Protocol.RContactReport report) { }
        void IN8000ProtocolRequired.NotifyCallinResult(N8000Protocol.CallinState state) { }
        void IN8000ProtocolRequired.NotifyCallinReport(N8000Protocol.LineNumber stnNumber, ObservableCollection<N8000Protocol.RCallinReport> reports) { }
        void IN8000ProtocolRequired.N8000ProtocolException(System.Exception e) { received.Add("exception " + e.Message); }
    }
}
