using System;
using System.Collections.Generic;
using LannoLia.DraraZo.Applications.Common.ItemElement;

namespace LannoLia.DraraZo.ZZTools.Search
{
    /// <summary>
    /// Finds the media that a set of search terms selects.
    /// </summary>
    public interface ISearchMediaItems
    {
        List<MediaItemElement> SearchMediaBySearchDataModel(Guid idTransaction, List<SearchItemElement> searchItemElements);
    }
}
