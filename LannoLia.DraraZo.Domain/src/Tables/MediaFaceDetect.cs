namespace LannoLia.DraraZo.Domain.Tables
{
    // Медиафайл, ещё не просмотренный детектором лиц (выборка, не таблица)
    public class MediaFaceDetect
    {
        public int MediaId { get; set; }

        public string MediaPath { get; set; }
    }
}
