/*
 * Interop declarations of the browser's COM types, built as assembly Microsoft.mshtml in place of
 * the Windows interop assembly, which can't be had here. Each interface is the COM type itself:
 * imported with its interface ID and reached through IDispatch, so a cast of the browser's
 * document queries the object for it and each call goes to the member of that name. Only the
 * members the recipe browser calls are declared.
 */
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        IHTMLSelectionObject selection { get; }

        string title { get; set; }
    }

    [ComImport, Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    [ComImport, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLTxtRange
    {
        string text { get; set; }
    }

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        string innerText { get; set; }
    }

    [ComImport, Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        string title { get; set; }

        IHTMLElement getElementById(string v);
    }

    public interface HTMLDTElement
    {
        string outerHTML { get; set; }
    }
}
