using System;
using System.Collections.ObjectModel;
using System.Waf.Foundation;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.DataModels
{
    /// <summary>
    /// The media of one day of the timeline; SelectedMediaIndex -1 clears the day's selection.
    /// </summary>
    public class TimelineGroupDataModel : Model
    {
        private int _selectedMediaIndex = -1;

        public TimelineGroupDataModel(DateTime day)
        {
            Day = day;
        }

        public DateTime Day { get; }

        public ObservableCollection<MediaItemViewModel> Medias { get; } = new ObservableCollection<MediaItemViewModel>();

        public int SelectedMediaIndex
        {
            get { return _selectedMediaIndex; }
            set { SetProperty(ref _selectedMediaIndex, value); }
        }
    }

    /// <summary>
    /// An entry of the tag lists: a category, or a tag or face within it.
    /// </summary>
    public class TagBundle
    {
        public Category Category { get; set; }

        public Tag Tag { get; set; }

        public Face Face { get; set; }
    }
}
