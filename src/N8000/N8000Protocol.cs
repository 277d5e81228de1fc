/*
 * Turns the byte stream of an N-8000-CONNECT session into typed reports, and builds the text
 * commands that are sent back. Received bytes go through DivideReceiveMessage, which cuts them
 * into CRLF-terminated lines and keeps any incomplete tail for the next call. Each line is split
 * on spaces into the shared paramBuf and dispatched by its first token to a Receive handler; the
 * handler parses name=value pairs and passes the result to the IN8000ProtocolRequired callbacks.
 * Net and call-in reports are gathered across several lines and delivered only when their closing
 * command arrives. An event-code table, relabelled by SetLanguage, answers lookups through
 * GetEventInfo.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace MaintenanceSoft.N8000
{
    // N-8000-CONNECT プロトコルで、実装されているメソッドはすべてここで宣言して実装しています。プロトコルへの受入れや送出用メソッドは、この中の一部のメソッドを public にして呼び出しています。
    public class N8000Protocol : IN8000ProtocolProvided
    {
        // N-8000-CONNECT プロトコルで使用するデータクラスのインスタンスを利用するためのインターフェイスです。呼出し側で定義したインタフェースクラスのインスタンスを、プロトコルクラスに渡して使用するするために定義しています。
        private IN8000ProtocolRequired itsN8000ProtocolRequired;

        // N-8000-CONNECT プロトコルのシステム名称です。
        public string SystemName { get; private set; }

        // N-8000-CONNECT プロトコルの初期システム名称です。
        private string initialSystemName = "";

        // N-8000-CONNECT プロトコルの取り込み用のバッファのサイズです。
        private int paramBufSize = 1024;
        
        // ネットモードの通報番号バッファのサイズです。
        private int netReportNoSize = 256;
        
        // N-8000-CONNECT プロトコルで受け取り、改行で分割したメッセージのバッファです。
        private ObservableCollection<string> receiveMessageBuffer;

        // N-8000-CONNECT プロトコルのメッセージを取り込むためのバッファです。
        private string[] paramBuf;

        // 分割できずに次回の受信まで保持しているメッセージです。
        private string suspendedMessage;

        // R_CALLIN_START 命令で受け取った端末です。
        private LineNumber stnNoRCallin;

        // R_CALLIN_REPORT 命令で受け取った通報のリストです。
        private ObservableCollection<RCallinReport> reportsRCallin;

        // R_NET_REPORT 命令で受け取った通報番号のリストです。
        private ObservableCollection<bool[]> reportsRNet;

        // N-8000-CONNECT プロトコルの終端を示す文字列です。
        private string cmdEnd = "\r\n";
        // R_MNG_REQ 命令の文字列です。
        private string cmdRMngReq = "R_MNG_REQ";
        // R_MNG_END 命令の文字列です。
        private string cmdRMngEnd = "R_MNG_END";
        // ACTIVE 命令の文字列です。
        private string cmdActive = "ACTIVE";
        // R_LOG_REQ 命令の文字列です。
        private string cmdRLogReq = "R_LOG_REQ";
        // R_LOG_END 命令の文字列です。
        private string cmdRLogEnd = "R_LOG_END";
        // R_STRM_LOG_REQ 命令の文字列です。
        private string cmdRStrmLogReq = "R_STRM_LOG_REQ";
        // R_STRM_LOG_END 命令の文字列です。
        private string cmdRStrmLogEnd = "R_STRM_LOG_END";
        // R_STRM_REQ 命令の文字列です。
        private string cmdRStrmReq = "R_STRM_REQ";
        // R_STRM_END 命令の文字列です。
        private string cmdRStrmEnd = "R_STRM_END";
        // R_LINK_REQ 命令の文字列です。
        private string cmdRLinkReq = "R_LINK_REQ";
        // R_LINK_END 命令の文字列です。
        private string cmdRLinkEnd = "R_LINK_END";
        // R_LINE_REQ 命令の文字列です。
        private string cmdRLineReq = "R_LINE_REQ";
        // R_LINE_END 命令の文字列です。
        private string cmdRLineEnd = "R_LINE_END";
        // R_NET_REQ 命令の文字列です。
        private string cmdRNetReq = "R_NET_REQ";
        // R_NET_END 命令の文字列です。
        private string cmdRNetEnd = "R_NET_END";
        // R_CONTACT_REQ 命令の文字列です。
        private string cmdRContactReq = "R_CONTACT_REQ";
        // R_CONTACT_END 命令の文字列です。
        private string cmdRContactEnd = "R_CONTACT_END";
        // R_CALLIN_REQ 命令の文字列です。
        private string cmdRCallinReq = "R_CALLIN_REQ";
        // R_CALLIN_END 命令の文字列です。
        private string cmdRCallinEnd = "R_CALLIN_END";
        // R_CURRENT_LOG 命令の文字列です。
        private string cmdRCurrentLog = "R_CURRENT_LOG";

        // 区分の文字列です（言語ファイルでセットに上書きすることがあります）。
        private string categoryExchange = "Exchange";
        /// <summary>
        /// Like categoryExchange, these labels are read twice: once by InitEventCode in the
        /// constructor, and again by SetLanguage, which may replace them and then reapply them to
        /// every event code. A change to one of these defaults therefore shows up only in entries
        /// built or relabelled after the change. SetLanguage is the only place that overwrites them
        /// at run time, and only when the language data contains the matching category key.
        /// </summary>
        private string categorySystem = "System";
        private string categoryRemote = "Remote";
        private string categoryWeb = "WEB";

        // 送信する命令を定義しています。
        public enum ReceptibleRequest
        {
            /// <summary>
            /// Each member is turned into one command string by GetMessage. Login is the only one
            /// that carries a value: the current SystemName, placed after a single space. All the
            /// others produce their bare command name followed by CRLF.
            /// </summary>
            Login,
            Logout,
            Active,
            LogReq,
            LogEnd,
            StreamLogReq,
            StreamLogEnd,
            StreamReq,
            StreamEnd,
            LinkReq,
            LinkEnd,
            LineReq,
            LineEnd,
            NetReq,
            NetEnd,
            ContactReq,
            ContactEnd,
            CallinReq,
            CallinEnd,
            /// <summary>
            /// A value outside this list makes GetMessage return an empty string, because its
            /// switch has no default case and the message starts out empty.
            /// </summary>
            CurrentLog,
        }

        // コマンドのログイン状態を定義しています。
        public enum LoginState
        {
            /// <summary>
            /// Success and SystemNameError come only from an R_MNG_ACK whose second token is
            /// exactly OK or NG, matched case-sensitively. Undefined covers any other token and
            /// also a reply with no token at all. It is still passed to NotifyLoginResult, so
            /// callers must be ready to handle it.
            /// </summary>
            Success,
            SystemNameError,
            Undefined
        }

        // N-8000-CONNECT プロトコル用の吊り込み R_LOG_REPORT 命令のクラスです。
        public class RLogReport
        {
            // 通報番号です。
            public int No { get; private set; }
            // 年月日時刻です。
            public DateTime Date { get; private set; }
            // 通報主体１です。
            public LineNumber Line1 { get; private set; }
            // 通報主体２です。
            public LineNumber Line2 { get; private set; }
            // 通報主体３です。
            public LineNumber Line3 { get; private set; }
            // 異常コードです。
            public int Error { get; private set; }

            // この通報クラスのインスタンス化と R_LOG_REPORT 命令のログ情報を格納しています。
            public RLogReport(string[] paramBuf, int paramLength)
            {
                // These defaults mark fields that the message never supplied or that failed to
                // parse: -1 for No, -255 for Error, and cleared line numbers. Date is not assigned
                // here, so it stays at the default DateTime value unless SetDate later accepts a
                // complete date and time.
                No = -1;
                Error = -255;
                Line1 = new LineNumber();
                Line2 = new LineNumber();
                Line3 = new LineNumber();

                string param = string.Empty;
                int equalIndex = 0;
                int intParam;
                // DATE and TIME may arrive in either order. Each flag records which half has been
                // read, and SetDate is called only by whichever of the two comes second. If either
                // half is missing, or has the wrong length, Date stays unset.
                bool isDateCompleted = false;
                bool isTimeCompleted = false;
                int year = -1, month = -1, day = -1;
                int hour = -1, minute = -1, second = -1;
                
                // 先頭は命令名なのでスキップして２つ目から取り込む。
                for (int cnt = 1; cnt < paramLength; cnt++)
                {
                    param = paramBuf[cnt];
                    equalIndex = param.IndexOf("=");
                    // A pair is used only when both the name and the value are non-empty. For
                    // NO=12 the equals sign is at index 2 and the length is 5, so the pair passes,
                    // while NO= and =12 are skipped. Only the first equals sign splits the pair,
                    // so a value may itself contain further equals signs. Names are compared in
                    // upper case, and a name that appears twice keeps the later value.
                    if (0 < equalIndex && equalIndex < param.Length - 1)
                    {
                        string paramName = param.Substring(0, equalIndex);
                        string paramValue = param.Substring(equalIndex + 1);
                        switch (paramName.ToUpper())
                        {
                            case "NO":
                                // NO and ERROR are set only when the value parses as a whole
                                // number; otherwise they keep -1 and -255, which lets callers tell
                                // a missing value from a real zero.
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    No = intParam;
                                }
                                break;
                            case "DATE":
                                // DATE is read by fixed positions from an 11-character value:
                                // characters 0 to 2 give the month abbreviation, 4 and 5 the day,
                                // and 7 onward the year. The separator characters at positions 3
                                // and 6 are not checked. A value of any other length is ignored,
                                // which leaves the date half missing and Date unset.
                                if (paramValue.Length == 11)
                                {
                                    month = GetMonth(paramValue.Substring(0, 3));
                                    int.TryParse(paramValue.Substring(4, 2), out day);
                                    int.TryParse(paramValue.Substring(7), out year);
                                    isDateCompleted = true;
                                    if (isTimeCompleted)
                                    {
                                        SetDate(year, month, day, hour, minute, second);
                                    }
                                }
                                break;
                            case "TIME":
                                // TIME is read the same way from an 8-character hh:mm:ss value,
                                // taking positions 0-1, 3-4 and 6-7 and ignoring the characters in
                                // between. Any other length leaves the time half missing.
                                if (paramValue.Length == 8)
                                {
                                    int.TryParse(paramValue.Substring(0, 2), out hour);
                                    int.TryParse(paramValue.Substring(3, 2), out minute);
                                    int.TryParse(paramValue.Substring(6), out second);
                                    isTimeCompleted = true;
                                    if (isDateCompleted)
                                    {
                                        SetDate(year, month, day, hour, minute, second);
                                    }
                                }
                                break;

                            case "LINE1":
                                // Each of the three subjects is parsed by LineNumber.SetValue,
                                // which clears the address first. A repeated LINE1 therefore keeps
                                // only its last value rather than a mix of both.
                                Line1.SetValue(paramValue);
                                break;
                            case "LINE2":
                                Line2.SetValue(paramValue);
                                break;
                            case "LINE3":
                                Line3.SetValue(paramValue);
                                break;

                            case "ERROR":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Error = intParam;
                                }
                                break;
                        }
                    }
                }
            }

            // 月を表す Jan、Feb、Mar、Apr、May、Jun、Jul、Aug、Sep、Oct、Nov、Dec を英数字で表記したものを、数字であらわした形式に変換するメソッドです。
            private int GetMonth(string monthString)
            {
                // Only a three-letter abbreviation can match. Case is ignored through ToUpper, so
                // jan and JAN both give 1. Any other text gives -1, which SetDate rejects, leaving
                // Date unset.
                if (monthString.Length != 3)
                {
                    return -1;
                }

                switch (monthString.ToUpper())
                {
                    case "JAN": return 1;
                    case "FEB": return 2;
                    case "MAR": return 3;
                    case "APR": return 4;
                    case "MAY": return 5;
                    case "JUN": return 6;
                    case "JUL": return 7;
                    case "AUG": return 8;
                    case "SEP": return 9;
                    case "OCT": return 10;
                    case "NOV": return 11;
                    case "DEC": return 12;

                    default: return -1;
                }
            }

            // 年月日を与えて登録するメソッドです。
            private void SetDate(int year, int month, int day, int hour, int minute, int second)
            {
                // Every part is range-checked before the DateTime constructor runs, so the
                // constructor cannot throw here. The day limit comes from DaysInMonth, so day 29
                // in February passes only in a leap year, and day 31 in April is rejected. On any
                // failed check the method returns silently and Date keeps its earlier value.
                if (year < 1)
                {
                    return;
                }
                if (month < 1 || 12 < month)
                {
                    return;
                }
                if (day < 1 || DateTime.DaysInMonth(year, month) < day)
                {
                    return;
                }

                if (hour < 0 || 23 < hour)
                {
                    return;
                }
                if (minute < 0 || 59 < minute)
                {
                    return;
                }
                if (second < 0 || 59 < second)
                {
                    return;
                }

                // Date is assigned only on this line, after all six checks have passed, so a
                // partly valid report never yields a half-built timestamp.
                Date = new DateTime(year, month, day, hour, minute, second);
            }
        }

        /// <summary>
        /// Holds one R_LINK_REPORT line: a link number, three line addresses and the link's state.
        /// It is built straight from the shared paramBuf, so it must be constructed before the next
        /// message overwrites that buffer. ReceiveRLinkReport does this at once and then hands the
        /// finished object to the caller.
        /// </summary>
        public class RLinkReport
        {
            /// <summary>
            /// Undefined is both the starting state and the result of any MODE value outside the
            /// listed words. The words are compared without regard to case.
            /// </summary>
            public enum LinkState
            {
                Idle,
                Dial,
                Call,
                Busy,
                Conversation,
                Hold,
                Paging,
                Monitor,
                BGM,
                Callin,
                Conference,
                Rec,
                Undefined
            }

            // 回線番号です。
            public int No { get; private set; }
            // 送話アドレスです。
            public LineNumber TxNo { get; private set; }
            // 受話アドレスです。
            public LineNumber RxNo { get; private set; }
            // ハンドセットアドレスです。
            public LineNumber HdNo { get; private set; }
            // ラインの状態です。
            public LinkState Mode { get; private set; }

            // この通報クラスのインスタンス化と R_LINK_REPORT 命令のログ情報を格納しています。
            public RLinkReport(string[] paramBuf, int paramLength)
            {
                // Until a valid parameter arrives, No is -1, each address is cleared and Mode is
                // Undefined. A message carrying only the command name yields exactly this state.
                No = -1;
                TxNo = new LineNumber();
                RxNo = new LineNumber();
                HdNo = new LineNumber();
                Mode = LinkState.Undefined;

                string param = string.Empty;
                int equalIndex = 0;
                int intParam;

                // 先頭は命令名なのでスキップして２つ目から取り込む。
                for (int cnt = 1; cnt < paramLength; cnt++)
                {
                    param = paramBuf[cnt];
                    equalIndex = param.IndexOf("=");
                    // This is the same name=value test as in RLogReport: both the name and the
                    // value must be non-empty, the first equals sign splits them, and a later pair
                    // with the same name overwrites the earlier one.
                    if (0 < equalIndex && equalIndex < param.Length - 1)
                    {
                        string paramName = param.Substring(0, equalIndex);
                        string paramValue = param.Substring(equalIndex + 1);
                        switch (paramName.ToUpper())
                        {
                            case "NO":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    No = intParam;
                                }
                                break;

                            case "TXNO":
                                TxNo.SetValue(paramValue);
                                break;
                            case "RXNO":
                                RxNo.SetValue(paramValue);
                                break;
                            case "HDNO":
                                HdNo.SetValue(paramValue);
                                break;

                            case "MODE":
                                // The value is upper-cased before matching, so Conversation and
                                // CONVERSATION give the same state. An unknown word resets Mode to
                                // Undefined, even if an earlier MODE pair in the same message had
                                // set a valid state.
                                switch (paramValue.ToUpper())
                                {
                                    case "IDLE":
                                        Mode = LinkState.Idle;
                                        break;
                                    case "DIAL":
                                        Mode = LinkState.Dial;
                                        break;
                                    case "CALL":
                                        Mode = LinkState.Call;
                                        break;
                                    case "BUSY":
                                        Mode = LinkState.Busy;
                                        break;
                                    case "CONVERSATION":
                                        Mode = LinkState.Conversation;
                                        break;
                                    case "HOLD":
                                        Mode = LinkState.Hold;
                                        break;
                                    case "PAGING":
                                        Mode = LinkState.Paging;
                                        break;
                                    case "MONITOR":
                                        Mode = LinkState.Monitor;
                                        break;
                                    case "BGM":
                                        Mode = LinkState.BGM;
                                        break;
                                    case "CALLIN":
                                        Mode = LinkState.Callin;
                                        break;
                                    case "CONFERENCE":
                                        Mode = LinkState.Conference;
                                        break;
                                    case "REC":
                                        Mode = LinkState.Rec;
                                        break;

                                    default:
                                        Mode = LinkState.Undefined;
                                        break;
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds one R_LINE_REPORT line describing a terminal. It carries the address and
        /// connection state (taken together from one combined NO value), the model, the answer
        /// mode, three counters and four audio levels. Fields that are not supplied keep -1, an
        /// empty string or Undefined. The three counter strings are zero-padded to a width taken
        /// from the received text.
        /// </summary>
        public class RLineReport
        {
            /// <summary>
            /// Chosen from the text after the last colon of the NO value, without regard to case.
            /// Any other text, or a NO value that fails the colon test, leaves the state Undefined.
            /// </summary>
            public enum ConnectState
            {
                OK,
                NONE,
                NG,
                Undefined
            }

            public enum IncomMode
            {
                Manual,
                Auto,
                Undefined
            }

            // 回線アドレスです。
            public LineNumber No { get; private set; }
            // 端末の状態です。
            public ConnectState State { get; private set; }
            // モデル名です。
            public string Model { get; private set; }
            // 着信応答の種類です。
            public IncomMode Incom { get; private set; }
            // 放送の回数です。
            public int Abs { get; private set; }
            // 応答がない発呼の回数です。
            public int NoAns { get; private set; }
            // ビジーの回数です。
            public int Busy { get; private set; }
            // 送話音量のレベルです。
            public int Mic { get; private set; }
            // 受話音量のレベルです。
            public int Sp { get; private set; }
            // 遠端の音声レベルです。
            public int Signal { get; private set; }
            // 近端のノイズのレベルです。
            public int Noise { get; private set; }

            /// <summary>
            /// Digit records the character count of the last ABS, NOANS or BUSY value that parsed,
            /// and all three string properties share it. For ABS=0012 it becomes 4. It stays -1
            /// when none of the three counters arrived.
            /// </summary>
            public int Digit { get; private set; }

            /// <summary>
            /// Returns Abs padded with leading zeros to the width in Digit. With Abs 7 and Digit 4
            /// the format is 0000 and the text is 0007. An Abs outside 0 to 999999, or a Digit
            /// outside 2 to 6, gives an empty string; this also covers the unset value -1.
            /// </summary>
            public string AbsString
            {
                get
                {
                    if (Abs < 0 || 999999 < Abs) { return string.Empty; }
                    string format = GetNumberFormat();
                    if (format == string.Empty) { return string.Empty; }
                    return Abs.ToString(format);
                }
            }

            /// <summary>
            /// Applies the same rule as AbsString to NoAns, using the shared Digit. Its width
            /// therefore follows whichever counter was parsed last, not the length of the NoAns
            /// text itself.
            /// </summary>
            public string NoAnsString
            {
                get
                {
                    if (NoAns < 0 || 999999 < NoAns) { return string.Empty; }
                    string format = GetNumberFormat();
                    if (format == string.Empty) { return string.Empty; }
                    return NoAns.ToString(format);
                }
            }

            /// <summary>
            /// Applies the same rule again to Busy. A message carrying ABS=12 and then BUSY=000034
            /// sets Digit to 6, so the two counters are formatted as 000012 and 000034.
            /// </summary>
            public string BusyString
            {
                get
                {
                    if (Busy < 0 || 999999 < Busy) { return string.Empty; }
                    string format = GetNumberFormat();
                    if (format == string.Empty) { return string.Empty; }
                    return Busy.ToString(format);
                }
            }

            // この通報クラスのインスタンス化と R_LINE_REPORT 命令のログ情報を格納しています。
            public RLineReport(string[] paramBuf, int paramLength)
            {
                // Every numeric field starts at -1, so callers and the string properties can tell
                // a missing or unparsable value from a real zero. Model starts empty rather than
                // null.
                No = new LineNumber();
                State = ConnectState.Undefined;
                Model = string.Empty;
                Incom = IncomMode.Undefined;
                Abs = -1;
                NoAns = -1;
                Busy = -1;
                Mic = -1;
                Sp = -1;
                Signal = -1;
                Noise = -1;
                Digit = -1;

                string param = string.Empty;
                int equalIndex = 0;
                int intParam;

                // 先頭は命令名なのでスキップして２つ目から取り込む。
                for (int cnt = 1; cnt < paramLength; cnt++)
                {
                    param = paramBuf[cnt];
                    equalIndex = param.IndexOf("=");
                    if (0 < equalIndex && equalIndex < param.Length - 1)
                    {
                        string paramName = param.Substring(0, equalIndex);
                        string paramValue = param.Substring(equalIndex + 1);
                        switch (paramName.ToUpper())
                        {
                            case "NO":
                                // The last colon separates the state from the address, so an
                                // address that itself contains a colon stays whole: 1:5:OK gives
                                // address 1:5 and state OK. At least three characters must come
                                // before that colon and at least one after it. Otherwise neither
                                // No nor State changes, and both keep their cleared values.
                                int colonIndex = paramValue.LastIndexOf(":");
                                if (2 < colonIndex && colonIndex + 1 < paramValue.Length)
                                {
                                    string stringValue = paramValue.Substring(0, colonIndex);
                                    string stringState = paramValue.Substring(colonIndex + 1);
                                    No.SetValue(stringValue);
                                    switch (stringState.ToUpper())
                                    {
                                        case "OK":
                                            State = ConnectState.OK;
                                            break;
                                        case "NONE":
                                            State = ConnectState.NONE;
                                            break;
                                        case "NG":
                                            State = ConnectState.NG;
                                            break;
                                        default:
                                            State = ConnectState.Undefined;
                                            break;
                                    }
                                }
                                break;

                            // Model is stored as received, with its case kept, because it is not
                            // matched against any list.
                            case "MODEL":
                                Model = paramValue;
                                break;

                            // Manual and Auto are matched without regard to case; any other value
                            // sets Undefined.
                            case "INCOM":
                                switch (paramValue.ToUpper())
                                {
                                    case "MANUAL":
                                        Incom = IncomMode.Manual;
                                        break;
                                    case "AUTO":
                                        Incom = IncomMode.Auto;
                                        break;
                                    default:
                                        Incom = IncomMode.Undefined;
                                        break;
                                }
                                break;

                            case "ABS":
                                // Abs, NoAns and Busy each also overwrite Digit with the raw text
                                // length, leading zeros included. The order of these three pairs
                                // in the message therefore decides the display width used by all
                                // three string properties.
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Abs = intParam;
                                    Digit = paramValue.Length;
                                }
                                break;

                            case "NOANS":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    NoAns = intParam;
                                    Digit = paramValue.Length;
                                }
                                break;

                            case "BUSY":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Busy = intParam;
                                    Digit = paramValue.Length;
                                }
                                break;

                            // The four audio levels are stored exactly as parsed, with no range
                            // applied. A value that fails to parse leaves the field at -1.
                            case "MIC":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Mic = intParam;
                                }
                                break;
                            case "SP":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Sp = intParam;
                                }
                                break;
                            case "SIGNAL":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Signal = intParam;
                                }
                                break;
                            case "NOISE":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Noise = intParam;
                                }
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a format string of Digit zeros for the three counter properties, for example
            /// 000 when Digit is 3. A Digit below 2 or above 6, including the unset -1, returns an
            /// empty string, and the properties then return empty text too.
            /// </summary>
            private string GetNumberFormat()
            {
                if (Digit < 2 || 6 < Digit) { return string.Empty; }
                string format = string.Empty;
                for (int cnt = 0; cnt < Digit; cnt ++)
                {
                    format += "0";
                }
                return format;
            }
        }

        /// <summary>
        /// Holds one R_CONTACT_REPORT line: a channel number, whether the contact is an input or an
        /// output, and whether it is on or off. Missing or unknown values stay -1 or Undefined.
        /// </summary>
        public class RContactReport
        {
            /// <summary>
            /// Set from TYPE, compared in upper case: IN or OUT, and anything else gives Undefined.
            /// </summary>
            public enum IO
            {
                In,
                Out,
                Undefined
            }

            /// <summary>
            /// Set from STATUS in the same way: ON or OFF, and anything else gives Undefined.
            /// </summary>
            public enum ContactState
            {
                On,
                Off,
                Undefined
            }

            // チャンネル番号を保持します。
            public int Ch { get; private set; }
            // 接点の種類を保持します。
            public IO Type { get; private set; }
            // 接点の状態を保持します。
            public ContactState Status { get; private set; }

            /// <summary>
            /// Uses the same name=value scan as the other report classes. It starts at index 1 of
            /// paramBuf and reads only up to paramLength, so tokens left over from a longer earlier
            /// message are never seen.
            /// </summary>
            public RContactReport(string[] paramBuf, int paramLength)
            {
                Ch = -1;
                Type = IO.Undefined;
                Status = ContactState.Undefined;

                string param = string.Empty;
                int equalIndex = 0;
                int intParam;

                // 先頭は命令名なのでスキップして２つ目から取り込む。
                for (int cnt = 1; cnt < paramLength; cnt++)
                {
                    param = paramBuf[cnt];
                    equalIndex = param.IndexOf("=");
                    if (0 < equalIndex && equalIndex < param.Length - 1)
                    {
                        string paramName = param.Substring(0, equalIndex);
                        string paramValue = param.Substring(equalIndex + 1);
                        switch (paramName.ToUpper())
                        {
                            case "CH":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Ch = intParam;
                                }
                                break;

                            case "TYPE":
                                switch (paramValue.ToUpper())
                                {
                                    case "IN": Type = IO.In; break;
                                    case "OUT": Type = IO.Out; break;
                                    default: Type = IO.Undefined; break;
                                }
                                break;

                            case "STATUS":
                                switch (paramValue.ToUpper())
                                {
                                    case "ON": Status = ContactState.On; break;
                                    case "OFF": Status = ContactState.Off; break;
                                    default: Status = ContactState.Undefined; break;
                                }
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The result of an R_CALLIN_ACK. An exact OK gives Enable, an exact NG gives Disable, and
        /// any other or missing token gives Undefined, which is still reported to the caller.
        /// </summary>
        public enum CallinState
        {
            Enable,
            Disable,
            Undefined
        }

        /// <summary>
        /// Holds one R_CALLIN_REPORT line. Instances are not handed out one at a time:
        /// ReceiveRCallinReport adds each to reportsRCallin, and the whole list goes to the caller
        /// when R_CALLIN_STOP arrives.
        /// </summary>
        public class RCallinReport
        {
            public enum PriorityState
            {
                Call1,
                Call2,
                Call3,
                Call4,
                AudioTrigger,
                COCall,
                EmergencyCall,
                Undefined
            }

            // ID番号です。
            public int No { get; private set; }
            // 端末です。
            public LineNumber StnNo { get; private set; }
            // 優先順位です。
            public int Priority { get; private set; }
            // 優先機能転別名 です。
            public PriorityState State
            {
                get
                {
                    // Maps the numeric Priority to a named level through a fixed table. The
                    // numbers 0, 1, 3, 4, 10, 15 and 20 each have a name; every other number, the
                    // unset -1 included, reads as Undefined. The mapping is worked out on each
                    // read, so State always matches the current Priority.
                    switch (Priority)
                    {
                        case 0: return PriorityState.Call1;
                        case 1: return PriorityState.Call2;
                        case 3: return PriorityState.Call3;
                        case 4: return PriorityState.Call4;
                        case 10: return PriorityState.AudioTrigger;
                        case 15: return PriorityState.COCall;
                        case 20: return PriorityState.EmergencyCall;
                        default: return PriorityState.Undefined;
                    }
                }
            }

            /// <summary>
            /// No and Priority start at -1 and StnNo starts cleared. A PRIORITY value that fails to
            /// parse leaves -1, and so State reads as Undefined.
            /// </summary>
            public RCallinReport(string[] paramBuf, int paramLength)
            {
                No = -1;
                StnNo = new LineNumber();
                Priority = -1;

                string param = string.Empty;
                int equalIndex = 0;
                int intParam;

                // 先頭は命令名なのでスキップして２つ目から取り込む。
                for (int cnt = 1; cnt < paramLength; cnt++)
                {
                    param = paramBuf[cnt];
                    equalIndex = param.IndexOf("=");
                    if (0 < equalIndex && equalIndex < param.Length - 1)
                    {
                        string paramName = param.Substring(0, equalIndex);
                        string paramValue = param.Substring(equalIndex + 1);
                        switch (paramName.ToUpper())
                        {
                            case "NO":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    No = intParam;
                                }
                                break;
                            case "STNNO":
                                StnNo.SetValue(paramValue);
                                break;
                            case "PRIORITY":
                                if (int.TryParse(paramValue, out intParam))
                                {
                                    Priority = intParam;
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The parsed form of a line address. SetValue recognises three shapes: equipment:line such
        /// as 3:15, a P prefix with a paging number such as P12, and NONE. Any other text without a
        /// colon is kept whole in IPAddress. Fields that the matched shape does not set stay at -1
        /// or empty.
        /// </summary>
        public class LineNumber
        {
            // Equipment
            public int Equipment { get; private set; }
            // Line
            public int Line { get; private set; }
            // Paging
            public int Paging { get; private set; }

            // IP アドレス The IP address of the LINE-M. Only valid when M(x) is specified for Line.
            public string IPAddress { get; private set; }

            // クラスのインスタンスです。
            public LineNumber()
            {
                // A new instance goes through Clear, so it starts with the same markers as an
                // address that has just been reset.
                Clear();
            }

            // アドレス変数に値を格納します。
            public void SetValue(string value)
            {
                // Clear runs first, so values from an earlier call never mix with the new shape.
                // An empty string therefore leaves the address fully cleared.
                Clear();
                if (value.Length > 0)
                {
                    // 「:」が無い場合は、P、M、無しか調べます。
                    int colonIndex = value.IndexOf(":");
                    if (colonIndex < 0)
                    {
                        // プリフィックスの Pの場合はページング番号として解析します。
                        if (value.ToUpper().StartsWith("P") && value.Length > 1)
                        {
                            int intParam;
                            // For P12, the text after the prefix, 12, becomes Paging. If it does
                            // not parse, as with PX, Paging stays -1 and nothing else is set,
                            // because this branch never reaches the IPAddress assignment. A lone P
                            // is too short for this branch and ends up in IPAddress instead.
                            if (int.TryParse(value.Substring(1), out intParam))
                            {
                                Paging = intParam;
                            }
                        }
                        else
                        {
                            // NONE だった場合
                            if (value.ToUpper() == "NONE")
                            {
                                // NONE, in any case, leaves every field cleared, so it reads the
                                // same as an empty value.
                                return;
                            }

                            // 以上を満たさない場合は IPアドレスとして解析します。
                            IPAddress = value;
                        }
                    }
                    // 「：」がある場合は分解して解析します。
                    else
                    {
                        // The split uses the first colon and needs at least one character after
                        // it. For 3:15, Equipment is 3 and Line is 15. Each half is parsed on its
                        // own, so 3:M1 sets Equipment to 3 and leaves Line at -1. A value that
                        // ends in a colon sets nothing.
                        if (value.Length > colonIndex + 1)
                        {
                            int intParam;

                            // N-8000-Web システムの装置番号を解析します。
                            if (int.TryParse(value.Substring(0, colonIndex), out intParam))
                            {
                                Equipment = intParam;
                            }
                            // 回線番号を解析します。
                            if (int.TryParse(value.Substring(colonIndex + 1), out intParam))
                            {
                                Line = intParam;
                            }
                        }
                    }
                }
            }

            // 値をクリアします。
            public void Clear()
            {
                // -1 and an empty string are the not-set markers that the report classes start
                // from and test against.
                Equipment = -1;
                Line = -1;
                Paging = -1;
                IPAddress = string.Empty;
            }
        }

        // イベントコードを格納しているクラスです。
        public class EventCode
        {
            //コードの番号です。
            public int No { get; private set; }
            //コードの区分です。
            public string Category { get; private set; }
            //コードの内容です。
            public string Contents { get; private set; }

            // コードを格納するクラスのインスタンスを生成します。
            public EventCode(int no, string category, string contents)
            {
                // The constructor goes through the two setters. A null contents argument becomes
                // an empty string, while a null category is stored as null.
                No = no;
                SetCategory(category);
                SetContents(contents);
            }

            // 内容を格納するメソッドです。
            public void SetContents(string contents)
            {
                // Contents is only ever assigned here, and a null argument becomes an empty
                // string, so the property is never null.
                Contents = string.Empty;
                if (contents != null)
                {
                    Contents = contents;
                }
            }

            // 区分を格納するメソッドです。
            public void SetCategory(string category)
            {
                // Category takes the argument exactly as given, null included. SetLanguage calls
                // this for every entry to apply the current labels.
                Category = category;
                if (category != null)
                {
                    Category = category;
                }
            }
        }

        // N-8000-Web システムのイベントコードのリストです。
        private ObservableCollection<EventCode> eventCodeList;

        // N-8000-Web システムのイベントコードを初期化しています。
        private void InitEventCode()
        {
            // The list is cleared first, so calling this again rebuilds the table instead of
            // adding a second copy of each code.
            eventCodeList.Clear();

            string category = string.Empty;
            // The loop makes one entry for every integer from C1000EVE up to C5000WEB, not only
            // for the codes named in the switch below. An integer with no case keeps empty
            // Contents, so GetEventInfo still finds it, but it has no text.
            for (int code = (int)LOG.C1000EVE; code <= (int)LOG.C5000WEB; code ++)
            {
                // The category changes only when the counter equals C1000EVE, C2000SYS, C4000REM
                // or C5000WEB exactly. Every code in between inherits the label of the last
                // boundary passed. SetLanguage later reapplies the same split using less-than
                // tests.
                if (code == (int)LOG.C1000EVE)
                {
                    category = categoryExchange;
                }
                else if(code == (int)LOG.C2000SYS)
                {
                    category = categorySystem;
                }
                else if (code == (int)LOG.C4000REM)
                {
                    category = categoryRemote;
                }
                else if (code == (int)LOG.C5000WEB)
                {
                    category = categoryWeb;
                }

                // Each entry is created with the current category and empty contents; the switch
                // then fills in the default text.
                EventCode ec = new EventCode(code, category, string.Empty);
                switch (code)
                {
                    case (int)LOG.C1000EVE:
                        // These English texts are defaults. SetLanguage replaces the text of code
                        // n when the language data holds the key n plus 100000.
                        ec.SetContents("Speech path connection");
                        break;
                    case (int)LOG.C1001EVE:
                        ec.SetContents("Calling start");
                        break;
                    case (int)LOG.C1002EVE:
                        ec.SetContents("Busy start");
                        break;
                    case (int)LOG.C1003EVE:
                        ec.SetContents("Conversation start");
                        break;
                    case (int)LOG.C1004EVE:
                        ec.SetContents("Call hold");
                        break;
                    case (int)LOG.C1005EVE:
                        ec.SetContents("Paging start");
                        break;
                    case (int)LOG.C1006EVE:
                        ec.SetContents("Call forwarding");
                        break;
                    case (int)LOG.C1007EVE:
                        ec.SetContents("Absence transfer");
                        break;
                    case (int)LOG.C1008EVE:
                        ec.SetContents("Group hunting");
                        break;
                    case (int)LOG.C1009EVE:
                        ec.SetContents("Audio monitoring");
                        break;
                    case (int)LOG.C1010EVE:
                        ec.SetContents("Line connection");
                        break;
                    case (int)LOG.C1011EVE:
                        ec.SetContents("Howler tone");
                        break;
                    case (int)LOG.C1020EVE:
                        ec.SetContents("Call forwarding programming");
                        break;
                    case (int)LOG.C1021EVE:
                        ec.SetContents("Absence transfer programming");
                        break;
                    case (int)LOG.C1022EVE:
                        ec.SetContents("Group hunting programming");
                        break;
                    case (int)LOG.C1023EVE:
                        ec.SetContents("Time-based call forwarding programming");
                        break;
                    case (int)LOG.C1024EVE:
                        ec.SetContents("Call forwarding erasure");
                        break;
                    case (int)LOG.C1025EVE:
                        ec.SetContents("Absence transfer erasure");
                        break;
                    case (int)LOG.C1026EVE:
                        ec.SetContents("Group hunting erasure");
                        break;
                    case (int)LOG.C1027EVE:
                        ec.SetContents("Time-based call forwarding erasure");
                        break;
                    case (int)LOG.C1030EVE:
                        ec.SetContents("Conversation end");
                        break;
                    case (int)LOG.C1031EVE:
                        ec.SetContents("Paging end");
                        break;
                    case (int)LOG.C1032EVE:
                        ec.SetContents("Speech path disconnection");
                        break;
                    case (int)LOG.C1033EVE:
                        ec.SetContents("Disconnection by timeout");
                        break;
                    case (int)LOG.C1034EVE:
                        ec.SetContents("Line disconnection");
                        break;
                    case (int)LOG.C1035EVE:
                        ec.SetContents("Monitoring end");
                        break;
                    case (int)LOG.C1036EVE:
                        ec.SetContents("Disconnection by network failure");
                        break;
                    case (int)LOG.C1037EVE:
                        ec.SetContents("Disconnection by line failure");
                        break;
                    case (int)LOG.C1038EVE:
                        ec.SetContents("Disconnection by priority call");
                        break;
                    case (int)LOG.C1040EVE:
                        ec.SetContents("Wrong number dialing error");
                        break;
                    case (int)LOG.C1041EVE:
                        ec.SetContents("Called party disconnected");
                        break;
                    case (int)LOG.C1042EVE:
                        ec.SetContents("Incomplete dialing error");
                        break;
                    case (int)LOG.C1043EVE:
                        ec.SetContents("Disabled function dialing error");
                        break;
                    case (int)LOG.C1044EVE:
                        ec.SetContents("Group blocking error");
                        break;
                    case (int)LOG.C1045EVE:
                        ec.SetContents("Paging error");
                        break;
                    case (int)LOG.C1046EVE:
                        ec.SetContents("Unicast paging error");
                        break;
                    case (int)LOG.C1047EVE:
                        ec.SetContents("Misc. operation error");
                        break;
                    case (int)LOG.C1048EVE:
                        ec.SetContents("BGM error");
                        break;
                    case (int)LOG.C1049EVE:
                        ec.SetContents("Line error");
                        break;
                    case (int)LOG.C1050EVE:
                        ec.SetContents("Link busy");
                        break;
                    case (int)LOG.C1051EVE:
                        ec.SetContents("Called party busy");
                        break;
                    case (int)LOG.C1052EVE:
                        ec.SetContents("Paging zone busy");
                        break;
                    case (int)LOG.C1053EVE:
                        ec.SetContents("Paging link busy");
                        break;
                    case (int)LOG.C1054EVE:
                        ec.SetContents("Network busy");
                        break;
                    case (int)LOG.C1055EVE:
                        ec.SetContents("Remote contact busy");
                        break;
                    case (int)LOG.C1056EVE:
                        ec.SetContents("Remote contact not in use");
                        break;
                    case (int)LOG.C1057EVE:
                        ec.SetContents("Remote contact not in use");
                        break;
                    case (int)LOG.C1070EVE:
                        ec.SetContents("Remote contact one shot");
                        break;
                    case (int)LOG.C1071EVE:
                        ec.SetContents("Remote contact ON");
                        break;
                    case (int)LOG.C1072EVE:
                        ec.SetContents("Remote contact OFF");
                        break;
                    case (int)LOG.C1073EVE:
                        ec.SetContents("Contact Bridge ON");
                        break;
                    case (int)LOG.C1074EVE:
                        ec.SetContents("Contact Bridge OFF");
                        break;
                    case (int)LOG.C1075EVE:
                        ec.SetContents("Remote contact one shot");
                        break;
                    case (int)LOG.C1076EVE:
                        ec.SetContents("Remote contact ON");
                        break;
                    case (int)LOG.C1077EVE:
                        ec.SetContents("Remote contact OFF");
                        break;
                    case (int)LOG.C1078EVE:
                        ec.SetContents("Paging busy input ON");
                        break;
                    case (int)LOG.C1079EVE:
                        ec.SetContents("Paging busy input OFF");
                        break;
                    case (int)LOG.C1080EVE:
                        ec.SetContents("Remote dial control");
                        break;
                    case (int)LOG.C1081EVE:
                        ec.SetContents("External input paging start");
                        break;
                    case (int)LOG.C1082EVE:
                        ec.SetContents("External input paging end");
                        break;
                    case (int)LOG.C1090EVE:
                        ec.SetContents("Emergency message start");
                        break;
                    case (int)LOG.C1091EVE:
                        ec.SetContents("Emergency message end");
                        break;
                    case (int)LOG.C1092EVE:
                        ec.SetContents("Emergency message replay");
                        break;
                    case (int)LOG.C1093EVE:
                        ec.SetContents("Emergency message operation error");
                        break;
                    case (int)LOG.C1094EVE:
                        ec.SetContents("Emergency message busy");
                        break;
                    case (int)LOG.C1095EVE:
                        ec.SetContents("Conference start");
                        break;
                    case (int)LOG.C1096EVE:
                        ec.SetContents("Conference end");
                        break;
                    case (int)LOG.C1097EVE:
                        ec.SetContents("Recording start");
                        break;
                    case (int)LOG.C1098EVE:
                        ec.SetContents("Recording stop");
                        break;
                    case (int)LOG.C1099EVE:
                        ec.SetContents("Audio trigger start");
                        break;
                    case (int)LOG.C1100EVE:
                        ec.SetContents("Audio trigger stop");
                        break;
                    case (int)LOG.C1101EVE:
                        ec.SetContents("Audio trigger detect");
                        break;
                    case (int)LOG.C1102EVE:
                        ec.SetContents("Call in");
                        break;
                    case (int)LOG.C1103EVE:
                        ec.SetContents("Emergency call-in");
                        break;
                    case (int)LOG.C1104EVE:
                        ec.SetContents("C/O call-in");
                        break;
                    case (int)LOG.C1105EVE:
                        ec.SetContents("Audio Trigger call-in");
                        break;
                    case (int)LOG.C1106EVE:
                        ec.SetContents("Emergency paging start");
                        break;
                    case (int)LOG.C1107EVE:
                        ec.SetContents("Emergency paging stop");
                        break;
                    case (int)LOG.C1110EVE:
                        ec.SetContents("Start Time Signal");
                        break;
                    case (int)LOG.C1111EVE:
                        ec.SetContents("Stop Time Signal");
                        break;
                    case (int)LOG.C1112EVE:
                        ec.SetContents("Refresh schedule");
                        break;
                    case (int)LOG.C1113EVE:
                        ec.SetContents("Time Signal Remote Control Start");
                        break;
                    case (int)LOG.C1114EVE:
                        ec.SetContents("Time Signal Remote Control End");
                        break;
                    case (int)LOG.C1115EVE:
                        ec.SetContents("Time Signal Halt");
                        break;
                    case (int)LOG.C1116EVE:
                        ec.SetContents("Time Signal Manual Start Requirement");
                        break;
                    case (int)LOG.C1117EVE:
                        ec.SetContents("Schedule Change Requirement");
                        break;
                    case (int)LOG.C1118EVE:
                        ec.SetContents("Schedule Halt Requirement");
                        break;
                    case (int)LOG.C1119EVE:
                        ec.SetContents("Schedule Confirmation Requirement");
                        break;
                    case (int)LOG.C1120EVE:
                        ec.SetContents("Time Signal Exclusion Requirement");
                        break;
                    case (int)LOG.C1121EVE:
                        ec.SetContents("Time Signal Recovery Requirement");
                        break;
                    case (int)LOG.C1122EVE:
                        ec.SetContents("Time Signal Remote Control Success");
                        break;
                    case (int)LOG.C1123EVE:
                        ec.SetContents("Time Signal Remote Control Failure");
                        break;
                    case (int)LOG.C1124EVE:
                        ec.SetContents("Start Time Signal Failure");
                        break;

                    case (int)LOG.C1130EVE:
                        ec.SetContents("C/O Connection Start");
                        break;
                    case (int)LOG.C1131EVE:
                        ec.SetContents("C/O Connection Failure");
                        break;
                    case (int)LOG.C1132EVE:
                        ec.SetContents("C/O Connection Time Out");
                        break;
                    case (int)LOG.C1133EVE:
                        ec.SetContents("C/O Connection End");
                        break;
                    case (int)LOG.C1134EVE:
                        ec.SetContents("C/O Busy Tone Detect");
                        break;
                    case (int)LOG.C1135EVE:
                        ec.SetContents("C/O Terminating Detect");
                        break;
                    case (int)LOG.C1136EVE:
                        ec.SetContents("C/O Line Abnormal");
                        break;

                    // The warning and system-information codes here receive their text in the same
                    // way. Their category depends only on where their numbers fall against the
                    // four boundary codes, not on their names.
                    case (int)LOG.C1500WRN:
                        ec.SetContents("Connection timeout");
                        break;
                    case (int)LOG.C1501WRN:
                        ec.SetContents("Disconnection");
                        break;
                    case (int)LOG.C1502WRN:
                        ec.SetContents("Connection error");
                        break;
                    case (int)LOG.C1503WRN:
                        ec.SetContents("System name error");
                        break;
                    case (int)LOG.C1504WRN:
                        ec.SetContents("Invalid command received");
                        break;
                    case (int)LOG.C1505WRN:
                        ec.SetContents("Command receiving Timeout");
                        break;
                    case (int)LOG.C1506WRN:
                        ec.SetContents("Command receiving Error");
                        break;
                    case (int)LOG.C1507WRN:
                        ec.SetContents("Availability verification timeout");
                        break;
                    case (int)LOG.C1508WRN:
                        ec.SetContents("Communication status error");
                        break;
                    case (int)LOG.C1509WRN:
                        ec.SetContents("Voice receiving buffer empty");
                        break;
                    case (int)LOG.C1510WRN:
                        ec.SetContents("Voice receiving buffer full");
                        break;
                    case (int)LOG.C1511WRN:
                        ec.SetContents("Voice receiving buffer illegal");
                        break;
                    case (int)LOG.C1512WRN:
                        ec.SetContents("Input audio error");
                        break;
                    case (int)LOG.C1519WRN:
                        ec.SetContents("Buffer control");
                        break;

                    case (int)LOG.C2000SYS:
                        ec.SetContents("System start");
                        break;
                    case (int)LOG.C2001SYS:
                        ec.SetContents("Maintenance mode start");
                        break;
                    case (int)LOG.C2002SYS:
                        ec.SetContents("Factory inspection mode start");
                        break;
                    case (int)LOG.C2003SYS:
                        ec.SetContents("Firmware update start");
                        break;
                    case (int)LOG.C2004SYS:
                        ec.SetContents("Setting update start");
                        break;
                    case (int)LOG.C2005SYS:
                        ec.SetContents("Delete-all start");
                        break;
                    case (int)LOG.C2006SYS:
                        ec.SetContents("Fan failure");
                        break;
                    case (int)LOG.C2007SYS:
                        ec.SetContents("Fan restored");
                        break;
                    case (int)LOG.C2008SYS:
                        ec.SetContents("Master clock mode");
                        break;
                    case (int)LOG.C2009SYS:
                        ec.SetContents("Slave clock mode");
                        break;
                    case (int)LOG.C2010SYS:
                        ec.SetContents("Master clock change");
                        break;
                    case (int)LOG.C2011SYS:
                        ec.SetContents("Restart");
                        break;
                    case (int)LOG.C2012SYS:
                        ec.SetContents("Exception occurred");
                        break;
                    case (int)LOG.C2013SYS:
                        ec.SetContents("Clock Adjust Contact ON");
                        break;
                    case (int)LOG.C2014SYS:
                        ec.SetContents("Clock Adjust Complete");
                        break;
                    case (int)LOG.C2015SYS:
                        ec.SetContents("Clock Revision Complete");
                        break;
                    case (int)LOG.C2016SYS:
                        ec.SetContents("Summer Time(DST) Start");
                        break;
                    case (int)LOG.C2017SYS:
                        ec.SetContents("Summer Time(DST) End");
                        break;
                    case (int)LOG.C2018SYS:
                        ec.SetContents("Get Master Clock");
                        break;
                    case (int)LOG.C2019SYS:
                        ec.SetContents("Summer Time(DST) Setting Error");
                        break;
                    case (int)LOG.C2020SYS:
                        ec.SetContents("Clock Adjust Start");
                        break;
                    case (int)LOG.C2021SYS:
                        ec.SetContents("Recover setting");
                        break;

                    case (int)LOG.C2500WRN:
                        ec.SetContents("Clock receiving timeout");
                        break;
                    case (int)LOG.C2501WRN:
                        ec.SetContents("Clock receiving error");
                        break;
                    case (int)LOG.C2502WRN:
                        ec.SetContents("Multiple clock masters");
                        break;
                    case (int)LOG.C2503WRN:
                        ec.SetContents("Clock transmission timeout");
                        break;
                    case (int)LOG.C2504WRN:
                        ec.SetContents("Clock transmission error");
                        break;

                    case (int)LOG.C3000SYSINF:
                        ec.SetContents("Remote contact one shot");
                        break;
                    case (int)LOG.C3001SYSINF:
                        ec.SetContents("Remote contact ON");
                        break;
                    case (int)LOG.C3002SYSINF:
                        ec.SetContents("Remote contact OFF");
                        break;
                    case (int)LOG.C3003SYSINF:
                        ec.SetContents("Remote contact ON");
                        break;
                    case (int)LOG.C3004SYSINF:
                        ec.SetContents("Remote contact OFF");
                        break;
                    case (int)LOG.C3005SYSINF:
                        ec.SetContents("Remote contact ON");
                        break;
                    case (int)LOG.C3006SYSINF:
                        ec.SetContents("Remote contact OFF");
                        break;
                    case (int)LOG.C3007SYSINF:
                        ec.SetContents("Paging busy input ON");
                        break;
                    case (int)LOG.C3008SYSINF:
                        ec.SetContents("Paging busy input OFF");
                        break;
                    case (int)LOG.C3009SYSINF:
                        ec.SetContents("Direct select start");
                        break;
                    case (int)LOG.C3010SYSINF:
                        ec.SetContents("Direct select end");
                        break;
                    case (int)LOG.C3011SYSINF:
                        ec.SetContents("Direct select input ON");
                        break;
                    case (int)LOG.C3012SYSINF:
                        ec.SetContents("Direct select input OFF");
                        break;
                    case (int)LOG.C3013SYSINF:
                        ec.SetContents("Direct select output ON");
                        break;
                    case (int)LOG.C3014SYSINF:
                        ec.SetContents("Direct select output OFF");
                        break;
                    case (int)LOG.C3015SYSINF:
                        ec.SetContents("Contact input ON");
                        break;
                    case (int)LOG.C3016SYSINF:
                        ec.SetContents("Contact input OFF");
                        break;

                    case (int)LOG.C3500WRN:
                        ec.SetContents("Connection timeout");
                        break;
                    case (int)LOG.C3501WRN:
                        ec.SetContents("Disconnection");
                        break;
                    case (int)LOG.C3502WRN:
                        ec.SetContents("Connection error");
                        break;
                    case (int)LOG.C3503WRN:
                        ec.SetContents("System name error");
                        break;
                    case (int)LOG.C3504WRN:
                        ec.SetContents("Invalid command received");
                        break;
                    case (int)LOG.C3505WRN:
                        ec.SetContents("Command receiving Timeout");
                        break;
                    case (int)LOG.C3506WRN:
                        ec.SetContents("Command receiving Error");
                        break;
                    case (int)LOG.C3507WRN:
                        ec.SetContents("Availability verification timeout");
                        break;
                    case (int)LOG.C3508WRN:
                        ec.SetContents("Remote contact busy");
                        break;
                    case (int)LOG.C3509WRN:
                        ec.SetContents("Remote contact unused");
                        break;

                    case (int)LOG.C4000REM:
                        ec.SetContents("Remote control start");
                        break;
                    case (int)LOG.C4001REM:
                        ec.SetContents("Remote control end");
                        break;
                    case (int)LOG.C4002REM:
                        ec.SetContents("Remote dialing");
                        break;
                    case (int)LOG.C4003REM:
                        ec.SetContents("Contact control one shot");
                        break;
                    case (int)LOG.C4004REM:
                        ec.SetContents("Contact control ON");
                        break;
                    case (int)LOG.C4005REM:
                        ec.SetContents("Contact control OFF");
                        break;
                    case (int)LOG.C4006REM:
                        ec.SetContents("Contact control busy");
                        break;
                    case (int)LOG.C4007REM:
                        ec.SetContents("Line control");
                        break;

                    case (int)LOG.C4500WRN:
                        ec.SetContents("Connection error");
                        break;
                    case (int)LOG.C4501WRN:
                        ec.SetContents("System name error");
                        break;
                    case (int)LOG.C4502WRN:
                        ec.SetContents("Invalid command received");
                        break;
                    case (int)LOG.C4503WRN:
                        ec.SetContents("Command receiving Timeout");
                        break;
                    case (int)LOG.C4504WRN:
                        ec.SetContents("Command receiving Error");
                        break;
                    case (int)LOG.C4505WRN:
                        ec.SetContents("Availability verification timeout");
                        break;

                    // C5000WEB is both the last code the loop generates and the Web boundary, so
                    // the Web category ends up holding only this one entry.
                    case (int)LOG.C5000WEB:
                        ec.SetContents("WEB access");
                        break;
                }
                // Entries are appended in ascending code order. Each loop value is used once, so
                // every code appears in the table exactly once.
                eventCodeList.Add(ec);
            }
        }

        /// <summary>
        /// Sets up the buffers and the event table. The required interface stays null until
        /// SetRequiredInterface is called, so an exception here reaches CatchException with no one
        /// to notify. Messages received before that call are still parsed, but nothing is
        /// delivered.
        /// </summary>
        public N8000Protocol()
        {
            try
            {
                itsN8000ProtocolRequired = null;
                SystemName = initialSystemName;

                receiveMessageBuffer = new ObservableCollection<string>();
                // paramBuf is allocated once with paramBufSize slots and reused for every message.
                // AnalyzeMessage stops filling it at that size, and the report handlers read it
                // only up to the token count they are given.
                paramBuf = new string[paramBufSize];
                // An empty suspendedMessage means no partial line is waiting; DivideReceiveMessage
                // tests its length before prepending it.
                suspendedMessage = string.Empty;
                stnNoRCallin = new LineNumber();
                reportsRCallin = new ObservableCollection<RCallinReport>();
                reportsRNet = new ObservableCollection<bool[]>();
                eventCodeList = new ObservableCollection<EventCode>();

                // The table is built with the default English categories and texts. SetLanguage
                // must be called afterwards to relabel it.
                InitEventCode();
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // 受信メッセージをパースして、呼出し側に引き渡すデータを作成します。

        // 受信したバイトデータから、分割して文字列データにします。
        private void DivideReceiveMessage(byte[] receiveData)
        {
            try
            {
                // 後ろの\0を削除して送信します。これを行わないとイベントコード対照表を受信したときに、
                // \0が滞留します。
                int receiveLength = receiveData.Length;
                // Scans back from the end to the last non-zero byte. For the bytes A B CR LF 0 0
                // the length becomes 4, so only the trailing zero padding is dropped, while zeros
                // in the middle are kept.
                for (int i = receiveData.Length; i > 0; i--)
                {
                    if (receiveData[i - 1] != 0)
                    {
                        receiveLength = i;
                        break;
                    }
                }
                byte[] dropReceiveData = new byte[receiveLength];
                for (int i = 0; i < receiveLength; i++)
                {
                    dropReceiveData[i] = receiveData[i];
                }

                // ACSII データから文字列へ変換し、改行文字で分割します。
                string receiveString = Encoding.ASCII.GetString(dropReceiveData);
                // 前回_の受信で残っていた文字列に追加します。
                if (suspendedMessage.Length > 0)
                {
                    // Text left over from the previous call is put in front, so a command split
                    // across two reads is rejoined before the search for line ends. This also
                    // covers a CR and an LF that arrive in separate reads. Bytes above 127 are
                    // decoded by the ASCII encoding as question marks.
                    receiveString = suspendedMessage + receiveString;
                }
                int divideIndex;
                // Each CRLF ends one message. For A CR LF B CR LF C, the loop adds A and B to
                // receiveMessageBuffer and leaves C. An empty line between two CRLFs adds nothing.
                while ((divideIndex = receiveString.IndexOf(cmdEnd)) > -1)
                {
                    if (divideIndex > 0)
                    {
                        receiveMessageBuffer.Add(receiveString.Substring(0, divideIndex));
                    }
                    if (receiveString.Length > divideIndex + cmdEnd.Length)
                    {
                        receiveString = receiveString.Substring(divideIndex + cmdEnd.Length); // \r\n文字が2つ分
                    }
                    else
                    {
                        receiveString = string.Empty;
                    }
                }
                // 分割できなかったデータを保持して、次回の受信時に使用します。
                if (receiveString.Length > 0)
                {
                    // The unterminated tail waits in suspendedMessage for the next call. When the
                    // data ended exactly on a CRLF it is reset to empty, so nothing stale is
                    // prepended later.
                    suspendedMessage = receiveString;
                }
                else
                {
                    suspendedMessage = string.Empty;
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_MNG_ACK 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRMngAck(int paramLength)
        {
            try
            {
                // A paramLength of 1 means the reply had no status token, so the state stays
                // Undefined. The second token is compared case-sensitively, so only OK and NG are
                // recognised. Whatever the result, it is passed to NotifyLoginResult whenever an
                // interface is set.
                LoginState state = LoginState.Undefined;
                if (paramLength > 1)
                {
                    switch (paramBuf[1])
                    {
                        case "OK":
                            state = LoginState.Success;
                            break;
                        case "NG":
                            state = LoginState.SystemNameError;
                            break;
                        default:
                            break;
                    }
                }
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyLoginResult(state);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_LOG_REPORT 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRLogReport(int paramLength)
        {
            try
            {
                // The report reads paramBuf while it is being constructed, so it is complete
                // before the next message reuses the buffer. It is then handed to NotifyLogReport
                // and not kept here.
                RLogReport rlog = new RLogReport(paramBuf, paramLength);
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyLogReport(rlog);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_STRM_LOG_REPORT 命令を受け取ります（処理は行いません）。
        private void ReceiveRStrmLogReport(int paramLength)
        {
        }

        // R_STRM_REPORT 命令を受け取ります（処理は行いません）。
        private void ReceiveRStrmReport(int paramLength)
        {
        }

        // R_LINK_REPORT 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRLinkReport(int paramLength)
        {
            try
            {
                // Follows the same pattern as the log report: parse from paramBuf now, notify
                // once, and keep nothing.
                RLinkReport report = new RLinkReport(paramBuf, paramLength);
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyLinkReport(report);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_LINE_REPORT 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRLineReport(int paramLength)
        {
            try
            {
                // The line report is likewise built and delivered immediately, one notification
                // per R_LINE_REPORT line.
                RLineReport report = new RLineReport(paramBuf, paramLength);
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyLineReport(report);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_NET_REPORT 命令を解析して、呼出し側に引き渡すデータを作成します。（ネットモードに複数の通知命令名を届けます）
        private void ReceiveRNetReport(int paramLength)
        {
            try
            {
                // Each R_NET_REPORT becomes one array of netReportNoSize (256) flags, where index
                // n-1 is true when number n appeared in a NO list. A fresh array is made for every
                // message, and C# initialises its elements to false.
                bool[] reportNo = new bool[netReportNoSize];
                for (int i = 1; i < reportNo.Length; i ++)
                {
                    reportNo[i] = false;
                }

                string param = string.Empty;
                int equalIndex = 0;
                for (int cnt = 1; cnt < paramLength; cnt ++)
                {
                    param = paramBuf[cnt];
                    equalIndex = param.IndexOf("=");
                    if (0 < equalIndex && equalIndex < param.Length - 1)
                    {

                        string paramName = param.Substring(0, equalIndex);
                        string paramValue = param.Substring(equalIndex + 1);
                        // Only the NO pair is read; any other pair in the message is skipped. A
                        // second NO pair adds its numbers to the same array.
                        switch (paramName.ToUpper())
                        {
                            case "NO":
                                // Takes one comma-separated number per pass. For NO=3,7,12 it
                                // marks indexes 2 and 6 in the comma branch; then 12 has no comma
                                // left, so it marks index 11 and the loop ends. Numbers below 1 or
                                // above 256, and text that does not parse, are skipped without
                                // stopping the scan.
                                while(true)
                                {
                                    // 最後の項目に対応するため、コンマが無い場合はループで実行する。
                                    int comma = paramValue.IndexOf(",");
                                    if (comma > 0)
                                    {
                                        int no;
                                        if (int.TryParse(paramValue.Substring(0, comma), out no))
                                        {
                                            if (0 < no && no - 1 < reportNo.Length)
                                            {
                                                reportNo[no - 1] = true;
                                            }
                                        }

                                        // A trailing comma, as in 3, (a number followed by a
                                        // comma), leaves nothing after it, so the loop ends
                                        // instead of parsing an empty remainder.
                                        if (paramValue.Length > comma + 1)
                                        {
                                            paramValue = paramValue.Substring(comma + 1);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else if (paramValue.Length > 0)
                                    {
                                        int no;
                                        if (int.TryParse(paramValue, out no))
                                        {
                                            if (0 < no && no - 1 < reportNo.Length)
                                            {
                                                reportNo[no - 1] = true;
                                            }
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                break;
                        }
                    }
                }
                // The array is only stored here; nothing reaches the caller until R_NET_END. A run
                // of reports is therefore delivered as one collection in arrival order. A message
                // with no NO pair still adds an array with every flag false.
                reportsRNet.Add(reportNo);
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        /// <summary>
        /// Delivers every array gathered since the last R_NET_END and then clears the collection.
        /// The caller receives this same collection instance, which is emptied right after
        /// NotifyNetReport returns, so anything the caller needs must be copied during the call.
        /// With no interface set, the arrays are simply discarded.
        /// </summary>
        private void ReceiveRNetEnd(int paramLength)
        {
            try
            {
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyNetReport(reportsRNet);
                }
                reportsRNet.Clear();
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_CONTACT_REPORT 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRContactReport(int paramLength)
        {
            try
            {
                // A contact report is parsed and delivered at once, like the link and line
                // reports.
                RContactReport report = new RContactReport(paramBuf, paramLength);
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyContactReport(report);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_CALLIN_ACK 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRCallinAck(int paramLength)
        {
            try
            {
                // Uses the same exact OK or NG test as R_MNG_ACK, giving Enable, Disable or
                // Undefined for NotifyCallinResult.
                CallinState state = CallinState.Undefined;
                if (paramLength > 1)
                {
                    switch (paramBuf[1])
                    {
                        case "OK":
                            state = CallinState.Enable;
                            break;
                        case "NG":
                            state = CallinState.Disable;
                            break;
                        default:
                            break;
                    }
                }
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyCallinResult(state);
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_CALLIN_START 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRCallinStart(int paramLength)
        {
            try
            {
                // R_CALLIN_START opens a call-in sequence. It first clears the station and any
                // reports left from an unfinished sequence, then records STNNO. If there is no
                // STNNO pair, the station stays cleared.
                stnNoRCallin.Clear();
                reportsRCallin.Clear();

                string param = string.Empty;
                int equalIndex = 0;
                for (int cnt = 1; cnt < paramLength; cnt ++)
                {
                    param = paramBuf[cnt];
                    equalIndex = param.IndexOf("=");
                    if (0 < equalIndex && equalIndex < param.Length - 1)
                    {
                        string paramName = param.Substring(0, equalIndex);
                        string paramValue = param.Substring(equalIndex + 1);

                        switch (paramName.ToUpper())
                        {
                            case "STNNO":
                                stnNoRCallin.SetValue(paramValue);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_CALLIN_REPORT 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRCallinReport(int paramLength)
        {
            try
            {
                // Reports build up until R_CALLIN_STOP. They are added whether or not a START came
                // first, and besides STOP, only START empties the list.
                RCallinReport report = new RCallinReport(paramBuf, paramLength);
                reportsRCallin.Add(report);
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // R_CALLIN_STOP 命令を解析して、呼出し側に引き渡すデータを作成します。
        private void ReceiveRCallinStop(int paramLength)
        {
            try
            {
                // Hands over the station and the collected reports, then clears both. As with the
                // net reports, these are the same objects this class goes on using, so the caller
                // sees them cleared once the call returns and must copy anything it wants to keep.
                if (itsN8000ProtocolRequired != null)
                {
                    itsN8000ProtocolRequired.NotifyCallinReport(stnNoRCallin, reportsRCallin);
                }
                stnNoRCallin.Clear();
                reportsRCallin.Clear();
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }


        // 発行用コマンド名の終端を確認して、コマンド名に含まれていなければ付加します。
        private string CheckTheEndOfCommand(string command)
        {
            // Adds CRLF only when the command does not already end with it, so a command that
            // already carries a terminator never gets a second one.
            if (!command.EndsWith(cmdEnd))
            {
                command += cmdEnd;
            }
            return command;
        }

        // 例外を通知します。
        private void CatchException(Exception e)
        {
            // Exceptions are forwarded to N8000ProtocolException when an interface is set;
            // otherwise they are dropped. Each Receive handler and both AnalyzeMessage overloads
            // catch and forward instead of throwing, so a bad line does not stop the lines after
            // it from being processed.
            if (itsN8000ProtocolRequired != null)
            {
                itsN8000ProtocolRequired.N8000ProtocolException(e);
            }
        }

        // 以下から N-8000-Web システムへの受入れ、送出し用メソッドです（これらの一部を、呼出し側に、public メソッドにして公開しています）。

        // 呼出し側のインターフェイスを設定します。
        public void SetRequiredInterface(IN8000ProtocolRequired n8000ProtocolRequired)
        {
            // Replaces the callback target. Passing null stops all notifications, because every
            // notify call checks for null first.
            itsN8000ProtocolRequired = n8000ProtocolRequired;
        }

        // システム名を更新します。
        public void SetSystemName(string systemName)
        {
            // The new name is used the next time GetMessage builds a Login command; a message
            // built earlier keeps the old name.
            SystemName = systemName;
        }

        // 命令名をメッセージの形式にして返します。
        public string GetMessage(ReceptibleRequest request)
        {
            // Builds the text to send for a request. Login gives R_MNG_REQ, a space and
            // SystemName, then CRLF. Every other request gives its bare command name plus CRLF,
            // for example R_LINK_REQ followed by CRLF for LinkReq. A value with no case returns an
            // empty string.
            string message = string.Empty;
            switch (request)
            {
                case ReceptibleRequest.Login:
                    message = CheckTheEndOfCommand(cmdRMngReq + " " + SystemName);
                    break;
                case ReceptibleRequest.Logout:
                    message = CheckTheEndOfCommand(cmdRMngEnd);
                    break;
                case ReceptibleRequest.Active:
                    message = CheckTheEndOfCommand(cmdActive);
                    break;
                case ReceptibleRequest.LogReq:
                    message = CheckTheEndOfCommand(cmdRLogReq);
                    break;
                case ReceptibleRequest.LogEnd:
                    message = CheckTheEndOfCommand(cmdRLogEnd);
                    break;
                case ReceptibleRequest.StreamLogReq:
                    message = CheckTheEndOfCommand(cmdRStrmLogReq);
                    break;
                case ReceptibleRequest.StreamLogEnd:
                    message = CheckTheEndOfCommand(cmdRStrmLogEnd);
                    break;
                case ReceptibleRequest.StreamReq:
                    message = CheckTheEndOfCommand(cmdRStrmReq);
                    break;
                case ReceptibleRequest.StreamEnd:
                    message = CheckTheEndOfCommand(cmdRStrmEnd);
                    break;
                case ReceptibleRequest.LinkReq:
                    message = CheckTheEndOfCommand(cmdRLinkReq);
                    break;
                case ReceptibleRequest.LinkEnd:
                    message = CheckTheEndOfCommand(cmdRLinkEnd);
                    break;
                case ReceptibleRequest.LineReq:
                    message = CheckTheEndOfCommand(cmdRLineReq);
                    break;
                case ReceptibleRequest.LineEnd:
                    message = CheckTheEndOfCommand(cmdRLineEnd);
                    break;
                case ReceptibleRequest.NetReq:
                    message = CheckTheEndOfCommand(cmdRNetReq);
                    break;
                case ReceptibleRequest.NetEnd:
                    message = CheckTheEndOfCommand(cmdRNetEnd);
                    break;
                case ReceptibleRequest.ContactReq:
                    message = CheckTheEndOfCommand(cmdRContactReq);
                    break;
                case ReceptibleRequest.ContactEnd:
                    message = CheckTheEndOfCommand(cmdRContactEnd);
                    break;
                case ReceptibleRequest.CallinReq:
                    message = CheckTheEndOfCommand(cmdRCallinReq);
                    break;
                case ReceptibleRequest.CallinEnd:
                    message = CheckTheEndOfCommand(cmdRCallinEnd);
                    break;
                case ReceptibleRequest.CurrentLog:
                    message = CheckTheEndOfCommand(cmdRCurrentLog);
                    break;
            }
            return message;
        }

        // 受信してきたメッセージを解析して、呼出し側に引き渡すデータを作成します。（レスポンススレッドから呼出されます）
        public void AnalyzeMessage(byte[] recvMessage)
        {
            try
            {
                // 受信したメッセージを切り分けます。
                DivideReceiveMessage(recvMessage);

                // Each complete line found by DivideReceiveMessage is parsed in arrival order. The
                // string overload does not touch receiveMessageBuffer, so this loop is not
                // disturbed. Afterwards the buffer is emptied so the next call starts fresh; an
                // incomplete tail is not in this buffer and waits in suspendedMessage instead.
                foreach (string message in receiveMessageBuffer)
                {
                    // パースします。
                    AnalyzeMessage(message);
                }
                receiveMessageBuffer.Clear();
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // 受信してきたメッセージを解析して、呼出し側に引き渡すデータを作成します。（レスポンススレッドから呼出されます）
        public void AnalyzeMessage(string message)
        {
            try
            {
                // メッセージを解析します。（受信メッセージの先頭がコマンド名として、そのコマンドに固有のパラメータ名=パラメータ値が後ろにスペース区切りで続きます）
                int divideIndex;
                int cnt = 0;
                // Splits on spaces into paramBuf from index 0, stopping at paramBufSize tokens.
                // The last token has no space after it, so the step below stores it. For R_MNG_ACK
                // OK, the loop stores R_MNG_ACK and OK is added after the loop, giving a count of
                // 2.
                while ((divideIndex = message.IndexOf(" ")) > 0)
                {
                    if (cnt >= paramBuf.Length)
                    {
                        break;
                    }
                    paramBuf[cnt] = message.Substring(0, divideIndex);
                    if (message.Length > divideIndex + 1)
                    {
                        message = message.Substring(divideIndex + 1);
                    }
                    cnt++;
                }
                // A one-word message such as R_NET_END never enters the loop. It is stored here as
                // token 0, giving a count of 1.
                if (cnt < paramBuf.Length && message.Length > 0)
                {
                    // 最後にスペースが入らない行でも、入力できるようにします。
                    paramBuf[cnt] = message;
                    cnt++;
                }

                // コマンドの内容からひとつのデータに分解して返します。
                if (cnt > 0)
                {
                    // The command name is matched exactly and case-sensitively, and an unknown
                    // name is ignored. Every handler receives the token count, so it reads only
                    // the slots filled for this message and never older tokens still left in
                    // paramBuf.
                    switch (paramBuf[0])
                    {
                        case "R_MNG_ACK":
                            ReceiveRMngAck(cnt);
                            break;
                        case "R_LOG_REPORT":
                            ReceiveRLogReport(cnt);
                            break;
                        case "R_STRM_LOG_REPORT":
                            ReceiveRStrmLogReport(cnt);
                            break;
                        case "R_STRM_REPORT":
                            ReceiveRStrmReport(cnt);
                            break;
                        case "R_LINK_REPORT":
                            ReceiveRLinkReport(cnt);
                            break;
                        case "R_LINE_REPORT":
                            ReceiveRLineReport(cnt);
                            break;
                        case "R_NET_REPORT":
                            ReceiveRNetReport(cnt);
                            break;
                        case "R_NET_END":
                            ReceiveRNetEnd(cnt);
                            break;
                        case "R_CONTACT_REPORT":
                            ReceiveRContactReport(cnt);
                            break;
                        case "R_CALLIN_ACK":
                            ReceiveRCallinAck(cnt);
                            break;
                        case "R_CALLIN_START":
                            ReceiveRCallinStart(cnt);
                            break;
                        case "R_CALLIN_REPORT":
                            ReceiveRCallinReport(cnt);
                            break;
                        case "R_CALLIN_STOP":
                            ReceiveRCallinStop(cnt);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                CatchException(ex);
            }
        }

        // 言語ファイルを設定します。
        public void SetLanguage(LanguageConfig lngConfig)
        {
            // Walks every key of the language data once. Four keys replace the category labels.
            // Any key from 100000 to 199999 replaces the text of the event whose number is the key
            // minus 100000, so key 101003 relabels event 1003. A value that is not a string makes
            // the cast throw, and this method does not catch the exception.
            foreach (int lngKey in lngConfig.LngData.LngList.GetKeyList())
            {
                switch (lngKey)
                {
                    case (int)LNGID.CATEGORY_EXCHANGE:
                        categoryExchange = (string)
                            lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                        break;
                    case (int)LNGID.CATEGORY_SYSTEM:
                        categorySystem = (string)
                            lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                        break;
                    case (int)LNGID.CATEGORY_REMOTE:
                        categoryRemote = (string)
                            lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                        break;
                    case (int)LNGID.CATEGORY_WEB:
                        categoryWeb = (string)
                            lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                        break;
                }

                // Each such key scans the whole event list. Numbers are unique in the table, so at
                // most one entry changes per key, and a key with no matching event changes
                // nothing.
                if (100000 <= lngKey && lngKey < 200000)
                {
                    foreach (EventCode evdt in eventCodeList)
                    {
                        if (evdt.No + 100000 == lngKey )
                        {
                            evdt.SetContents(
                                (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey)));
                        }
                    }
                }
            }

            // Categories are applied only after all keys have been read, so the order of keys in
            // the language data does not matter. The split matches InitEventCode: below C2000SYS
            // is Exchange, below C4000REM is System, below C5000WEB is Remote, and the rest is
            // Web.
            foreach (EventCode ev in eventCodeList)
            {
                if (ev.No < (int)LOG.C2000SYS)
                {
                    ev.SetCategory(categoryExchange);
                }
                else if (ev.No < (int)LOG.C4000REM)
                {
                    ev.SetCategory(categorySystem);
                }
                else if (ev.No < (int)LOG.C5000WEB)
                {
                    ev.SetCategory(categoryRemote);
                }
                else
                {
                    ev.SetCategory(categoryWeb);
                }
            }
        }

        // 指定したコードのイベント情報を返します。
        public EventCode GetEventInfo(int code)
        {
            // A linear search over the table built by InitEventCode. It returns the stored entry
            // itself, so a later SetLanguage call changes what an earlier caller holds. It returns
            // null for a code outside the table.
            foreach (EventCode evc in eventCodeList)
            {
                if (evc.No == code)
                {
                    return evc;
                }
            }
            return null;
        }
    }
}
