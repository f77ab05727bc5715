/*
 * Domain entities are mapped to SQLite tables by reflection. Query fills new objects column by
 * column from matching property names, Insert and Update build their SQL from the entity's simple
 * properties, and Execute runs plain statements. Every public method goes through these helpers,
 * and each helper gets its connection from Open, which runs the schema once per database file
 * before handing the connection back. Media, albums, tags, categories and faces are linked by rows
 * in link tables, and several add methods look for an existing row first so each pair is stored
 * once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.Settings;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.Domain.Tables;
using Microsoft.Data.Sqlite;

namespace LannoLia.DraraZo.Applications.Services
{
    /// <summary>
    /// The catalogue in SQLite (DraraZo.db in the data folder). Each table has the name of its
    /// entity and a column for each of the entity's public simple properties. The schema
    /// (Schema.sql) is created on first use. Every call opens its own connection, so the service
    /// may be used from many threads.
    /// </summary>
    public class EntityService : IEntityService
    {
        /// <summary>
        /// _schemaLock guards _createdFor, the path of the database whose schema has already been
        /// run in this process. If DataFolder points somewhere else, Open runs the schema again for
        /// the new file.
        /// </summary>
        private static readonly object _schemaLock = new object();
        private static string _createdFor;

        /// <summary>
        /// Destinations that count as face tags. A tag whose destination is in neither array counts
        /// as a normal tag.
        /// </summary>
        private static readonly int[] _faceDestinations = { (int)DestinationType.FaceT, (int)DestinationType.Person };
        private static readonly int[] _geoDestinations =
            { (int)DestinationType.Map, (int)DestinationType.PersonMap, (int)DestinationType.GeoT, (int)DestinationType.PlaceT };

        #region Media and albums

        /// <summary>
        /// These are two separate connections and reads, so a write landing between them can leave
        /// the two lists out of step.
        /// </summary>
        public void GetMediaAndMediaToAlbum(out List<Media> medias, out List<MediaToAlbum> mediaToAlbums)
        {
            medias = Query<Media>("SELECT * FROM Media");
            mediaToAlbums = Query<MediaToAlbum>("SELECT * FROM MediaToAlbum");
        }

        public List<Media> RetrieveMediaByAlbumId(int albumId)
        {
            // Gives an empty list when the album has no links or does not exist.
            return Query<Media>("SELECT Media.* FROM Media JOIN MediaToAlbum ON MediaToAlbum.MediaId = Media.Id WHERE MediaToAlbum.AlbumId = @p0", albumId);
        }

        /// <summary>
        /// Stores the media unless its path is known (then it takes the stored id), files it in the
        /// album of its folder, created when missing, and returns that album.
        /// </summary>
        public Album AddMediaIfNotAdded(Media media)
        {
            // Only ordinary albums match, so a smart album with the same path is ignored. A new
            // album is named after the last folder segment, for example C:\Photos\Trip gives Trip,
            // and Insert gives it the Id used for the link below.
            Album album = Query<Album>("SELECT * FROM Album WHERE Path = @p0 AND IsSmartAlbum = 0", media.Directory).FirstOrDefault();
            if (album == null)
            {
                album = new Album { Name = Path.GetFileName(media.Directory), Path = media.Directory };
                Insert(album);
            }
            // Media are matched by exact Path text. When a match is found, the caller's object
            // takes the stored id, but its other fields are not written to the database.
            Media stored = Query<Media>("SELECT * FROM Media WHERE Path = @p0", media.Path).FirstOrDefault();
            if (stored == null)
            {
                Insert(media);
            }
            else
            {
                media.Id = stored.Id;
            }
            // This check keeps a single MediaToAlbum row per pair, so calling the method twice for
            // the same file adds nothing the second time.
            if (Query<MediaToAlbum>("SELECT * FROM MediaToAlbum WHERE MediaId = @p0 AND AlbumId = @p1", media.Id, album.Id).Count == 0)
            {
                Insert(new MediaToAlbum { MediaId = media.Id, AlbumId = album.Id });
            }
            return album;
        }

        public Album RetrieveAlbumByMediaId(int mediaId)
        {
            // The query has no ORDER BY, so for media linked to several albums, whichever row
            // SQLite returns first is taken. Gives null when there is no link.
            return Query<Album>("SELECT Album.* FROM Album JOIN MediaToAlbum ON MediaToAlbum.AlbumId = Album.Id WHERE MediaToAlbum.MediaId = @p0", mediaId).FirstOrDefault();
        }

        public void UpdateMedia(Media media)
        {
            Update(media);
        }

        public void SetMediaGeo(int mediaId, double latitude, double longitude)
        {
            // Only the two coordinate columns change. UpdateMedia, by contrast, rewrites every
            // simple column.
            Execute("UPDATE Media SET Exif_GeolocationCoordinates_Lantitude = @p0, Exif_GeolocationCoordinates_Longitude = @p1 WHERE Id = @p2", latitude, longitude, mediaId);
        }

        /// <summary>
        /// The media in the catalogue that the face and pet detector has not looked at yet.
        /// </summary>
        public List<MediaFaceDetect> GetAllMediaIdForFaceDetector()
        {
            // The aliases make the column names match MediaFaceDetect's properties, which is how
            // Query maps them. SetMediaFaces later sets ScanLevel to 1, and that takes a media off
            // this list.
            return Query<MediaFaceDetect>("SELECT Id AS MediaId, Path AS MediaPath FROM Media WHERE ScanLevel = 0 AND IsDeleted = 0");
        }

        public List<Album> RetrieveAllAlbum()
        {
            return Query<Album>("SELECT * FROM Album");
        }

        public void UpdateAlbum(Album album)
        {
            Update(album);
        }

        public bool AddSmartAlbum(SmartAlbum smartAlbum)
        {
            // Always returns true, because a failed insert throws instead.
            Insert(smartAlbum);
            return true;
        }

        public List<SmartAlbum> GetAllSmartAlbum()
        {
            return Query<SmartAlbum>("SELECT * FROM SmartAlbum");
        }

        public void DeleteSmartAlbum(int smartAlbumId)
        {
            // Deleting an id that does not exist changes nothing and raises no error.
            Execute("DELETE FROM SmartAlbum WHERE Id = @p0", smartAlbumId);
        }

        #endregion

        #region Tags

        public bool AddTag(Tag tag)
        {
            // True only when AddTagInt did not report -1.
            return AddTagInt(tag) != -1;
        }

        /// <summary>
        /// Stores the tag and gives its id, or -1 when it could not be stored.
        /// </summary>
        public int AddTagInt(Tag tag)
        {
            try
            {
                // Insert sets tag.Id from last_insert_rowid, so the value returned is the new
                // row's id. Any exception is logged and turned into -1.
                Insert(tag);
                return tag.Id;
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS._80_AddTag);
                return -1;
            }
        }

        public void ChangeTag(Tag tag)
        {
            Update(tag);
        }

        /// <summary>
        /// Deletes the tag with its links to media, categories, faces and hypotheses.
        /// </summary>
        public void DeleteTagById(int tagId)
        {
            // Each statement runs on its own connection with no transaction, so a failure part way
            // through leaves the earlier deletes in place.
            foreach (string table in new[] { "MediaToTag", "TagToCategory", "TagToFace", "Hypothesis" })
            {
                Execute("DELETE FROM " + table + " WHERE TagId = @p0", tagId);
            }
            // CommunicationTag links two tags, so a row goes when the tag is on either side.
            Execute("DELETE FROM CommunicationTag WHERE TagId = @p0 OR TagId1 = @p0", tagId);
            Execute("DELETE FROM Tag WHERE Id = @p0", tagId);
        }

        public List<TagCategoryBundle> RetriveAllNormalTags()
        {
            // Every tag lands in exactly one of the three lists. It is a face tag or a geo tag by
            // destination, and otherwise it is normal.
            return TagBundles(tag => !_faceDestinations.Contains(tag.Destination) && !_geoDestinations.Contains(tag.Destination));
        }

        public List<TagCategoryBundle> RetriveAllFaceTags()
        {
            return TagBundles(tag => _faceDestinations.Contains(tag.Destination));
        }

        public List<TagCategoryBundle> RetriveAllGeoTags()
        {
            return TagBundles(tag => _geoDestinations.Contains(tag.Destination));
        }

        public List<MediaToTag> GetMediaToTagCollection()
        {
            return Query<MediaToTag>("SELECT * FROM MediaToTag");
        }

        public void AddMediaToTagBy(int mediaId, int tagId)
        {
            // The check and the insert use separate connections, and a pair that is already linked
            // is skipped.
            if (Query<MediaToTag>("SELECT * FROM MediaToTag WHERE MediaId = @p0 AND TagId = @p1", mediaId, tagId).Count == 0)
            {
                Insert(new MediaToTag { MediaId = mediaId, TagId = tagId });
            }
        }

        public void DeleteMediaToTagById(int mediaId, int tagId)
        {
            Execute("DELETE FROM MediaToTag WHERE MediaId = @p0 AND TagId = @p1", mediaId, tagId);
        }

        private List<TagCategoryBundle> TagBundles(Func<Tag, bool> kind)
        {
            // The lookup gives an empty sequence for a tag with no categories, so every tag still
            // gets a bundle. The whole Tag table is read, and the kind filter then runs in memory.
            ILookup<int, int> categories = Query<TagToCategory>("SELECT * FROM TagToCategory").ToLookup(link => link.TagId, link => link.CategoryId);
            return Query<Tag>("SELECT * FROM Tag").Where(kind).Select(tag => new TagCategoryBundle(tag, categories[tag.Id].ToList())).ToList();
        }

        #endregion

        #region Categories

        public void AddCategory(Category category)
        {
            Insert(category);
        }

        public ObservableCollection<Category> RetriveAllCategory()
        {
            // A new in-memory collection is built on every call, so adding to or removing from it
            // does not touch the table.
            return new ObservableCollection<Category>(Query<Category>("SELECT * FROM Category"));
        }

        /// <summary>
        /// Null when no category has the name.
        /// </summary>
        public Category RetriveCategoryByName(string name)
        {
            // If several rows share the name, whichever one SQLite returns first wins.
            return Query<Category>("SELECT * FROM Category WHERE Name = @p0", name).FirstOrDefault();
        }

        /// <summary>
        /// -1 when no category has the name.
        /// </summary>
        public int RetriveCategoryIdByName(string name)
        {
            Category category = RetriveCategoryByName(name);
            return category == null ? -1 : category.Id;
        }

        public bool AddTagToCategory(TagToCategory tagToCategory)
        {
            // Returns true whether the pair was new or already present.
            if (Query<TagToCategory>("SELECT * FROM TagToCategory WHERE CategoryId = @p0 AND TagId = @p1", tagToCategory.CategoryId, tagToCategory.TagId).Count == 0)
            {
                Insert(tagToCategory);
            }
            return true;
        }

        /// <summary>
        /// False when no category has the name. The order is not stored.
        /// </summary>
        public bool AddTagToCategory(string categoryName, int tagId, int order)
        {
            int categoryId = RetriveCategoryIdByName(categoryName);
            // Because of short-circuiting, the link is only attempted for a category that was
            // found. An unknown name returns false and inserts nothing.
            return categoryId != -1 && AddTagToCategory(new TagToCategory { CategoryId = categoryId, TagId = tagId });
        }

        public void DeleteTagToCategory(int tagId, int categoryId)
        {
            Execute("DELETE FROM TagToCategory WHERE TagId = @p0 AND CategoryId = @p1", tagId, categoryId);
        }

        #endregion

        #region Faces

        public List<Face> GetFaces()
        {
            return Query<Face>("SELECT * FROM Face");
        }

        public void AddFace(Face face)
        {
            Insert(face);
        }

        public void UpdateFace(Face face)
        {
            Update(face);
        }

        /// <summary>
        /// Records that the detector has looked at the media and how many faces it found.
        /// </summary>
        public void SetMediaFaces(int mediaId, int countFace)
        {
            // ScanLevel 1 takes the media off GetAllMediaIdForFaceDetector, which lists only rows
            // with ScanLevel 0.
            Execute("UPDATE Media SET ScanLevel = 1, CountFace = @p0 WHERE Id = @p1", countFace, mediaId);
        }

        public void AddHypothesis(Hypothesis hypothesis)
        {
            Insert(hypothesis);
        }

        public void DeleteHypotheses(int tagId)
        {
            // Removes every hypothesis for the tag. DeleteTagById also clears these rows when it
            // deletes the tag.
            Execute("DELETE FROM Hypothesis WHERE TagId = @p0", tagId);
        }

        public List<TagToFace> GetAllFaceToTags()
        {
            return Query<TagToFace>("SELECT * FROM TagToFace");
        }

        public bool AddTagToFace(TagToFace tagToFace)
        {
            Insert(tagToFace);
            // Always returns true, because a failed insert throws instead.
            return true;
        }

        public void DeleteTagToFace(int tagId, int faceId)
        {
            Execute("DELETE FROM TagToFace WHERE TagId = @p0 AND FaceId = @p1", tagId, faceId);
        }

        public List<Hypothesis> GetHypotheses()
        {
            return Query<Hypothesis>("SELECT * FROM Hypothesis");
        }

        #endregion

        #region Application data

        /// <summary>
        /// An empty string when the key is not stored.
        /// </summary>
        public string GetApplicationDataByKey(string key)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, "SELECT Value FROM ApplicationData WHERE Key = @p0", key))
            {
                // The as string cast turns both outcomes into null: the null returned for a
                // missing row and the DBNull returned for a NULL value.
                string value = command.ExecuteScalar() as string;
                return value != null ? value : string.Empty;
            }
        }

        public void WriteToApplicationData(string key, string value)
        {
            // This is a plain insert, so what happens for a key that already exists depends on the
            // schema's keys. Existing keys are changed with UpdateApplicationData.
            Execute("INSERT INTO ApplicationData (Key, Value) VALUES (@p0, @p1)", key, value);
        }

        public void UpdateApplicationData(string key, string value)
        {
            // Changes nothing when the key is missing, so the key has to be written once with
            // WriteToApplicationData first.
            Execute("UPDATE ApplicationData SET Value = @p1 WHERE Key = @p0", key, value);
        }

        #endregion

        #region Storage

        private static SqliteConnection Open()
        {
            // DataFolder is read on every call, so changing it sends later calls to another file.
            string file = Path.Combine(ZZSettings.DataFolder, "DraraZo.db");
            // DefaultTimeout gives commands on this connection 60 seconds, including time spent
            // waiting while another connection holds the database lock.
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, DefaultTimeout = 60 }.ToString());
            // The lock makes the schema run at most once per file even when several threads open
            // connections at the same time. Later calls skip the block and open their connection
            // outside the lock.
            lock (_schemaLock)
            {
                if (_createdFor != file)
                {
                    Directory.CreateDirectory(ZZSettings.DataFolder);
                    connection.Open();
                    // The embedded script runs as a single command, and it runs again on the first
                    // Open in every new process, even when the file already exists. If the
                    // resource is missing, the StreamReader constructor throws.
                    using (Stream stream = typeof(EntityService).Assembly.GetManifestResourceStream("LannoLia.DraraZo.Applications.Services.Schema.sql"))
                    using (var reader = new StreamReader(stream))
                    using (SqliteCommand command = Command(connection, reader.ReadToEnd()))
                    {
                        command.ExecuteNonQuery();
                    }
                    // Set only after the script succeeds, so a failed run is tried again on the
                    // next Open.
                    _createdFor = file;
                    // This connection is already open. The common path below opens its connection
                    // after the lock is released.
                    return connection;
                }
            }
            connection.Open();
            return connection;
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                // Parameters are named by position, so values[0] is @p0 and values[1] is @p1. The
                // SQL text and the order of the arguments must match.
                command.Parameters.AddWithValue("@p" + i, ToDb(values[i]));
            }
            return command;
        }

        private static void Execute(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Columns map to properties through GetProperty, which matches names exactly and
        /// case-sensitively. Columns with no matching property, and NULL values, are skipped, so
        /// those properties keep the defaults set by new T.
        /// </summary>
        private static List<T> Query<T>(string sql, params object[] values) where T : new()
        {
            var result = new List<T>();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var entity = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                        if (property != null && property.CanWrite && !reader.IsDBNull(i))
                        {
                            // FromDb turns what the reader gives, such as long, double, string or
                            // byte[], into the property's type.
                            property.SetValue(entity, FromDb(reader.GetValue(i), property.PropertyType));
                        }
                    }
                    result.Add(entity);
                }
            }
            return result;
        }

        /// <summary>
        /// Inserts the entity into its table and gives it the new id.
        /// </summary>
        private static void Insert<T>(T entity)
        {
            // Id is left out so that SQLite assigns it, and the second statement returns the new
            // rowid. For example, a type whose other simple properties are A and B gives INSERT
            // INTO T (A, B) VALUES (@p0, @p1); SELECT last_insert_rowid();
            List<PropertyInfo> columns = Columns(typeof(T)).Where(property => property.Name != "Id").ToList();
            string sql = "INSERT INTO " + typeof(T).Name + " (" + string.Join(", ", columns.Select(column => column.Name)) + ") VALUES (" +
                string.Join(", ", columns.Select((column, i) => "@p" + i)) + "); SELECT last_insert_rowid();";
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = Command(connection, sql, columns.Select(column => column.GetValue(entity)).ToArray()))
            {
                // The entity must have a settable int Id. The long rowid from ExecuteScalar is
                // narrowed to int.
                typeof(T).GetProperty("Id").SetValue(entity, (int)(long)command.ExecuteScalar());
            }
        }

        private static void Update<T>(T entity)
        {
            List<PropertyInfo> columns = Columns(typeof(T)).Where(property => property.Name != "Id").ToList();
            // @p0 to @p(n-1) are the columns other than Id, and @pn is the Id. For example, three
            // columns give SET A = @p0, B = @p1, C = @p2 WHERE Id = @p3.
            string sql = "UPDATE " + typeof(T).Name + " SET " + string.Join(", ", columns.Select((column, i) => column.Name + " = @p" + i)) +
                " WHERE Id = @p" + columns.Count;
            // Every simple column is written, so any field the caller left at its default
            // overwrites the stored value.
            Execute(sql, columns.Select(column => column.GetValue(entity)).Concat(new[] { typeof(T).GetProperty("Id").GetValue(entity) }).ToArray());
        }

        /// <summary>
        /// The public read-write properties of simple types; navigation properties are left out.
        /// </summary>
        private static IEnumerable<PropertyInfo> Columns(Type type)
        {
            // Enum, decimal and Guid properties are not primitive, so they are left out and never
            // stored.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(property =>
            {
                // A Nullable<T> counts as T, so int? is stored like int.
                Type valueType = Nullable.GetUnderlyingType(property.PropertyType);
                if (valueType == null)
                {
                    valueType = property.PropertyType;
                }
                return property.CanRead && property.CanWrite &&
                       (valueType.IsPrimitive || valueType == typeof(string) || valueType == typeof(DateTime) || valueType == typeof(byte[]));
            });
        }

        private static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            // DateTime is stored as ISO 8601 round-trip text that keeps the kind, which FromDb
            // parses back with RoundtripKind. A null becomes DBNull so the column is written as
            // NULL.
            return value is DateTime dateTime ? dateTime.ToString("o", CultureInfo.InvariantCulture) : value;
        }

        private static object FromDb(object value, Type type)
        {
            Type valueType = Nullable.GetUnderlyingType(type);
            if (valueType == null)
            {
                valueType = type;
            }
            if (valueType == typeof(DateTime))
            {
                // Expects the column to hold text written by ToDb.
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (valueType == typeof(bool))
            {
                // SQLite has no boolean type. Integers come back as long, and any non-zero value
                // counts as true.
                return (long)value != 0;
            }
            // Other values go through ChangeType, so a long 5 read for an int property becomes the
            // int 5. Byte arrays are returned as read.
            return valueType == typeof(byte[]) ? value : Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
