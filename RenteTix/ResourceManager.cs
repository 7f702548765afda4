using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace RenteTix
{
    internal static class ResourceManager
    {
        private static Dictionary<string, Image> images;
       
        static ResourceManager()
        {
            images = new Dictionary<string, Image>();
        }

        public static Image GetImage(string name)
        {
            Image image;
            // Loaded images stay cached for the process lifetime and are shared, so callers must
            // not dispose them. The dictionary is not locked, so concurrent first loads can
            // collide on Add.
            if (!images.TryGetValue(name, out image))
            {
                // Get the Image resource.
                var assembly = Assembly.GetExecutingAssembly();
                // Resource names are namespace-qualified, e.g. "icon.png" is looked up as
                // "RenteTix.icon.png"; an unknown name gives a null stream.
                Stream resource = assembly.GetManifestResourceStream("RenteTix." + name);
                image = Image.FromStream(resource);

                images.Add(name, image);
            }

            return image;
        }
    }
}
