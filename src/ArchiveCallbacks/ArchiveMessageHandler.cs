namespace ArchiveCallbacks
{
    /// <summary>
    /// Receives the archive, the entry concerned and the message text for that entry.
    /// </summary>
    public delegate void ArchiveMessageHandler(VF38frk0dDNVu59KIf.PackageArchive archive, IWn8BQrdnoQcnvmgrc.PackageEntry entry, string message);
}
