/*
 * Resolves a list of search conditions to media items. Each condition is sorted into an include,
 * refine or exclude group, and the common service turns each group into media ids. The id sets are
 * then combined and the matching elements are loaded. Included ids are deduplicated, and refine
 * ids must match every refine condition and also appear among the included ids. Excluded ids are
 * removed last, and any exception is logged and yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.SearchModule;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.ZZTools.Services;

namespace LannoLia.DraraZo.ZZTools.Search
{
    /// <summary>
    /// Exported through MEF under the search interface; the container builds it with the importing
    /// constructor below.
    /// </summary>
    [Export(typeof(ISearchMediaItems))]
    class SearchMediaItems:ISearchMediaItems
    {
        private IZZToolsCommonService _zzToolsCommonService;
        #region Constructors

        [ImportingConstructor]
        public SearchMediaItems(IZZToolsCommonService zzToolsCommonService)
        {
            _zzToolsCommonService = zzToolsCommonService;
        }
        #endregion

        #region Methods
        /// <summary>
        /// search media by search condition
        /// </summary>
        public List<MediaItemElement> SearchMediaBySearchDataModel(Guid idTransaction,
            List<SearchItemElement> searchItemElements)
        {
            var resultCollection = new List<MediaItemElement>();

            try
            {
                var includedSearchItems = new List<SearchItemElement>();
                var clarifySearchItems = new List<SearchItemElement>();
                var excludedSearchItems = new List<SearchItemElement>();

                // A null list throws here and ends in the catch block with an empty result; items
                // whose operation is none of the three cases are ignored.
                foreach (var item in searchItemElements)
                {
                    switch (item.SearchItemOperation)
                    {
                        case SearchOperation.Include:
                            includedSearchItems.Add(item);
                            break;
                        case SearchOperation.Clarify:
                            clarifySearchItems.Add(item);
                            break;
                        case SearchOperation.Exclude:
                            excludedSearchItems.Add(item);
                            break;
                    }
                }

                var mediaIdCollection = new List<int>();
                // The include query runs only for a non-empty group, while the refine and exclude
                // queries below run even when their groups are empty.
                if (includedSearchItems.Count > 0)
                {
                    mediaIdCollection = _zzToolsCommonService.GetMediaIdByTagId(includedSearchItems);
                }
                var clarifyMediaCollection = _zzToolsCommonService.GetMediaIdByTagId(clarifySearchItems);
                var excludedMediaCollection = _zzToolsCommonService.GetMediaIdByTagId(excludedSearchItems);

                mediaIdCollection = mediaIdCollection.GroupBy(a => a).Select(x => x.First()).ToList();

                var countClarify = clarifySearchItems.Count;
                // Keeps an id only if it occurs once per refine condition; with two conditions and
                // returned ids [5, 7, 5], only 5 remains.
                clarifyMediaCollection = clarifyMediaCollection.GroupBy(a => a).Where(i => i.Count() == countClarify)
                    .Select(x => x.First()).ToList();

                excludedMediaCollection = excludedMediaCollection.GroupBy(a => a).Select(x => x.First()).ToList();

                // Both lists are deduplicated by now, so an id occurring twice in the
                // concatenation is one found in both.
                mediaIdCollection = mediaIdCollection.Concat(clarifyMediaCollection).ToList();

                // The intersection runs whenever refining items are given; when no id survived the
                // refining filter, nothing is left. Without refining items the included ids pass
                // through unfiltered.
                if (clarifySearchItems.Count != 0)
                {
                    // Example: included [3, 5] and refined [5] give [3, 5, 5], leaving [5]; with
                    // refine conditions but no included items the result is always empty.
                    mediaIdCollection = mediaIdCollection.GroupBy(a => a).Where(zz => zz.Count() >= 2).Select(x => x.Key).ToList();
                }

                if (excludedMediaCollection.Count != 0)
                {
                    // Contains scans the excluded list once for each candidate id.
                    mediaIdCollection = mediaIdCollection.Where(itemMedia => !excludedMediaCollection.Contains(itemMedia)).ToList();
                }

                resultCollection = _zzToolsCommonService.GetMediaItemElementsByMediaIds(mediaIdCollection);
            }
            catch (Exception ex)
            {
                // Errors from any step, including the service calls, are logged and the result
                // stays the empty list created at the start, so callers cannot tell a failure from
                // no matches.
                EventLogs.WriteLog(ex, ELS.ERROR_SEARCH_BAD_VALUES);
            }

            return resultCollection;
        }
        #endregion
    }
}
