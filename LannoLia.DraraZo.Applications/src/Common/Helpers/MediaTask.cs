using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using LannoLia.DraraZo.Applications.DTO;

namespace LannoLia.DraraZo.Applications.Common.Helpers
{
    /// <summary>
    /// One unit of scan, delete or private work on a file or on a set of media, kept by
    /// MediaTaskKeeper until it is done.
    /// </summary>
    [DataContract]
    public class MediaTask
    {
        public FileInfo FileInfo
        {
            get { return FilePath == null ? null : new FileInfo(FilePath); }
            set { FilePath = value == null ? null : value.FullName; }
        }

        [DataMember]
        private string FilePath { get; set; }

        [DataMember]
        public StateFiles StateFiles { get; set; }

        [DataMember]
        public List<int> AlbumIds { get; set; } = new List<int>();

        /// <summary>
        /// Media ids, or smart-album ids when smart albums are deleted.
        /// </summary>
        [DataMember]
        public List<int> MediaIds { get; set; } = new List<int>();

        [DataMember]
        public int MediaId { get; set; }

        [DataMember]
        public string MediaPath { get; set; }

        [DataMember]
        public bool DeleteFromPc { get; set; }

        [DataMember]
        public bool IsPrivate { get; set; }

        [DataMember]
        public WhatDelete WhatDelete { get; set; }
    }
}
