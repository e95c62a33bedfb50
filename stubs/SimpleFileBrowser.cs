// Stand-in for the SimpleFileBrowser asset: NegocioFacturaHandler only imports its namespace.
namespace SimpleFileBrowser
{
    public static class FileBrowser { }
}
