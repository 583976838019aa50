/*
 * An IDispatch COM interface bound by its GUID that declares no members.
 */
using System.Runtime.InteropServices;

#nullable disable
[ComImport]
[Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IWebBrowser2
{
}
