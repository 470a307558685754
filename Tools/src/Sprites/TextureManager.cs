/*
 * Keeps the one global registry of textures, identified by name and group, and loads them through
 * the game's content manager all at once, by group or one by one. Constructing it publishes the
 * static instance that sprites use, and a second construction throws. AllLoaded short-circuits the
 * bulk loads until a new texture is registered.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Tools.Sprites {
    public class TextureManager {
        // Public members
        public static TextureManager textureManager;
        public bool AllLoaded = false;

        // Private members
        private List<ManagedTexture> managedTextures = new List<ManagedTexture>();
        private readonly Microsoft.Xna.Framework.Game Game;

        /// <summary>
        /// Registering a duplicate name and group returns the instance already held, so callers
        /// should keep the returned object rather than their own.
        /// </summary>
        public ManagedTexture RegistrerTexture(ManagedTexture texture) {
            ManagedTexture exist = managedTextures.Find(mt => mt.name == texture.name && mt.group == texture.group);
            if (exist != null) return exist;
            managedTextures.Add(texture);
            AllLoaded = false;
            return texture;
        }

        public TextureManager(Microsoft.Xna.Framework.Game game) {
            if (textureManager != null) throw new Exception("Use only one manager.");
            textureManager = this;
            this.Game = game;
        }

        /// <summary>
        /// Does nothing when no content manager exists or everything is already loaded; after a
        /// full load, LoadGroup is skipped too.
        /// </summary>
        public void LoadAll() {
            if (Game.Content != null && !AllLoaded) {
                foreach (ManagedTexture mt in managedTextures) {
                    LoadTexture(mt);
                }
                AllLoaded = true;
            }
        }

        public void LoadGroup(string groupName) {
            if (Game.Content != null && !AllLoaded) {
                List<ManagedTexture> group = GetGroup(groupName);
                foreach (ManagedTexture mt in group) {
                    LoadTexture(mt);
                }
            }
        }
        public void LoadTexture(ManagedTexture texture) {
            if (!texture.IsLoaded && Game.Content != null) {
                texture.texture2D = Game.Content.Load<Texture2D>(texture.path);
            }
        }

        public List<ManagedTexture> GetGroup(string groupName) {
            List<ManagedTexture> group = managedTextures.FindAll(mt => mt.group == groupName);
            // An unknown group yields an empty list, and that throws rather than loading nothing.
            if (group == null || group.Count == 0) throw new NullReferenceException("This ManagedTexture's Group doesn't exist");
            return group;
        }

        public ManagedTexture GetTexture(string textureName) {
            // Only the name is matched here, so when two groups share a name, the first registered
            // texture wins.
            ManagedTexture texture = managedTextures.Find(mt => mt.name == textureName);
            if (texture == null) throw new NullReferenceException("This ManagedTexture doesn't exist");
            return texture;
        }
    }
}
