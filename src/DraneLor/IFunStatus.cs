/*
 * A dual COM interface bound by its GUID. It returns a count, a status for an index and the
 * current power plan name, sets a toast flag per index, and can reload; results come back through
 * out parameters.
 */
using System.Runtime.InteropServices;

namespace DraneLor
{
    [ComImport, Guid("4738273A-ED5D-4F25-BBE9-DEDC2344F813"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFunStatus
    {
        [DispId(1)]
        void GetFunNum(out int plFunNum);

        /// <summary>
        /// The caller supplies an unmanaged buffer together with its length.
        /// </summary>
        [DispId(3)]
        void GetFxStatus([In, Out]System.IntPtr lFxStatus,
            [In]int lLenth,
            [In]int lIndex,
            out int lResult);

        [DispId(4)]
        void GetCurrentPowerPlanName([Out, MarshalAs(UnmanagedType.BStr)]out string pbstrCurrentPowerPlanName);

        [DispId(5)]
        void SetFunToastShowReg([In]int lIndex, [In]int lShowToast);

        [DispId(6)]
        void Reload();
    }
}
