/*
 * About window showing the software name and the file version of the running assembly, both read
 * through bindings to the window itself. The constructor sets the default name, replaces the
 * version with the assembly's file version, and only then sets DataContext, so the first binding
 * pass sees the final values. InitLanguage can later replace the name, the button text and the
 * title.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Diagnostics;

namespace MaintenanceSoft
{
    /// <summary>
    /// Interaction logic for Dialog_About.xaml
    /// </summary>
    public partial class Dialog_About : Window, IMultilingual
    {
        public String SoftwareName { get; set; }
        private String defaultTitle = "N-8000 Maintenance Software";
        public String Version { get; set; }
        private String defaultVersion = "*.*.*";

        public Dialog_About()
        {
            InitializeComponent();

            SoftwareName = defaultTitle;
            Version = defaultVersion;
            // Must run before DataContext is set, because Version raises no change notification.
            SetVersion();

            this.DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnOK)
            {
                DialogResult = true;
            }
        }

        private void SetVersion()
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Version = fileVersionInfo.FileMajorPart + "." + fileVersionInfo.FileMinorPart + "." + fileVersionInfo.FileBuildPart;
        }

        //Language
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        // SoftwareName raises no change notification; the bindings read it again
                        // below.
                        case 1:
                            SoftwareName = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 11:
                            btnOK.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 3000:
                            // Key 3000 sets the window caption, which is not bound, so it changes
                            // at once.
                            Title = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        default:
                            break;
                    }
                }

                // The DataContext is set anew, so the bindings show the translated name.
                this.DataContext = null;
                this.DataContext = this;
            }
        }
    }
}
