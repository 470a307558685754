/*
 * Describes one texture by group, name and file path, with its Texture2D set later. IsLoaded
 * reports whether that texture has been assigned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Tools.Sprites
{
    public class ManagedTexture
    {
        public readonly String group;
        public readonly String name;
        public readonly String path;
        public Texture2D texture2D;
        /// <summary>
        /// A null texture2D means the texture is not loaded yet.
        /// </summary>
        public bool IsLoaded { get { return texture2D != null; } }
        public ManagedTexture(String group, String name, String path)
        {
            this.group = group;
            this.name = name;
            this.path = path;
        }
    }
}
