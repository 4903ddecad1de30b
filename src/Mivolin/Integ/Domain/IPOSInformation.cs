/*
 * Declares a COM-visible, IDispatch-based interface of paired getters and setters for the
 * point-of-sale site reference, product version, name and vendor.
 */
using System;
using System.Runtime.InteropServices;

namespace Mivolin.Integ.Domain
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("7D59C820-BE7C-4BBF-8993-090EC61A5E85")]
    public interface IPOSInformation
    {
        /// <summary>
        /// Dispatch IDs run from 1 to 8, with each getter followed by its setter, and late-bound
        /// COM clients call by these numbers. Changing them or the Guid breaks existing callers.
        /// </summary>
        [DispId(1)]
        String GetSiteReference();

        [DispId(2)]
        void SetSiteReference(String siteReference);

        [DispId(3)]
        String GetProductVersion();

        [DispId(4)]
        void SetProductVersion(String productVersion);

        [DispId(5)]
        String GetProductName();

        [DispId(6)]
        void SetProductName(String productName);

        [DispId(7)]
        String GetProductVendor();

        [DispId(8)]
        void SetProductVendor(String productVendor);
    }
}
