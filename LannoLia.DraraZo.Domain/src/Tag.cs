using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // "Теги для привязки к медиафайлам"
    [DataContract]
    public class Tag : System.ComponentModel.INotifyPropertyChanged
    {
        // Конструктор
        public Tag()
        {
            // Navigation collections start empty, never null, so links can be added to a new tag
            // before it is saved or loaded.
            this.CommunicationTags = new HashSet<CommunicationTag>();
            this.CommunicationTags1 = new HashSet<CommunicationTag>();
            this.MediaToTags = new HashSet<MediaToTag>();
            this.TagToCategories = new HashSet<TagToCategory>();
            this.Persons = new HashSet<TagToFace>();
            // Local time, not UTC, so comparing this value across machines depends on each
            // machine's time zone.
            this.LastTimeUseTag = DateTime.Now;
            // Значения по умолчанию для даты рождения
            this.PersonBirdthDay = new DateTime(2000, 01, 01);
            this.IsSearchOnly = false;
            this.IsMultiLanguage = false;
        }

        // "ID (INTERNAL)"
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        // "Глобальный тэг"
        [DataMember]
        // "Тэг будет доступен на всех машинах в сети. Идентификатор машины устанавливается"
        public int TagIdGlobal { get; set; }

        // "Имя тэга"
        [DataMember]
        // "Имя тэга, который хранится в БД"
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Name { get; set; }

        // "Описание"
        [DataMember]
        // "Развернутое описание тэга"
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Description { get; set; }

        // "Спецификация"
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        [DataMember]
        // "Дополнительная спецификация для тэга. Может использоваться для системных и фильтрующих назначений"
        public string Specification { get; set; }

        // "Последнее время использования"
        [DataMember]
        public DateTime LastTimeUseTag { get; set; }

        // "Рейтинг"
        [DataMember]
        // "Рейтинг самого тэга по его важности"
        public int RatingTag { get; set; }

        // "Предварительный просмотр (INTERNAL)"
        [DataMember(Name = "PreviewImage_Internal")]
        [System.ComponentModel.DataAnnotations.MaxLength]
        [System.ComponentModel.DataAnnotations.Schema.Column(TypeName = "image")]
        private byte[] PreviewImage_Internal { get; set; }

        /// <summary>
        /// Only PreviewImage raises this event. Every other property changes without notifying
        /// listeners.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // "Предварительный просмотр"
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength]
        [System.ComponentModel.DataAnnotations.Schema.Column(TypeName = "image")]
        public byte[] PreviewImage
        {
            get
            {
                // Returns the stored array itself rather than a copy, so editing its bytes changes
                // the tag's image without raising PropertyChanged.
                return this.PreviewImage_Internal;
            }
            set
            {
                // The event fires on every assignment, even when the same array or null is set
                // again. Listeners must tolerate repeated notifications.
                this.PreviewImage_Internal = value;
                this.OnPropertyChanged("PreviewImage");
            }
        }

        /// <summary>
        /// Protected and virtual so a derived class can hook or replace the notification. With no
        /// subscribers it does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copy the handler first so a listener that unsubscribes on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        // "Назначение применения тэга: анализ по папкам 1(файловая структура); анализ по группам 2(программа); анализ через путь 3(файловая структура+программа);удаление файлов 4"
        [DataMember]
        public int Destination { get; set; }

        // "Скрыть тэг"
        [DataMember]
        public bool IsHide { get; set; }

        // "Иконка"
        [DataMember]
        public int? IconId { get; set; }

        [DataMember]
        // "Тэг не привязывается в редакторе, а используется только для фильтрации"
        public bool IsSearchOnly { get; set; }

        [DataMember]
        public bool IsMultiLanguage { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string FirstName { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string LastName { get; set; }

        // "E-Mail"
        [DataMember]
        // "E-Mail тэга, обычно для группы или для человека если есть"
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Email { get; set; }


        // "День рождения"
        [DataMember]
        // "Для человека"
        public DateTime PersonBirdthDay { get; set; }

        /// <summary>
        /// Null means no coordinates are set. Latitude and Longitude are independent, so one may be
        /// null while the other has a value.
        /// </summary>
        [DataMember]
        public Nullable<double> Latitude { get; set; }

        [DataMember]
        public Nullable<double> Longitude { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Country { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Region { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Town { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Street { get; set; }

        [DataMember]
        public virtual ICollection<CommunicationTag> CommunicationTags { get; set; }

        [DataMember]
        public virtual ICollection<CommunicationTag> CommunicationTags1 { get; set; }

        [DataMember]
        public virtual IconTag IconTag { get; set; }

        [DataMember]
        public virtual ICollection<MediaToTag> MediaToTags { get; set; }

        [DataMember]
        public virtual ICollection<TagToCategory> TagToCategories { get; set; }

        [DataMember]
        public virtual ICollection<TagToFace> Persons { get; set; }

    }
}
