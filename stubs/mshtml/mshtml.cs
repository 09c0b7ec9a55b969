/*
 * Stand-in for the browser's COM interop assembly Microsoft.mshtml, which can't be had here. It
 * declares only the document, selection and element members the recipe browser reads; on Windows
 * the real interop assembly of the same name takes its place, and the browser's document
 * implements them.
 */
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLSelectionObject selection { get; }

        string title { get; set; }
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string text { get; set; }
    }

    public interface IHTMLElement
    {
        string innerText { get; set; }
    }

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
