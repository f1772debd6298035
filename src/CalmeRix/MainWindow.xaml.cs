/*
 * Builds a list of toggle rows from a COM object created by the ProgID "DraneLor.FunStatus". Each
 * row reads an 8-byte status record per index, which holds an item id and an on/off flag. Its
 * label is the window resource named after the id's enum name. Clicking a row flips it and writes
 * the new state back by index. A message hook answers two App messages: one restores the window
 * and the other reloads the COM object and rebuilds the list.
 */
using DraneLor;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CalmeRix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Two Int32 values: item id at offset 0, flag at offset 4.
        /// </summary>
        private const int FxStatusLength = 8;

        /// <summary>
        /// Throws during construction if the ProgID is not registered.
        /// </summary>
        private readonly IFunStatus funStatus = (IFunStatus)Activator.CreateInstance(Type.GetTypeFromProgID("DraneLor.FunStatus", true));

        public MainWindow()
        {
            InitializeComponent();
            LoadItems();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from here, so the hook can't be added in the
            // constructor.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == App.MESSAGE_WINDOWSHOW)
            {
                WindowState = WindowState.Normal;
                Activate();
            }
            else if (msg == App.MESSAGE_UPDATE_WINDOW)
            {
                funStatus.Reload();
                LoadItems();
            }
            return IntPtr.Zero;
        }

        private void LoadItems()
        {
            ItemPanel.Children.Clear();
            funStatus.GetFunNum(out var funNum);
            var fxStatus = Marshal.AllocHGlobal(FxStatusLength);
            try
            {
                for (var i = 0; i < funNum; i++)
                {
                    funStatus.GetFxStatus(fxStatus, FxStatusLength, i, out var result);
                    // A non-zero result skips that index, so there can be fewer rows than funNum.
                    if (result != 0)
                    {
                        continue;
                    }
                    var item = (ITEMENUM)Marshal.ReadInt32(fxStatus, 0);
                    // The label is null when no resource matches; the power-plan suffix is then
                    // appended to null, giving just " (plan)".
                    var name = TryFindResource(item.ToString()) as string;
                    if (item == ITEMENUM.ITEM_POWERPLAN)
                    {
                        funStatus.GetCurrentPowerPlanName(out var powerPlanName);
                        name += " (" + powerPlanName + ")";
                    }
                    // The for variable is shared across iterations, so without this copy every
                    // handler would send funNum.
                    var index = i;
                    var row = new CheckUserControl { Content = name, IsOnChecked = Marshal.ReadInt32(fxStatus, 4) != 0 };
                    row.MouseLeftButtonUp += (sender, e) =>
                    {
                        row.IsOnChecked = !row.IsOnChecked;
                        funStatus.SetFunToastShowReg(index, row.IsOnChecked == true ? 1 : 0);
                    };
                    ItemPanel.Children.Add(row);
                }
            }
            finally
            {
                // The finally block frees the buffer even if a COM call throws partway through the
                // loop.
                Marshal.FreeHGlobal(fxStatus);
            }
        }
    }
}
