/*
 * Declares an internal contract whose implementers expose one parameterless Refresh method
 * returning nothing.
 */
using USBTestCS;
using WinUSBNet;
using System.Windows.Forms;


internal interface IRefreshable
{
    void Refresh();
}
