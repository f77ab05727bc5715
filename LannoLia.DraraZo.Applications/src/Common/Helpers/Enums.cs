/*
 * Small enumerations used by the helpers: file change states, a file ratio, work priorities per
 * scanning core, and compass directions.
 */
namespace LannoLia.DraraZo.Applications.Common.Helpers
{
    public enum StateFiles
    {
        Create,
        Delete,
        Continue
    }

    public enum RatioFiles
    {
        Part
    }

    public enum CorePriority
    {
        High,
        Medium,
        Low,
        SwCore_High,
        SwCore_Medium,
        SwCore_Low,
        FaceCore_High,
        FaceCore_Medium,
        FaceCore_Low
    }

    public enum WENS
    {
        East,
        West,
        North,
        South
    }
}
