namespace LannoLia.DraraZo.Applications.Common.CrawlerService
{
    public enum ScanState
    {
        FullScan,
        PartialScan,
        FileScan,
        Stop,
        Pause,
        UnPause
    }

    public enum ImageSizeFilter
    {
        All,
        GreaterThan800,
        None
    }
}
