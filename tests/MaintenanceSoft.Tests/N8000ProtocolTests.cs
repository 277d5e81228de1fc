using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using MaintenanceSoft.N8000;
using Xunit;

namespace MaintenanceSoft.Tests
{
    public class N8000ProtocolTests : IN8000ProtocolRequired
    {
        private List<string> received = new List<string>();

        [Fact]
        public void LinesSplitAcrossReadsAreParsedOnceWhole()
        {
            N8000Protocol protocol = new N8000Protocol();
            protocol.SetRequiredInterface(this);

            protocol.AnalyzeMessage(Encoding.ASCII.GetBytes("R_MNG_ACK OK\r\nR_LOG_REPORT NO=10"));
            protocol.AnalyzeMessage(Encoding.ASCII.GetBytes("03 DATE=Feb/29/2024 TIME=23:59:58 LINE1=P7 LINE2=2:* LINE3=NONE ERROR=0\r\n\0\0"));
            protocol.AnalyzeMessage(Encoding.ASCII.GetBytes("R_NET_REPORT NO=2,x,300,3\r\nR_NET_END\r\n"));

            Assert.Equal(new[] { "login Success", "log 1003 2024-02-29 23:59:58 P7 2:-1 -1:-1", "net 1,2" }, received);
        }

        public void NotifyLoginResult(N8000Protocol.LoginState state) { received.Add("login " + state); }
        public void NotifyLogReport(N8000Protocol.RLogReport report)
        {
            received.Add("log " + report.No + " " + report.Date.ToString("yyyy-MM-dd HH:mm:ss") + " P" + report.Line1.Paging
                + " " + report.Line2.Equipment + ":" + report.Line2.Line + " " + report.Line3.Equipment + ":" + report.Line3.Line);
        }
        public void NotifyNetReport(ObservableCollection<bool[]> reports)
        {
            List<int> answered = new List<int>();
            for (int i = 0; i < reports[0].Length; i++)
            {
                if (reports[0][i]) { answered.Add(i); }
            }
            received.Add("net " + string.Join(",", answered));
        }
        public void NotifyLinkReport(N8000Protocol.RLinkReport report) { }
        public void NotifyLineReport(N8000Protocol.RLineReport report) { }
        public void NotifyContactReport(N8000Protocol.RContactReport report) { }
        public void NotifyCallinResult(N8000Protocol.CallinState state) { }
        public void NotifyCallinReport(N8000Protocol.LineNumber stnNumber, ObservableCollection<N8000Protocol.RCallinReport> reports) { }
        public void N8000ProtocolException(System.Exception e) { received.Add("exception " + e.Message); }
    }
}
