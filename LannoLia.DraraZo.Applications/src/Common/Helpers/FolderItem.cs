using System;
using System.Collections.Generic;

namespace LannoLia.DraraZo.Applications.Common.Helpers
{
    /// <summary>
    /// A path cut into its folder and file names, so that one path can be checked to lie under
    /// another segment by segment.
    /// </summary>
    public class FolderItem
    {
        public FolderItem(string fullPath)
        {
            Path = fullPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public IList<string> Path { get; }
    }
}
