/*
 * Loads the user-interface texts for the current culture's language from a line-based file into
 * sorted tables that the windows read by number. InitLanguage builds the name
 * maintenancesoft_<two-letter code>.lng, clears the tables and passes each line not starting with
 * ";" to ReadLineAnalysis. That method switches the current section on "[NAME]" headers and stores
 * "key=value" lines in that section's table. The result is true only when the last section header
 * read was TEXTS.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Globalization;

namespace MaintenanceSoft
{
    public class LanguageConfig
    {
        //language
        public String Language { get; private set; }
        private enum ReadLngFileInfo
        {
            None = 0x00,
            Info = 0x01,
            Texts = 0x02,
        }
        private ReadLngFileInfo ReadFileInfo { get; set; }
        public LanguageData LngData { get;set; }

        //Language file
        private String lngFileHeader = "maintenancesoft_";
        private String TwoLetterISOLanguageName_English = "en";

        public LanguageConfig()
        {
            Language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            LngData = new LanguageData();
        }

        //multilanguage initialize
        public bool InitLanguage()
        {
            String LngFileName = lngFileHeader + Language + ".lng";

            ReadFileInfo = ReadLngFileInfo.None;
            // Clearing first lets InitLanguage run again without old keys colliding with new ones
            // in SortedList.Add.
            LngData.Clear();

            // The name has no directory, so it is looked up relative to the process's current
            // directory.
            if (File.Exists(LngFileName))
            {
                String readLine;
                StreamReader streamReader = new StreamReader(LngFileName, Encoding.UTF8);

                // The file is closed even when a repeated key or a read error aborts the load.
                try
                {
                    while ((readLine = streamReader.ReadLine()) != null)
                    {
                        if (readLine.StartsWith(";") == true)
                        {
                            //comment
                            continue;
                        }

                        ReadLineAnalysis(readLine);
                    }
                }
                finally
                {
                    streamReader.Close();
                }

                if (ReadFileInfo == ReadLngFileInfo.Texts)
                {
                    return(true);
                }
            }
            else
            {
                // A missing file only records English as the language; no English file is loaded
                // and the tables stay empty.
                Language = TwoLetterISOLanguageName_English;
            }

            return(false);
        }

        private void ReadLineAnalysis(String readLine)
        {
            int splitPoint;

            // Lines under three characters can hold neither a "[X]" header nor a "k=v" pair.
            if(readLine.Length < 3)
            {
                //too short
                return;
            }

            if (readLine.StartsWith("[") == true)
            {
                splitPoint = readLine.IndexOf("]");

                // "[X]" gives a split point of 2 and the section name "X"; "[]" gives 1 and is
                // ignored.
                if (splitPoint < 2)
                {
                    return;
                }

                SetReadLineInfo(readLine.Substring(1, splitPoint - 1));
                return;
            }

            splitPoint = readLine.IndexOf("=");

            if (splitPoint < 1)
            {
                return;
            }

            // A line ending in "=" has no value and is skipped; text after the first "=" stays in
            // the value, so "11=a=b" stores "a=b".
            if (splitPoint == (readLine.Length - 1))
            {
                return;
            }

            SetReadLineParameter(readLine.Substring(0, splitPoint), readLine.Substring(splitPoint + 1));
        }

        private void SetReadLineInfo(String info)
        {
            switch (info.ToUpper())
            {
                case "INFO":
                    ReadFileInfo = ReadLngFileInfo.Info;
                    break;

                case "TEXTS":
                    ReadFileInfo = ReadLngFileInfo.Texts;
                    break;

                // An unknown section name leaves the previous section active, so the lines after
                // it still go to that section's table.
                default:
                    break;
            }
        }

        private void SetReadLineParameter(String paramName, String paramData)
        {
            switch (ReadFileInfo)
            {
                case ReadLngFileInfo.Info:
                    LngData.LngInfo.Add(paramName.ToUpper(), paramData);
                    break;

                case ReadLngFileInfo.Texts:
                    int key;

                    // Keys that are not integers are dropped; int.TryParse accepts surrounding
                    // spaces, so "11 = OK" stores " OK", with its leading space, under 11.
                    if(int.TryParse(paramName, out key) == true)
                    {
                        LngData.LngList.Add(key, paramData);
                    }
                    break;

                // Lines before any section header arrive here and are ignored.
                default:
                    break;
            }

        }
    }


    /// <summary>
    /// LngInfo is keyed by upper-case names from the INFO section, LngList by integer text numbers
    /// from the TEXTS section, which the windows visit in ascending key order.
    /// </summary>
    public class LanguageData
    {
        public SortedList LngInfo { get; set; }
        public SortedList LngList { get; set; }

        public LanguageData()
        {
            LngInfo = new SortedList();
            LngList = new SortedList();
        }

        public void Clear()
        {
            LngInfo.Clear();
            LngList.Clear();
        }
    }
}
