/*
 * Callback signature that reports a text message about one entry in a SharpZipLib zip archive.
 */
namespace ArchiveCallbacks
{
    public delegate void ArchiveMessageHandler(ICSharpCode.SharpZipLib.Zip.ZipFile archive, ICSharpCode.SharpZipLib.Zip.ZipEntry entry, string message);
}
