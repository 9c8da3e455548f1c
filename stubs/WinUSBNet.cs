// Stand-in for the namespace of the WinUSBNet package, which no registry here serves. Nothing of
// the package is called; only its namespace is named.

namespace WinUSBNet
{
}
