// Stand-in for the maker's function-status service: a COM class behind DraneLor.IFunStatus that keeps
// each function's show-toast flag in the current user's registry. Register it with regasm /codebase.
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace DraneLor
{
    [ComVisible(true), Guid("B286C3EF-8564-4328-9736-58F9193228F9"), ProgId("DraneLor.FunStatus"), ClassInterface(ClassInterfaceType.None)]
    public class FunStatus : IFunStatus
    {
        private const string KeyPath = "Software\\DraneLor";

        private static readonly int[] FunIds = { 1001, 1006, 1011, 1016, 1021, 1028 };

        public void GetFunNum(out int plFunNum)
        {
            plFunNum = FunIds.Length;
        }

        public void GetFxStatus(IntPtr lFxStatus, int lLenth, int lIndex, out int lResult)
        {
            lResult = 1;
            if (lIndex < 0 || lIndex >= FunIds.Length || lLenth < 8)
            {
                return;
            }
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                Marshal.WriteInt32(lFxStatus, 0, FunIds[lIndex]);
                Marshal.WriteInt32(lFxStatus, 4, (int)(key?.GetValue(FunIds[lIndex].ToString()) ?? 1));
            }
            lResult = 0;
        }

        public void GetCurrentPowerPlanName(out string pbstrCurrentPowerPlanName)
        {
            var info = new ProcessStartInfo("powercfg", "/getactivescheme") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
            using (var process = Process.Start(info))
            {
                pbstrCurrentPowerPlanName = Regex.Match(process.StandardOutput.ReadToEnd(), @"\((.*)\)").Groups[1].Value;
            }
        }

        public void SetFunToastShowReg(int lIndex, int lShowToast)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(FunIds[lIndex].ToString(), lShowToast, RegistryValueKind.DWord);
            }
        }

        public void Reload()
        {
            // Nothing is cached: each call reads the registry or powercfg anew.
        }
    }
}
