/*
 * Static properties give category display texts and icons. Each text property looks up its key in
 * the embedded CategoryResource resources through one shared ResourceManager, using the Culture
 * property. Each icon property returns a bitmap from Placeholder.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace LannoLia.DraraZo.Applications.Resources.Category
{
    /// <summary>
    /// The display texts of category in the neutral language (CategoryResource.resx). The icons are blank
    /// placeholder images.
    /// </summary>
    public class CategoryResource
    {
        /// <summary>
        /// Built once, when the class is first used. If the base name does not match the embedded
        /// resource's full name, lookups throw MissingManifestResourceException instead of
        /// returning text.
        /// </summary>
        public static ResourceManager ResourceManager { get; } =
            new ResourceManager("LannoLia.DraraZo.Applications.Resources.Category.CategoryResource", typeof(CategoryResource).Assembly);

        /// <summary>
        /// Null until set, and then lookups use the thread's current UI culture. Setting it changes
        /// the result of every text property at once, for all callers.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Face_AllFace
        {
            // The key is a literal equal to the property name. It gives null when no resource set
            // for the culture or its fallbacks holds the key.
            get { return ResourceManager.GetString("Face_AllFace", Culture); }
        }

        public static string Face_Favorites
        {
            get { return ResourceManager.GetString("Face_Favorites", Culture); }
        }

        public static string Face_WhoIsThis
        {
            get { return ResourceManager.GetString("Face_WhoIsThis", Culture); }
        }

        public static string GeoT_Favorites
        {
            get { return ResourceManager.GetString("GeoT_Favorites", Culture); }
        }

        public static string TagT_PlacesAndTravel
        {
            get { return ResourceManager.GetString("TagT_PlacesAndTravel", Culture); }
        }

        public static string TagT_Smart
        {
            get { return ResourceManager.GetString("TagT_Smart", Culture); }
        }

        public static string TagT_TagCategory
        {
            get { return ResourceManager.GetString("TagT_TagCategory", Culture); }
        }

        public static Bitmap IconFace_AllFace
        {
            // Each read allocates a separate Bitmap. Two reads never share an instance, and every
            // caller owns, and may dispose, the one it receives.
            get { return Placeholder(); }
        }

        public static Bitmap IconFace_Favorites
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconFace_WhoIsThis
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconTagT_Favorites
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconTagT_PlacesAndTravel
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconTagT_Smart
        {
            get { return Placeholder(); }
        }

        public static Bitmap IconTagT_TagCategory
        {
            get { return Placeholder(); }
        }

        private static Bitmap Placeholder()
        {
            // The size constructor uses Bitmap's default 32-bit ARGB pixel format.
            return new Bitmap(32, 32);
        }
    }
}
