// Stand-in for the XNA Framework 3.1's content pipeline: assets are read from the program's own
// folder (a PNG for a texture, a text file of mesh names for a model; a font or an effect only
// needs to exist), and each is loaded once.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Content {
    using Microsoft.Xna.Framework.Graphics;

    public class ContentManager {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();
        public string RootDirectory = "";

        /// <summary>Resolves a path given with backslashes against the program's own folder.</summary>
        internal static string Resolve(string path) {
            return Path.Combine(AppContext.BaseDirectory, path.Replace('\\', '/'));
        }

        public T Load<T>(string assetName) {
            object asset;
            if (loaded.TryGetValue(assetName, out asset)) return (T)asset;
            string name = assetName.Replace('\\', '/');
            string extension = typeof(T) == typeof(Texture2D) ? ".png" : typeof(T) == typeof(Model) ? ".txt"
                             : typeof(T) == typeof(SpriteFont) ? ".spritefont" : ".fx";
            string file = Resolve(Path.Combine(RootDirectory, name + extension));
            if (!File.Exists(file)) throw new FileNotFoundException("Error loading \"" + assetName + "\". File not found.");
            if (typeof(T) == typeof(Texture2D)) {
                byte[] header = new byte[24];
                using (FileStream stream = File.OpenRead(file)) stream.ReadExactly(header);
                asset = new Texture2D(null, BigEndian(header, 16), BigEndian(header, 20)) { AssetName = name };
            }
            else if (typeof(T) == typeof(Model)) asset = new Model(name, File.ReadAllLines(file));
            else if (typeof(T) == typeof(SpriteFont)) asset = new SpriteFont();
            else asset = new Effect();
            loaded[assetName] = asset;
            return (T)asset;
        }

        private static int BigEndian(byte[] bytes, int offset) {
            return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
        }
    }
}
