// Stand-in for the XNA Framework's content manager, which no package registry serves for this
// platform (net48 on Mono). Instead of compiled .xnb files it reads source assets: an asset name
// (no extension, '\' or '/' separators, relative to the working folder or absolute) finds the file of
// that name with any extension, loaded by the requested type: Texture2D from an image
// (png/bmp/jpg), SpriteFont from a .spritefont XML description (FontName, Size, optional Style),
// and Model from a placeholder OBJ subset ("o <name>" starts a mesh, "v x y z" adds a vertex,
// other lines are ignored). Assets are cached by full path until Unload.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Content
{
    [Serializable]
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }

        public ContentLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class ContentManager
    {
        private static readonly string[] imageExtensions = { ".png", ".bmp", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };
        private readonly Dictionary<string, object> assets;

        /// <summary>
        /// The provider is only checked for null and never used here, whereas XNA's ContentManager
        /// gets the graphics device service from it.
        /// </summary>
        public ContentManager(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            bool windows = Path.DirectorySeparatorChar == '\\';
            assets = new Dictionary<string, object>(windows ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
        }

        public T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                throw new ArgumentNullException("assetName");
            }
            // Names resolve against the working folder, because this stub has no RootDirectory,
            // unlike XNA's ContentManager, which loads relative to its RootDirectory.
            string path = Path.GetFullPath(Normalize(assetName));
            object asset;
            if (!assets.TryGetValue(path, out asset))
            {
                asset = Read(typeof(T), FindFile(path, typeof(T), assetName), assetName);
                assets.Add(path, asset);
            }
            if (!(asset is T))
            {
                throw new ContentLoadException("Asset '" + assetName + "' was loaded as " + asset.GetType().Name + ", not as " + typeof(T).Name + ".");
            }
            return (T)asset;
        }

        public void Unload()
        {
            foreach (object asset in assets.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            assets.Clear();
        }

        private static string Normalize(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        private static string FindFile(string path, Type type, string assetName)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileName(path);
            List<string> found = new List<string>();
            if (folder != null && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(Path.GetFileName(file), name, StringComparison.OrdinalIgnoreCase))
                    {
                        found.Add(file);
                    }
                }
            }
            if (found.Count == 0)
            {
                throw new ContentLoadException("Asset '" + assetName + "' was not found (no file " + path + ".*).");
            }
            // Several files of that name: an exact-case name first, then the type's own extension.
            found.Sort((a, b) => Rank(a, name, type) != Rank(b, name, type) ? Rank(b, name, type) - Rank(a, name, type) : string.CompareOrdinal(a, b));
            return found[0];
        }

        private static int Rank(string file, string name, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            bool fits = type == typeof(SpriteFont) ? extension == ".spritefont"
                : type == typeof(Model) ? extension == ".obj"
                : Array.IndexOf(imageExtensions, extension) >= 0;
            return (Path.GetFileNameWithoutExtension(file) == name ? 2 : 0) + (fits ? 1 : 0);
        }

        private static object Read(Type type, string file, string assetName)
        {
            try
            {
                if (type == typeof(Texture2D))
                {
                    return ReadTexture(file);
                }
                if (type == typeof(SpriteFont))
                {
                    return ReadFont(file);
                }
                if (type == typeof(Model))
                {
                    return ReadModel(file);
                }
            }
            catch (Exception e) when (!(e is ContentLoadException))
            {
                throw new ContentLoadException("Asset '" + assetName + "' could not be read from " + file + ": " + e.Message, e);
            }
            throw new ContentLoadException("Asset '" + assetName + "': assets of type " + type.Name + " cannot be loaded.");
        }

        private static Texture2D ReadTexture(string file)
        {
            // Read through memory and copied, so the file is not kept locked.
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(file)))
            using (SD.Bitmap image = new SD.Bitmap(stream))
            {
                return new Texture2D(image);
            }
        }

        private static SpriteFont ReadFont(string file)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(file);
            XmlNode name = document.SelectSingleNode("//*[local-name()='FontName']");
            XmlNode size = document.SelectSingleNode("//*[local-name()='Size']");
            XmlNode style = document.SelectSingleNode("//*[local-name()='Style']");
            float points;
            if (size == null || !float.TryParse(size.InnerText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out points) || points <= 0)
            {
                throw new ContentLoadException("The font description " + file + " has no valid Size.");
            }
            SD.FontStyle fontStyle;
            if (style == null || !Enum.TryParse(style.InnerText.Trim(), true, out fontStyle))
            {
                fontStyle = SD.FontStyle.Regular;
            }
            return new SpriteFont(name == null ? "" : name.InnerText.Trim(), points, fontStyle);
        }

        private static Model ReadModel(string file)
        {
            List<ModelMesh> meshes = new List<ModelMesh>();
            string name = Path.GetFileNameWithoutExtension(file);
            bool named = false;
            List<Vector3> points = new List<Vector3>();
            int lineNumber = 0;
            foreach (string line in File.ReadAllLines(file))
            {
                lineNumber++;
                string text = line.Trim();
                string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "o")
                {
                    AddMesh(meshes, name, named, points);
                    name = text.Substring(1).Trim();
                    named = true;
                    points = new List<Vector3>();
                }
                else if (words[0] == "v")
                {
                    float x = 0, y = 0, z = 0;
                    if (words.Length < 4 || !ParseFloat(words[1], ref x) || !ParseFloat(words[2], ref y) || !ParseFloat(words[3], ref z))
                    {
                        throw new ContentLoadException(file + " line " + lineNumber + ": a vertex needs three numbers.");
                    }
                    points.Add(new Vector3(x, y, z));
                }
            }
            AddMesh(meshes, name, named, points);
            return new Model(meshes);
        }

        private static bool ParseFloat(string text, ref float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static void AddMesh(List<ModelMesh> meshes, string name, bool named, List<Vector3> points)
        {
            if (named || points.Count > 0)
            {
                BoundingSphere sphere = points.Count > 0 ? BoundingSphere.CreateFromPoints(points) : new BoundingSphere(Vector3.Zero, 0f);
                meshes.Add(new ModelMesh(name, sphere));
            }
        }
    }
}
