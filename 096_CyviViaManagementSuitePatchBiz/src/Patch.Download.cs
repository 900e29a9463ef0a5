namespace CyviVia.ManagementSuite.PatchBiz
{
    /// <summary>Stored in Patch.Download: whether the patch file is fetched automatically.</summary>
    public enum DownloadEnum { DAuto = 0, DManual = 1 }
}
