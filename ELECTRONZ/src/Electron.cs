/*
 * Represents one electron as a self-registering game component. The constructor adds it to the
 * static allElectrons list and to Game.Components, and Dispose takes it out of both. Cell.Explode
 * starts a throw with Thrown, and each Update then swings the electron along a half-turn arc; on
 * landing it is handed to the target cell's ReceiveElectron. Electrons sent to a Block or
 * BlackHole are marked dead through Disapear and shrink away. Draw renders a neutral core plus an
 * orbiting colored ball from the shared ballModel, which is loaded on first use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ELECTRONZ
{
    public class Electron : DrawableGameComponent
    {
        public Vector3 position;
        public float angle;
        public static List<Electron> allElectrons = new List<Electron>();
        private const float rotationSpeed = 4;
        public static Model ballModel;
        /// <summary>
        /// Returns false while any registered electron still has a target cell, that is, while some
        /// throw is still in flight. It returns true for an empty list.
        /// </summary>
        public static bool AreAllStable
        {
            get
            {
                foreach (Electron electron in allElectrons)
                {
                    if (electron.to != null)
                        return false;
                }
                return true;
            }
        }
        public Color color;
        public Cell? to;
        public float rotation;
        /// <summary>
        /// The midpoint of a throw, at z 0; the electron travels half a turn around it to reach the
        /// target.
        /// </summary>
        private Vector3 pivotPoint;
        public bool IsAlive;
        private float scale;
        private Matrix modification;
        private float blowingSpeed;
        // One generator for every throw, so electrons thrown in the same frame get their own speeds.
        private static Random r = new Random();

        public Electron(Game game, Color color) : base(game)
        {
            position = Vector3.Zero;
            angle = 30;
            to = null;
            pivotPoint = Vector3.Zero;
            IsAlive = true;
            scale = 1;
            this.color = color;
            allElectrons.Add(this);
            Game.Components.Add(this);
            Initialize();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                allElectrons.Remove(this);
                Game.Components.Remove(this);
            }
            base.Dispose(disposing);
        }

        public override void Update(GameTime gameTime)
        {
            // A dying electron shrinks by 10% and sinks 0.5 each update. From scale 1 it passes
            // 0.1 after 22 updates and is then disposed, which removes it from allElectrons and
            // the game's components.
            if (!IsAlive)
            {
                scale *= 0.9f;
                position.Z -= 0.5f;
                if (scale <= 0.1f)
                {
                    Dispose();
                    return;
                }
            }
            else
            {
                // Each update rotates the offset from the pivot by modification. After about half
                // a turn z dips below zero, which counts as the landing.
                if (to.HasValue)
                {
                    // move
                    position = Vector3.Add((
                        Matrix.CreateTranslation(Vector3.Subtract(position, pivotPoint))
                        * modification).Translation, pivotPoint);
                    if (position.Z < -0.001f)
                    {
                        Cell cell = to.Value;
                        // to is cleared before ReceiveElectron because that call may burst the
                        // cell and throw this same electron again; the new to set by Thrown must
                        // survive.
                        to = null;
                        position = cell.position;
                        cell.ReceiveElectron(this);
                    }
                }
                rotation = (rotation + rotationSpeed) % 360;
            }
        }
        private void SetColor(Color color)
        {
            foreach (ModelMesh mesh in ballModel.Meshes)
            {
                foreach (BasicEffect be in mesh.Effects)
                {
                    be.DiffuseColor = color.ToVector3();
                }
            }
        }
        public override void Draw(GameTime gameTime)
        {
            if (ballModel == null)
            {
                ballModel = Game.Content.Load<Model>(@"Model\Ball");
                GameColors.SetModelAlpha(ballModel, 0);
            }
            // These states are set on every draw because Stars switches FillMode to Point and
            // PointSizeMin to 1 while it draws.
            GraphicsDevice.RenderState.FillMode = FillMode.Solid;
            GraphicsDevice.RenderState.PointSizeMin = 0;
            DrawCore();
            DrawElectron(color);
           
        }

        private void DrawCore()
        {
            SetColor(GameColors.Neutral);
            foreach (ModelMesh mesh in ballModel.Meshes)
            {
                foreach (BasicEffect be in mesh.Effects)
                {
                    be.EnableDefaultLighting();
                    be.PreferPerPixelLighting = true;
                    be.World = Matrix.CreateScale(0.5f*scale)
                        * Matrix.CreateTranslation(position);
                    be.Projection = ElectronZ.Projection;
                    be.View = ElectronZ.View;
                }
                mesh.Draw();
    
            }
        }

        private void DrawElectron(Color color)
        {
            SetColor(color);
            foreach (ModelMesh mesh in ballModel.Meshes)
            {
                foreach (BasicEffect be in mesh.Effects)
                {

                    be.EnableDefaultLighting();
                    be.PreferPerPixelLighting = true;
                    // The transforms apply in this order: shrink to 0.75, offset 2.5 along X, spin
                    // about Y by rotation (a circle in the X-Z plane), tilt that orbit about Z by
                    // angle, apply the dying scale, then move to position.
                    be.World = Matrix.CreateScale(0.75f) *
                        Matrix.CreateTranslation(new Vector3(2.5f,0,0))
                         * Matrix.CreateRotationY(MathHelper.ToRadians(rotation))
                         * Matrix.CreateRotationZ(MathHelper.ToRadians(angle))
                        * Matrix.CreateScale(scale)
                        * Matrix.CreateTranslation(position);
                    be.Projection = ElectronZ.Projection;
                    be.View = ElectronZ.View;

                }
                mesh.Draw();
                
            }
        }

        public void Thrown(ref Cell to)
        {
            this.to = to;
            pivotPoint = new Vector3(position.X + (to.position.X - position.X) / 2, position.Y + (to.position.Y - position.Y) / 2, 0);
            // ascensionToPivot is 2 to 7. Odd values give 25 - a and even values 25 + a, so the
            // half turn takes 18, 20, 22, 27, 29 or 31 updates; for example, a = 3 gives pi/22 per
            // update.
            float ascensionToPivot = (float)Math.Round(r.NextDouble() * 5) + 2;
            blowingSpeed = MathHelper.Pi / (25 + (ascensionToPivot % 2 == 1 ? -ascensionToPivot : ascensionToPivot));
            // A vertical move rotates about X and a horizontal one about Y, with signs chosen so z
            // rises first and returns to zero at the target. For example, from (-25,25) to
            // (-15,25) the pivot is (-20,25,0) and the rotation about Y is positive.
            if (pivotPoint.X == position.X)
            {
                modification = Matrix.CreateRotationX(pivotPoint.Y < position.Y ? blowingSpeed : -blowingSpeed);
            }
            else if (pivotPoint.Y == position.Y)
            {
                modification = Matrix.CreateRotationY(pivotPoint.X < position.X ? -blowingSpeed : blowingSpeed);
            }
            
        }
        /// <summary>
        /// Called for electrons that reach a Block or BlackHole. Update then runs the
        /// shrink-and-sink removal.
        /// </summary>
        public void Disapear(Cell cell)
        {
            IsAlive = false;
            position = cell.position;
        }
    }
}
