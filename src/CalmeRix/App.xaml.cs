/*
 * Runs the WPF application as a single instance and loads localized strings chosen by a resource
 * in an external DLL. OnStartup first takes a named mutex. A second launch finds the running
 * process, sends it MESSAGE_WINDOWSHOW, brings its window forward and exits before any resources
 * load. The first launch reads a language name from the DLL's string table, builds a XAML path
 * from it, and merges a shared dictionary and that language dictionary into the application
 * resources. The class also declares message IDs, power flags, monitor and display-mode structs,
 * and P/Invoke entry points for other code.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace CalmeRix
{
    /// <summary>
    /// The explicit values 1 and 2 let an integer be cast straight to a member.
    /// </summary>
    public enum ORIENTATION
    {
        LANDSCAPE = 1,
        PORTRAIT = 2,
    }

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public const int MESSAGE_WM_APP = 0x8000;
        /// <summary>
        /// A second instance sends this message to the running instance's main window in
        /// CheckMultiInstance.
        /// </summary>
        public const int MESSAGE_WINDOWSHOW = 2000;
        public const int MESSAGE_WM_SYSCOMMAND = 0x0112;
        public const int MESSAGE_RESTORE = 0xF060;
        public const int MESSAGE_WM_SETTINGCHANGE = 0x1A;
        public const int MESSAGE_WM_DISPLAYCHANGE = 0x007E;
        public const int MESSAGE_UPDATE_WINDOW = 0x8001;
        public const int MESSAGE_WM_SIZE = 0x0005;

        /// <summary>
        /// The wParam value of WM_SIZE that reports the window was maximized.
        /// </summary>
        public const int MESSAGE_SIZE_MAXIMIZED = 0x0002;

        /// <summary>
        /// These are flags for SetThreadExecutionState. ES_CONTINUOUS keeps the other flags in
        /// force until the next call that includes it, so ES_CONTINUOUS | ES_DISPLAY_REQUIRED keeps
        /// the display on.
        /// </summary>
        public const long ES_CONTINUOUS = 0x80000000;
        public const long ES_DISPLAY_REQUIRED = 0x00000002;
        public const long ES_SYSTEM_REQUIRED = 0x00000001;

        /// <summary>
        /// RegisterWindowMessage returns the same ID for the same string in every process of the
        /// session, so separate processes agree on this value; it is set when the App type is first
        /// initialized.
        /// </summary>
        public static int MESSAGE_DOCK_STATUS_CHANGED = RegisterWindowMessage("WM_DOCK_STATUS_CHANGED_NOTIFY_ZALVOVIK");

        private const int LOAD_LIBRARY_AS_DATAFILE = 2;

        private const string DefaultLangPath = "Resource\\Lang\\Default.xaml";

        /// <summary>
        /// The field keeps the mutex referenced for the life of the app. It is created owned and
        /// this class does not release it, so later launches find it already existing.
        /// </summary>
        private Mutex mutex;

        #region lib user32
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// cbSize must hold the struct size before GetMonitorInfo is called. rcMonitor is the whole
        /// monitor and rcWork leaves out areas such as the taskbar.
        /// </summary>
        public struct MONITORINFO
        {
            public Int32 cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public Int32 dwFlags;
        }
        [DllImport("user32.dll", EntryPoint = "MonitorFromRect")]
        public static extern IntPtr MonitorFromRect(ref RECT lprc, Int32 flags);

        [DllImport("user32.dll", EntryPoint = "GetMonitorInfo")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// The sequential ANSI layout marshals the two 32-character names as fixed byte arrays.
        /// dmSize must be set to the marshalled size before EnumDisplaySettings fills the struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DEVMODE
        {
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public short dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
        #endregion

        #region lib kernel32

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        public static extern int FreeLibrary(IntPtr hLib);

        [DllImport("kernel32", EntryPoint = "LoadLibraryEx")]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr dummy, int flags);

        /// <summary>
        /// CharSet.Ansi binds to the ANSI LoadString, so the buffer receives single-byte characters
        /// plus a terminating zero. buffSize counts characters.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Ansi)]
        public static extern int LoadString(IntPtr hLib, UInt32 resId, byte[] buf, int buffSize);

        [DllImport("User32.dll")]
        private static extern int SetForegroundWindow(IntPtr hwnd);

        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr wnd, int msg, IntPtr wP, IntPtr lP);

        [DllImport("User32.dll")]
        public static extern int PostMessage(IntPtr wnd, int msg, IntPtr wP, IntPtr lP);

        [DllImport("User32.dll")]
        public static extern bool EnumDisplaySettings(
            string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        [DllImport("User32.dll")]
        public static extern int RegisterWindowMessage(string lpString);

        [DllImport("kernel32.dll")]
        public static extern long SetThreadExecutionState(long esFlags);
        #endregion
        protected override void OnStartup(StartupEventArgs e)
        {
            // This runs before LoadLanguage so that a second instance exits without building
            // resources. Its return value goes unused because the false path never returns.
            CheckMultiInstance();
            LoadLanguage();
            base.OnStartup(e);
        }

        private bool CheckMultiInstance()
        {
            var firstInstance = true;
            // A named mutex is visible to every process in the session, so firstInstance comes
            // back false when another process already created it.
            this.mutex = new Mutex(true, "_ZALVOVIK_MUTEX_", out firstInstance);
            if (!firstInstance)
            {
                var p = GetExistProcess();
                if (p != null)
                {
                    // SendMessage waits until the running instance has handled the message.
                    // SetForegroundWindow then brings that window to the front, and this process
                    // exits with code 0.
                    SendMessage(p.MainWindowHandle, MESSAGE_WINDOWSHOW, IntPtr.Zero, IntPtr.Zero);
                    SetForegroundWindow(p.MainWindowHandle);
                }
                Environment.Exit(0);
            }
            return firstInstance;
        }

        /// <summary>
        /// Returns the first other process whose process name and main module name match this one,
        /// ignoring case. It returns null if there is no match or the listing fails.
        /// </summary>
        public static Process GetExistProcess()
        {
            try
            {
                var current = Process.GetCurrentProcess();
                var processList = Process.GetProcessesByName(current.ProcessName);
                if (processList == null || processList.Length == 0)
                {
                    return null;
                }
                for (var i = 0; i < processList.Length; i++)
                {
                    // Reading MainModule can throw for processes this one cannot inspect, so each
                    // candidate is tried on its own and skipped on error.
                    try
                    {
                        var t = processList[i];
                        if (t.ProcessName.ToUpper().Contains(current.ProcessName.ToUpper()))
                        {
                            if (t.Id != current.Id && t.MainModule.ModuleName.ToUpper() == current.MainModule.ModuleName.ToUpper())
                            {
                                return t;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private void LoadLanguage()
        {
            // The DLL is mapped as a data file only so its string table can be read. If it cannot
            // be loaded, the method returns before merging anything.
            IntPtr hLib = LoadLibraryEx("TosMUILang.dll", IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            if (hLib == IntPtr.Zero)
                return;

            byte[] langByte = new byte[100];
            LoadString(hLib, 101, langByte, 100);
            // Zero bytes, including the terminator and the unused tail, are dropped before ASCII
            // decoding. A stored name X gives the path Resource\Lang\X.xaml.
            string currentLang = Encoding.ASCII.GetString(langByte.Where(u => u != 0).ToArray());

            string langStr = "Resource\\Lang\\" + currentLang + ".xaml";

            ResourceDictionary dic = null;

            try
            {
                dic = LoadComponent(new Uri(langStr, UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
                //Not Found.
            }
            // A language dictionary that is missing or fails to load falls back to Default.xaml.
            if (dic == null)
                dic = LoadComponent(new Uri(DefaultLangPath, UriKind.Relative)) as ResourceDictionary;



            if (Resources.MergedDictionaries.Count > 0)
                Resources.MergedDictionaries.Clear();

            try
            {
                // Order matters because WPF searches merged dictionaries from last to first, so
                // language keys override the same keys in the shared dictionary. If loading the
                // shared dictionary throws, the language dictionary is not added.
                Resources.MergedDictionaries.Add(LoadComponent(new Uri("Resource\\ResourceDictionary.xaml", UriKind.Relative)) as ResourceDictionary);
                Resources.MergedDictionaries.Add(dic);
            }
            catch
            {
                //Ignore.
            }
        }
    }
}
