/*
 * Lets the user turn an AEC dump on or off by creating or deleting a config file with fixed
 * content in the user profile folder. The constructor sets the checkbox from whether that file
 * exists and shows the profile path. Confirming writes the file when the box is checked and
 * deletes it otherwise, then closes the window. Another button opens the profile folder in
 * Explorer so the file can be found.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using log4net;
namespace FenmeVex.View
{
    /// <summary>
    /// Interaction logic for AecDebugWindow.xaml
    /// </summary>
    public partial class AecDebugWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(AecDebugWindow).Name);
        //从环境变量中获取userprifile的路径，不同的电脑返回值不一致。
        private static string USERPROFILE_PATH = Environment.ExpandEnvironmentVariables("%USERPROFILE%");
        //该路径是aec dump的配置文件，存放的路径
        private static string AEC_FILE_PATH = USERPROFILE_PATH + "\\aelog.config";
        //该字符串是aec dump的配置文件的内容，固定不变
        private static string AEC_FILE_CONTEXT = "Enabled 1\nDumpMask 3\nAll 3\n";
        private Nullable<Boolean> isDebugChecked = false;
        public AecDebugWindow()
        {
            InitializeComponent();
            // The checkbox reflects only whether the file exists, not what it contains, so a file
            // with any content shows as checked.
            this.cbDebug.IsChecked = IsAecDebugFileExist();

            tbUserPrifile.Text = USERPROFILE_PATH;
        }

        #region Title

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("debug switch is :" + cbDebug.IsChecked.Value);

            // A checked box rewrites the fixed content each time, replacing any existing text; an
            // unchecked box deletes the file only if present, so an absent file is not an error.
            if (this.cbDebug.IsChecked.Value)
            {

                WriteConfigurationFile();
            }
            else
            {
                DeleteConfigurationFile();
            }

            this.Close();
        }

        private bool IsAecDebugFileExist()
        {
            if (File.Exists(AEC_FILE_PATH))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void WriteConfigurationFile()
        {
            // WriteAllText creates or truncates the file; an exception here, such as a denied
            // path, leaves the click handler before Close runs.
            File.WriteAllText(AEC_FILE_PATH, AEC_FILE_CONTEXT, System.Text.Encoding.Default);
        }

        private void DeleteConfigurationFile()
        {
            if (File.Exists(AEC_FILE_PATH))
            {
                File.Delete(AEC_FILE_PATH);
            }
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            //首先打开目录aelog.config文件
            System.Diagnostics.Process.Start("Explorer.exe", USERPROFILE_PATH);
        }
    }
}
