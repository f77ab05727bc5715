namespace LannoLia.DraraZo.Applications.Common.CrawlerService
{
    /// <summary>
    /// What a scan request asks for. The client's names for dropped files and folders are the
    /// file and folder scans.
    /// </summary>
    public enum ScanState
    {
        FullScan,
        PartialScan,
        FileScan,
        Stop,
        Pause,
        UnPause,
        RunningSingleFile = FileScan,
        RunningMultipleFile = PartialScan,
        PreciseGmtScan = FileScan,
        LocateFolder = PartialScan
    }

    /// <summary>
    /// Which pictures a full scan takes. MOBILE_PHONE, the client's name, is GreaterThan800.
    /// </summary>
    public enum ImageSizeFilter
    {
        All,
        GreaterThan800,
        None,
        MOBILE_PHONE = GreaterThan800
    }
}
