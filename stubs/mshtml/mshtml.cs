// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml.dll), which cannot be had here.
// Only the members ShareCenterPage uses. They are declared as the MSHTML dispinterfaces with their
// real IIDs and DISPIDs, so casting WebBrowser.Document to HTMLDocument works on Windows.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        [DispId(1004)]
        IHTMLElement body { get; }

        [DispId(1075)]
        IHTMLElement documentElement { get; }
    }

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        [DispId(-2147417611)]
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags);

        [DispId(-2147418038)]
        IHTMLStyle style { get; }
    }

    [ComImport, Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLStyle
    {
        [DispId(-2147413102)]
        string overflow { get; set; }
    }
}
