/*
 * Static properties expose tag texts and icons. Each text property looks up its key in the
 * embedded TagsResource resources through one ResourceManager and the shared Culture. Each icon
 * property returns a fresh bitmap from Placeholder, so the class holds no state besides the
 * manager and the culture.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace LannoLia.DraraZo.Applications.Resources.Tags
{
    /// <summary>
    /// The display texts of tags in the neutral language (TagsResource.resx). The icons are blank
    /// placeholder images.
    /// </summary>
    public class TagsResource
    {
        /// <summary>
        /// Created on first use of the class. The base name is the namespace-qualified resource
        /// name, and a mismatch makes lookups throw MissingManifestResourceException instead of
        /// returning null.
        /// </summary>
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("LannoLia.DraraZo.Applications.Resources.Tags.TagsResource", typeof(TagsResource).Assembly);

        /// <summary>
        /// Static and shared by all callers. When it is null, lookups follow the thread's current
        /// UI culture and fall back to the neutral texts.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Documents
        {
            // The key is a literal equal to the property name, and a key missing from the
            // resources makes the getter return null.
            get { return ResourceManager.GetString("Documents", Culture); }
        }

        public static string Duplicates
        {
            get { return ResourceManager.GetString("Duplicates", Culture); }
        }

        public static string Family
        {
            get { return ResourceManager.GetString("Family", Culture); }
        }

        public static string Friends
        {
            get { return ResourceManager.GetString("Friends", Culture); }
        }

        public static string Hobbies
        {
            get { return ResourceManager.GetString("Hobbies", Culture); }
        }

        public static string Learning
        {
            get { return ResourceManager.GetString("Learning", Culture); }
        }

        public static string Pets
        {
            get { return ResourceManager.GetString("Pets", Culture); }
        }

        public static string Travel
        {
            get { return ResourceManager.GetString("Travel", Culture); }
        }

        public static string Work
        {
            get { return ResourceManager.GetString("Work", Culture); }
        }

        /// <summary>
        /// Every icon getter builds a new image on each read, so caching or disposing it is up to
        /// the caller.
        /// </summary>
        public static Bitmap IconCat
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconDocument
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconDuplicates
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconFamily
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconFriends
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconHobbies
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconLearning
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconNewTag
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconTravel
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconWork
        {
            get { return Placeholder(); }
        }

        private static Bitmap Placeholder()
        {
            // Uses Bitmap's default 32-bit ARGB pixel format.
            return new Bitmap(32, 32);
        }
    }
}
