/*
 * A single-value enumeration naming what a search looks for.
 */
namespace LannoLia.DraraZo.Applications.Common.SearchModule
{
    public enum SearchObject
    {
        TagObject
    }
}
