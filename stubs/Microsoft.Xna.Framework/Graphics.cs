// Stand-in for the XNA Framework 3.1's graphics device: nothing is rendered; each draw is written
// down for the "screen" command, an immediate sprite batch's draws at once, through the effect pass
// then begun, and a deferred one's at its End, with its own shader.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics {
    public enum FillMode { Point, Solid }
    public enum PrimitiveType { PointList }
    public enum BufferUsage { None }
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { None }
    public enum SpriteEffects { None }

    public struct Viewport {
        public int Width, Height;
        public float AspectRatio { get { return Width / (float)Height; } }
        public Rectangle TitleSafeArea { get { return new Rectangle(0, 0, Width, Height); } }
    }

    public class RenderState {
        public FillMode FillMode = FillMode.Solid;
        public float PointSizeMin;
    }

    public class GraphicsDevice {
        internal GraphicsDevice(int width, int height) { Viewport = new Viewport { Width = width, Height = height }; }
        public Viewport Viewport { get; private set; }
        public RenderState RenderState { get; } = new RenderState();
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStream[] Vertices { get; } = { new VertexStream() };
        /// <summary>
        /// Clear ignores the colour and Present does nothing; in XNA they fill and show the back
        /// buffer.
        /// </summary>
        public void Clear(Color color) { }
        public void Present() { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) {
            Display.Add("points " + primitiveCount);
        }
    }

    public class VertexStream {
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride) { }
    }

    public struct VertexElement { }

    public class VertexDeclaration {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }

    public struct VertexPositionColor {
        public VertexPositionColor(Vector3 position, Color color) { }
        public static readonly VertexElement[] VertexElements = new VertexElement[2];
        public const int SizeInBytes = 16;
    }

    public class VertexBuffer {
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage) { }
        public void SetData<T>(T[] data) { }
        public void Dispose() { }
    }

    public class Texture2D {
        internal string AssetName;
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public void SetData<T>(T[] data) { }
    }

    public class SpriteFont {
        /// <summary>
        /// Every character takes a fixed 8 by 16 cell, so two lines of 2 and 3 characters measure
        /// 24 by 32, unlike XNA, which uses the font's glyph widths and line spacing.
        /// </summary>
        private const int CellWidth = 8, CellHeight = 16;
        public Vector2 MeasureString(string text) {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);
            return new Vector2(longest * CellWidth, lines.Length * CellHeight);
        }
    }

    public class SpriteBatch {
        private bool begun, immediate;
        private readonly List<string> batch = new List<string>();
        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        public void Begin() { Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None); }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) {
            if (begun) throw new InvalidOperationException("Begin cannot be called again until End has been called.");
            begun = true;
            immediate = sortMode == SpriteSortMode.Immediate;
        }
        public void End() {
            Check();
            foreach (string line in batch) Display.Add(line);
            batch.Clear();
            begun = false;
        }

        /// <summary>
        /// Only the top-left corner (position minus origin times scale) and the colour are written;
        /// the source rectangle, rotation, effects and depth are ignored, while XNA draws with all
        /// of them.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
                         Vector2 origin, float scale, SpriteEffects effects, float layerDepth) {
            Add(texture, position - origin * scale, color);
        }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
                         float rotation, Vector2 origin, SpriteEffects effects, float layerDepth) {
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            Add(texture, new Vector2(destinationRectangle.X - origin.X * destinationRectangle.Width / source.Width,
                                     destinationRectangle.Y - origin.Y * destinationRectangle.Height / source.Height), color);
        }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) {
            Check();
            Queue("text \"" + text.Replace("\n", "\\n") + "\" at " + Display.Numbers(position.X, position.Y)
                  + " colour " + Display.Colour(color));
        }

        private void Add(Texture2D texture, Vector2 topLeft, Color color) {
            Check();
            string line = "sprite " + texture.AssetName + " at " + Display.Numbers(topLeft.X, topLeft.Y) + " colour " + Display.Colour(color);
            if (immediate && Display.ActiveEffect != null) line += " effect" + Display.ActiveEffect.Parameters;
            Queue(line);
        }
        private void Queue(string line) {
            if (immediate) Display.Add(line);
            else batch.Add(line);
        }
        private void Check() {
            if (!begun) throw new InvalidOperationException("Begin must be called before End, Draw and DrawString.");
        }
    }
}
