
namespace LannoLia.DraraZo.ZZTools.Default
{
    /// <summary>
    /// Creates the default categories and tags once.
    /// </summary>
    public interface IDefaultConstructor
    {
        void AddTagAndCategory();
    }
}
