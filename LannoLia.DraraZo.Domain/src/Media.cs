namespace LannoLia.DraraZo.Domain
{
	#region Use

	using System;

	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.Serialization;

	#endregion

	/// <summary>
	/// DataContractSerializer does not run the constructor, so deserialized instances get no
	/// default collections or date.
	/// </summary>
	[DataContract]
	public class Media : INotifyPropertyChanged
	{
	    #region Constructors

	    // ReSharper disable once MemberCanBePrivate.Global
	    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	    public Media()
		{
			// Collections exist from construction so links can be added before the entity is
			// saved; HashSet drops a link already present by equality.
			MediaToAlbums = new HashSet<MediaToAlbum>();
			MediaToTags = new HashSet<MediaToTag>();
			// Starts at a fixed placeholder rather than default(DateTime), year 1, because the
			// property is not nullable and so always holds some date.
			CreationDate = new DateTime(1801, 1, 1);
		}

		#endregion

		/// <summary>
		/// Assigned by the database on insert; it stays 0 on a new instance until saved.
		/// </summary>
		[DataMember]
		[DatabaseGenerated(DatabaseGeneratedOption.Identity)]
		[Key]
		public Int32 Id { get; set; }

		[DataMember]
		public Int32 MediaIdGlobal { get; set; }

		[DataMember]
		[MaxLength(200)]
		public String Name { get; set; }
		
		[DataMember]
		[MaxLength(100)]
		public String Description { get; set; }
		
		/// <summary>
		/// 260 matches the Windows MAX_PATH limit for a full path.
		/// </summary>
		[DataMember]
		[MaxLength(260)]
		public String Path { get; set; }

		[DataMember]
		public DateTime CreationDate { get; set; }

		[DataMember]
		public Boolean IsImage { get; set; }
		
		[DataMember]
		public Boolean IsDeleted { get; set; }
		
		[DataMember]
		public Boolean IsFavorite { get; set; }


		[DataMember]
		public DateTime? Exif_CreationDate { get; set; }

		[DataMember]
		[MaxLength(150)]
		public String Exif_ManufacturerAndModelOfCamera { get; set; }

		[DataMember]
		public Int32? Exif_MediaResolution_X { get; set; }

		[DataMember]
		public Int32? Exif_MediaResolution_Y { get; set; }

		[DataMember]
		public Int32? Exif_OrientationOfCamera { get; set; }

		/// <summary>
		/// The member name gives both the data contract name and the mapped column name; renaming
		/// it changes both.
		/// </summary>
		[DataMember]
		public Double? Exif_GeolocationCoordinates_Lantitude { get; set; }

		[DataMember]
		public Double? Exif_GeolocationCoordinates_Longitude { get; set; }

		[DataMember]
		public Int64? MediaLength { get; set; }

		/// <summary>
		/// Full path to the media directory.
		/// </summary>
		[MaxLength(260)]
		[DataMember]
		public String Directory { get; set; }

		/// <summary>
		/// Flag denoting that the image is private.
		/// <c>True</c> if the image is private; otherwise <c>false</c>.
		/// </summary>
		[DataMember]
		public Boolean IsPrivate { get; set; }

		/// <summary>
		/// Flag denoting that newly added media is duplicate
		/// (already exist in the database)
		/// <c>True</c> if the image with same hash cose added before; otherwise <c>false</c>.
		/// </summary>
		[DataMember]
		public Boolean IsDuplicate { get; set; }


		/// <summary>
		/// Hash code of the file content, 
		/// if not set - needed to compute value
		/// </summary>
		[MaxLength(100)]
		[DataMember]
		public String HashCode { get; set; }

		/// <summary>
		/// Is image reside on removable USB drive
		/// </summary>
		[DataMember]
		public Boolean IsFromUSBDrive { get; set; }

		/// <summary>
		/// Hardware Id of USB drive
		/// </summary>
		[DataMember]
		[MaxLength(100)]
		public String HWID { get; set; }


		/// <summary>
		/// Absolute path to media small preview
		/// </summary>
		[MaxLength(260)]
		[DataMember]
		public String SmallMapPreviewPath { get; set; }

		/// <summary>
		/// Absolute path to media large preview
		/// </summary>
		[MaxLength(260)]
		[DataMember]
		public String LargeMapPreviewPath { get; set; }

		/// <summary>
		/// Date/Time then media was added to database
		/// </summary>
		[DataMember]
		public DateTime? AddToDBDate { get; set; }

		/// <summary>
		/// Flag denoting that media should be shown in series
		/// </summary>
		[DataMember]
		public Boolean IsShowInOneSeries { get; set; }

		/// <summary>
		/// Define progress during scan its folder
		/// </summary>
		[DataMember]
		public Int32 ScanLevel { get; set; }


		#region Computed fields

		/// <summary>
		/// Count tags of the image (tag, that have address to the image or to some album
		/// with poiting address).
		/// </summary>
		[DataMember]
		public Int32 CountTag
		{
			get { return CountTag_Internal; }
			set
			{
				CountTag_Internal = value;
				// Raises on every assignment, even when the value is unchanged.
				OnPropertyChanged("CountTag");
			}
		}

		/// <summary>
		/// Count tags of the image (tag, that have address to the image or to some album
		/// with poiting address) with defined geolocation.
		/// </summary>
		[DataMember]
		public Int32 CountGeoTag
		{
			get { return CountGeoTag_Internal; }
			set
			{
				CountGeoTag_Internal = value;
				OnPropertyChanged("CountGeoTag");
			}
		}

		/// <summary>
		/// Count faces on the image.
		/// </summary>
		[DataMember]
		public Int32 CountFace 
		{
			get { return CountFace_Internal; }
			set
			{
				CountFace_Internal = value;
				OnPropertyChanged("CountFace");
			}
		}

		/// <summary>
		/// The private backing value is a data member too, so each count is serialized twice, under
		/// the public and the internal name.
		/// </summary>
		[DataMember]
		// ReSharper disable once InconsistentNaming
		private Int32 CountTag_Internal { get; set; }

		[DataMember]
		// ReSharper disable once InconsistentNaming
		private Int32 CountGeoTag_Internal { get; set; }

		[DataMember]
		// ReSharper disable once InconsistentNaming
		private Int32 CountFace_Internal { get; set; }

		#endregion

		#region Navigation properties

		[DataMember]
		public virtual ICollection<MediaToAlbum> MediaToAlbums { get; set; }

		[DataMember]
		public virtual ICollection<MediaToTag> MediaToTags { get; set; }

		#endregion

        #region Notification

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local so an unsubscribe between the null check and the call
        /// cannot turn it null.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
	        PropertyChangedEventHandler eventHandler = PropertyChanged;
			if (eventHandler != null)
			{
				eventHandler(this, new PropertyChangedEventArgs(propertyName));
			}
        }

        #endregion
	}
}
