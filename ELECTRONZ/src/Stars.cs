/*
 * Draws a static starfield as light-blue points around the scene. Reset fills a list with random
 * stars and uploads it to a vertex buffer. Draw applies the shared world, view and projection,
 * renders the buffer as a point list, and saves and restores the render states it changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELECTRONZ
{
    public class Stars : DrawableGameComponent
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                Game.Components.Remove(this);
                if (vertexBuffer != null) vertexBuffer.Dispose();
            }
            
            base.Dispose(disposing);
         }
         private VertexBuffer vertexBuffer;
         private VertexDeclaration vertexDeclaration;
         private List<VertexPositionColor> stars = new List<VertexPositionColor>();
         private BasicEffect basicEffect;
         public Stars(Game game) : base(game) { game.Components.Add(this); }
         /// <summary>
         /// Reset runs after base.Initialize because it needs the GraphicsDevice to build the
         /// vertex buffer.
         /// </summary>
         public override void Initialize() { base.Initialize();
             vertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColor.VertexElements);
             Reset();
             basicEffect = new BasicEffect(GraphicsDevice, null);
             basicEffect.EnableDefaultLighting();
             basicEffect.PreferPerPixelLighting = true;
         }
         internal void Reset() {
             stars.Clear();
             Random r = new Random();
             int minStars = 5000, maxDistance = 10000, minDistance = 101;
             // The bound is redrawn on every test, so the star count is at least 5000 and at most
             // 9999.
             for (int i = 0; i < (int)(r.NextDouble() * minStars) + minStars; i++) {
                 stars.Add(CreateNewStar(r, maxDistance, minDistance));
             }
             // The buffer is rebuilt on every Reset, so its size always matches the current star
             // list; the previous one is released.
             if (vertexBuffer != null) vertexBuffer.Dispose();
             vertexBuffer = new VertexBuffer(GraphicsDevice, typeof(VertexPositionColor), stars.Count, BufferUsage.None);
             vertexBuffer.SetData<VertexPositionColor>(stars.ToArray());
         }
         private VertexPositionColor CreateNewStar(Random r, float maxDistance, float minDistance) {
             // Each star is pushed 101 to 10000 units along -Z, then turned by a random yaw and
             // pitch of -90 to 90 degrees. This scatters the stars over the hemisphere facing -Z.
             float distance = -((float)r.NextDouble() * (maxDistance- minDistance) + minDistance);
             Vector3 translation = (
                Matrix.CreateTranslation(new Vector3(0, 0, distance))
                * Matrix.CreateFromYawPitchRoll((float)r.NextDouble() * MathHelper.Pi - MathHelper.PiOver2, (float)r.NextDouble() * MathHelper.Pi - MathHelper.PiOver2, 0)
                ).Translation;
             return new VertexPositionColor(translation, Color.LightBlue);
         }
         public override void Draw(GameTime gameTime) {
             // Any exception while drawing is caught and dropped, so that frame shows no stars.
             try
             {
                 basicEffect.World = ElectronZ.World;
                 basicEffect.View = ElectronZ.View;
                 basicEffect.Projection = ElectronZ.Projection;
                 basicEffect.DiffuseColor = Color.White.ToVector3();
                 basicEffect.Alpha = Color.White.A / 255f;
                 Draw(basicEffect);
                 base.Draw(gameTime);
             }
             catch (Exception) { }
         }
         private void Draw(Effect effect) {
             FillMode savedFillMode = GraphicsDevice.RenderState.FillMode;
             float savedPointSizeMin = GraphicsDevice.RenderState.PointSizeMin;
             // Point fill with a minimum point size of 1 draws each star as a dot at least one
             // pixel wide. Both states are put back afterwards for whatever draws next.
             GraphicsDevice.RenderState.FillMode = FillMode.Point;
             GraphicsDevice.RenderState.PointSizeMin = 1;
             GraphicsDevice.VertexDeclaration = vertexDeclaration;
             GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPositionColor.SizeInBytes);
             effect.Begin();
             foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                 pass.Begin();
                 // There is one point per star, so the primitive count is stars.Count, matching
                 // the buffer built in Reset.
                 GraphicsDevice.DrawPrimitives(PrimitiveType.PointList, 0, stars.Count);
                 pass.End();
             }
             effect.End();
             GraphicsDevice.RenderState.FillMode = savedFillMode;
             GraphicsDevice.RenderState.PointSizeMin = savedPointSizeMin;
         }
    }
}
