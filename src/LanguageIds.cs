namespace MaintenanceSoft
{
    // Language file keys of the texts that the views look up by name. Each value is distinct,
    // clear of the keys the views use as literals and of 100000-199999, which
    // N8000Protocol.SetLanguage reads as event texts.
    namespace ProgramFilesX86.Common
    {
        public static class Lng
        {
            public enum ConditionCheck
            {
                titleConditionCheck = 60001,
            }

            public enum Common
            {
                menuFile = 60101,
                menuOpen = 60102,
                menuExit = 60103,
                menuTools = 60104,
                menuLogAnalysis = 60105,
                menuOption = 60106,
                menuHelp = 60107,
                menuAbout = 60108,
            }

            public enum Tab
            {
                systemInfoTab = 60201,
                conditionCheckTab = 60202,
                batchProcessTab = 60203,
            }

            public enum N8000Equipment
            {
                titleQuitMonitor = 60301,
                msgQuitMonitor = 60302,
            }
        }
    }

    namespace Languages
    {
        public enum Text
        {
            itemOperationLog = 61001,
            itemStreamLog = 61002,
            itemSettings = 61003,
            btnStart = 61004,
        }
    }

    public static class MultilingualId
    {
        public const int TID_Version = 62001;
        public const int TID_Date = 62002;
        public const int TID_BrowseFirmware = 62003;
        public const int TID_OtherProductFirmware_N_8000EX = 62011;
        public const int TID_OtherProductFirmware_N_8010EX = 62012;
        public const int TID_OtherProductFirmware_N_8000MI = 62013;
        public const int TID_OtherProductFirmware_N_85xx = 62014;
        public const int TID_OtherProductFirmware_N_8000Unit = 62015;
        public const int TID_OtherProductFirmware_N_86xx = 62016;
        public const int TID_OtherProductFirmware_N_8616MS = 62017;
        public const int TID_OtherProductFirmware_SX_200IP = 62018;
        public const int TID_InvalidFirmwareTitle = 62021;
        public const int TID_InvalidFirmwareMsg = 62022;
        public const int TID_DifferentFirmwareTitle = 62023;
        public const int TID_DifferentFirmwareMsg = 62024;
    }

    public static class LanguageMultiStrings
    {
        public const int FORM1_CHECK_EQUIPMENT_IP = 63001;
        public const int FORM1_CHECK_EQUIPMENT_TYPE = 63002;
        public const int FORM1_CHECK_EQUIPMENT_NAME = 63003;
        public const int DQA01_DQIB_FORM1 = 63004;
        public const int FORM1_GROUPBOX_VIEWOPTION = 63011;
        public const int FORM1_GROUPBOX_NOTTARGET = 63012;
        public const int FORM1_GROUPBOX_DISCONNECTED = 63013;
        public const int FORM1_GROUPBOX_CONNECTED = 63014;
        public const int FORM1_BUTTON_CONNECT = 63021;
        public const int FORM1_BUTTON_DISCONNECT = 63022;
        public const int FORM1_BUTTON_ADD = 63023;
        public const int FORM1_BUTTON_REMOVE = 63024;
        public const int FORM1_INNER_DISCONNECTED_ALLSELECT = 63031;
        public const int M50072_INNER_MESSAGE = 50072;
    }
}
