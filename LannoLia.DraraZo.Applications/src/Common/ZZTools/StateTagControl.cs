using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Applications.Common.ZZTools
{
    /// <summary>
    /// How a tag's check box shows for the selected media: set on all of them, on some, or on
    /// none. TagId -1 with IsChecked false resets every tag; TagIds then lists the tags present.
    /// </summary>
    [DataContract]
    public class StateTagControl
    {
        public StateTagControl(int tagId, StateControls stateControl) : this(tagId, stateControl, true)
        {
        }

        public StateTagControl(int tagId, StateControls stateControl, bool isChecked) : this(tagId, stateControl, isChecked, new List<int>())
        {
        }

        public StateTagControl(int tagId, StateControls stateControl, bool isChecked, List<int> tagIds)
        {
            TagId = tagId;
            StateControl = stateControl;
            IsChecked = isChecked;
            TagIds = tagIds;
        }

        [DataMember]
        public int TagId { get; set; }

        [DataMember]
        public StateControls StateControl { get; set; }

        [DataMember]
        public bool IsChecked { get; set; }

        [DataMember]
        public List<int> TagIds { get; set; }
    }
}
