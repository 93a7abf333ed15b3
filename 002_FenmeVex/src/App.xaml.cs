/*
 * Starts the desktop client as a single instance. It configures logging, tries to install the
 * native crash handler and loads the language resources. It then uses a named mutex to decide
 * whether this process is the first one running. The first process creates the service, stores a
 * matching command-line argument in the shared AppUIState and initialises the named pipes. A later
 * process raises the running window, sends any matching argument over the named pipes and exits
 * after one second. OnExit releases the pipes, then the service, then runs the base exit.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using FenmeVex.Common;
using FenmeVex.View;
using VellaLix.Service;
using VellaLix.Service.Types;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows;
using System.Threading;

namespace FenmeVex
{
    internal class NativeMethods
    {
        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        public static extern IntPtr SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32", EntryPoint = "ShowWindow")]
        public static extern Boolean ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32", EntryPoint = "OpenIcon")]
        public static extern Boolean OpenIcon(IntPtr hWnd); 
        /// <summary>
        /// Calls OpenIcon first to restore a minimised window, then calls ShowWindow with 9, which
        /// is SW_RESTORE in the Win32 show-command set. The result is the ShowWindow return value;
        /// the OpenIcon result is ignored.
        /// </summary>
        public static bool ShowMainWindow(IntPtr hWnd)
        {
            NativeMethods.OpenIcon(hWnd);
            return ShowWindow(hWnd, 9);
        }
    }

    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(App).Name);
        public const String STARTUP_MUTEXT_NAME = "com.evsalio.windows.app.mutext";
        private const String ANONYMOUS_KEYWORD = "torrera";

        /// <summary>
        /// Kept in a field for the life of the App, so the named mutex handle stays open. While it
        /// is open, later launches get createdNew = false.
        /// </summary>
        private Mutex mutex;

        /// <summary>
        /// Native entry point, called with the Cdecl convention; the path is marshalled as a UTF-16
        /// string.
        /// </summary>
        [DllImport("WinRTCSDK.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern void setup_crash_handler(String appPath);
        /// <summary>
        /// Releases the pipes before shutting down the service, and the base OnExit runs last.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            AppNamedPipes.GetInstance().UnInit();
            NemoServiceFactory.getNemoService().shutdown();
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            String path = AppPathUtils.GetLogDir();
            // log4net.config (beside the exe) writes into %property{LogDir}, the folder LogUploader uploads.
            GlobalContext.Properties["LogDir"] = path;
            // The LogDir property must be set before Configure, so the config file's
            // %property{LogDir} resolves to the folder from GetLogDir.
            XmlConfigurator.Configure(new System.IO.FileInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            // The engine stand-in (a managed WinRTCSDK.dll) has no native crash handler to set up.
            try
            {
                // Only EntryPointNotFoundException is caught here; any other exception from this
                // call, such as DllNotFoundException, propagates out of OnStartup.
                setup_crash_handler(path);
            }
            catch (EntryPointNotFoundException ex)
            {
                log.Warn("no crash handler: " + ex.Message);
            }

            // Runs before any window is created, so the merged string dictionaries are in place
            // before XAML looks them up.
            SetLanguageDictionary();
            // The handler only logs the exception; it does not stop the process from terminating.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            
            String ver = "prd";
            log.Info("OnStartup version is " + ver + " " + VellaLix.Utils.Common.VersionUtil.getSoftwareVersion());
            log.Info("process name " + Process.GetCurrentProcess().ProcessName);

            bool bNewSeesion = false;
            // The constructor asks for initial ownership. bNewSeesion is true only when this call
            // created the mutex, so a second launch while the first still runs takes the else
            // branch.
            mutex = new Mutex(true, STARTUP_MUTEXT_NAME, out bNewSeesion);

            if (bNewSeesion)
            {
                log.Info("This is a new session");

                String appDataPath = AppPathUtils.GetAppDataPath();
                // The service is created before the arguments are read and before AppNamedPipes
                // and AppUIState are initialised; AppUIState.init runs last.
                NemoServiceFactory.createNemoService(AppUIState.getIntance(), appDataPath, false, WinDeviceType.PC_CLIENT);
                //check cmd parameters
                if (e.Args.Length > 0)
                {
                  String anonFullStr = e.Args[0];
                  log.Info("---anonymous call--- Args: " + anonFullStr);
                  // Only the first argument is checked, and the keyword may appear anywhere in it.
                  // For example, "x torrera y" matches and sets mAnonymousLogin, while an argument
                  // without the keyword is logged and ignored.
                  if (anonFullStr.IndexOf(ANONYMOUS_KEYWORD) > -1)
                  {
                    AppUIState.getIntance().mAnonymousLogin = true;
                    AppUIState.getIntance().mAnonFulllStr = anonFullStr;
                  }
                }
                AppNamedPipes.GetInstance().Init();
                AppUIState.getIntance().init();
            }
            else
            {
                // Raises the first other process with the same process name, then stops looking.
                // If none is found, nothing is raised. A process with no main window has a zero
                // MainWindowHandle.
                Process currentProcess = Process.GetCurrentProcess();
                Process[] myProcesses = Process.GetProcessesByName(currentProcess.ProcessName);
                foreach (Process process in myProcesses)
                {
                    if (process.Id != currentProcess.Id)
                    {
                        NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                        NativeMethods.ShowMainWindow(process.MainWindowHandle);
                        break;
                    }
                }

                // Here the matching argument is sent through AppNamedPipes instead of being
                // stored, because this process never initialises AppUIState.
                if (e.Args.Length > 0)
                {
                  log.Info("---anonymous call--- Args: " + e.Args[0]);
                  String anonStr = e.Args[0];
                  if (anonStr.IndexOf(ANONYMOUS_KEYWORD) > -1)
                  {
                    AppNamedPipes.GetInstance().SendData(anonStr);
                  }
                }

                //do not receive command ,force quit after 1 second. 
                Thread.Sleep(1000);
                // Exits with code 1 without returning to the WPF startup sequence.
                Environment.Exit(1);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.Error("app crash " + e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Picks the string and country-code dictionaries from the current culture name. For
        /// example, "zh-HK" loads the zh-TW files, "zh-Hans" loads the zh-CN files, and "en-US" or
        /// any other name falls to the default zh-EN files.
        /// </summary>
        private void SetLanguageDictionary()
        { 
            ResourceDictionary dict = new ResourceDictionary();
            ResourceDictionary countryCodeDict = new ResourceDictionary();
            switch (System.Threading.Thread.CurrentThread.CurrentCulture.ToString())
            {
                case "zh-CN":
                case "zh-Hans":
                    dict.Source = new Uri("..\\Resources\\string\\string.zh-CN.xaml", UriKind.Relative);
                    countryCodeDict.Source = new Uri("..\\Resources\\string\\CountryCode.zh-CN.xaml", UriKind.Relative);
                    break;
                case "zh-HK":
                case "zh-MO":
                case "zh-TW":
                case "zh-Hant":
                    dict.Source = new Uri("..\\Resources\\string\\string.zh-TW.xaml", UriKind.Relative);
                    countryCodeDict.Source = new Uri("..\\Resources\\string\\CountryCode.zh-TW.xaml", UriKind.Relative);
                    break;
                default:
                    dict.Source = new Uri("..\\Resources\\string\\string.zh-EN.xaml", UriKind.Relative);
                    countryCodeDict.Source = new Uri("..\\Resources\\string\\CountryCode.zh-EN.xaml", UriKind.Relative);
                    break;
            }
            // Both dictionaries are appended after any existing merged dictionaries; for a
            // duplicate key, WPF uses the one added last.
            Resources.MergedDictionaries.Add(dict);
            Resources.MergedDictionaries.Add(countryCodeDict);
        }
    }
}
