/*
 * Models one square of the game board: its grid coordinates, its world position and a style whose
 * integer value is the number of electrons at which it bursts. ReceiveElectron is where captures
 * happen. It recolors the electrons already in the cell to the newcomer's color and moves score
 * from the old owner to the new one. When the count reaches the style value, Explode throws one
 * electron toward each orthogonal neighbour that is not a Block. Those electrons land in later
 * frames through Electron.Update, which calls ReceiveElectron on the neighbour, so bursts spread
 * as chain reactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace ELECTRONZ
{
    public struct Cell
    {
        /// <summary>
        /// Warrior, Corner, Side and Middle take the values 1 to 4 and serve as burst thresholds.
        /// BlackHole and Block are at or below zero, so any electron they receive is made to vanish
        /// and is not kept.
        /// </summary>
        public enum Styles
        {
            BlackHole = -1,
            Block = 0,
            Warrior,
            Corner,
            Side,
            Middle
        }
        public static Model cellModel;
        
        public Board board;
        public int X;
        public int Y;
        public Vector3 position;

        public Styles cellStyle;
        public List<Electron> electrons;
        public BoundingBox boundingBox;


        public Cell(Board board, int X, int Y, Styles cellStyle)
        {
            this.board = board;
            this.X = X;
            this.Y = Y;
            position = Vector3.Zero;
            // Cells are 10 units wide, the board is centred on the origin, and a larger grid Y
            // gives a lower world Y. With width and height 6, cell (0,0) sits at (-25, 25) and
            // cell (5,5) at (25, -25).
            position.X = (-board.Width / 2f + X) * 10 + 5;
            position.Y = (board.Height / 2f -Y) * 10 - 5;
            this.cellStyle = cellStyle;
            electrons = new List<Electron>();
            Vector3 corner1 = new Vector3(position.X +5, position.Y +5, 1);
            Vector3 corner2 = new Vector3(position.X -5, position.Y -5, 0);
            boundingBox = new BoundingBox(corner2, corner1);
        }
        public void ReceiveElectron(Electron e)
        {
            if (cellStyle <= 0)
            {
                e.Disapear(this);
                return;
            }
            e.position = position;
            // The angle depends on how many electrons are already here: the first gets 30 degrees,
            // then 90, 150 and 210. Electron.DrawElectron tilts each orbit by this angle.
            e.angle = electrons.Count() * 60 + 30;

            // The loop below keeps all electrons in a cell one color, so checking the first is
            // enough. On a capture, the old owner loses and the newcomer's owner gains the count
            // already in the cell; the arriving electron itself is not scored here.
            if (electrons.Count > 0 && electrons[0].color != e.color)
            {
                Player player2 = Player.GetPlayer(electrons[0].color);
                if (player2 != null)
                {
                    // Both forces go to the victim's controller and are skipped when it is the
                    // current player's controller. The died force also needs the score to be at or
                    // below zero.
                    if (Player.CurrentPlayer.Controller != player2.Controller)
                    {
                        player2.Controller.AddForce(ElectronZ.LLF_ElectronLost, ElectronZ.RHF_ElectronLost, ElectronZ.ABS_ElectronLost);
                    }
                    player2.score -= electrons.Count;
                    if (player2.score <= 0 && player2.Controller != Player.CurrentPlayer.Controller)
                    {
                        player2.Controller.AddForce(ElectronZ.LLF_YouDied, ElectronZ.RHF_YouDied, ElectronZ.ABS_YouDied);
                    }
                }
                Player player1 = Player.GetPlayer(e.color);

                if (player1 != null)
                {
                    player1.score += electrons.Count;
                }
               
            }
            
            foreach (Electron electron in electrons)
            {
                electron.color = e.color;
            }
            electrons.Add(e);
            // For example, a Side cell (3) bursts when its third electron arrives. Thrown
            // electrons leave the list at once but land only in later updates.
            if (electrons.Count() >= (int)cellStyle)
            {
                Explode();
                Player.GetPlayer(e.color).Controller.AddForce(ElectronZ.LLF_ElectronPop, ElectronZ.RHF_ElectronPop, ElectronZ.ABS_ElectronPop);
                ElectronZ.soundTrack.PlayCue(ref ElectronZ.soundTrack.pop);
            }
        }

        /// <summary>
        /// Tests left, up, right and down in that order, each time throwing the last electron in
        /// the list and removing it. Only Block neighbours are skipped: a BlackHole neighbour still
        /// receives the electron and destroys it. Any electrons not thrown stay in this cell.
        /// </summary>
        private void Explode()
        {
            if (X > 0)
            {

                if (board.cells[X - 1, Y].cellStyle != Styles.Block)
                {
                    Electron electron = electrons.Last();
                    // Thrown stores a copy of this Cell, but the copy holds the same electrons
                    // list reference, so the later ReceiveElectron adds to the neighbour's real
                    // list.
                    electron.Thrown(ref board.cells[X - 1, Y]);
                    electrons.Remove(electron);
                }
            }
            if (Y > 0)
            {
                if (board.cells[X, Y - 1].cellStyle != Styles.Block )
                {
                    Electron electron = electrons.Last();
                    electron.Thrown(ref board.cells[X, Y - 1]);
                    electrons.Remove(electron);
                }
            }
            if (X < board.Width - 1)
            {
                if (board.cells[X + 1, Y].cellStyle != Styles.Block)
                {
                    Electron electron = electrons.Last();
                    electron.Thrown(ref board.cells[X + 1, Y]);
                    electrons.Remove(electron);
                }
            }
            if (Y < board.Height - 1)
            {
                if (board.cells[X, Y + 1].cellStyle != Styles.Block)
                {
                    Electron electron = electrons.Last();
                    electron.Thrown(ref board.cells[X, Y + 1]);
                    electrons.Remove(electron);
                }
            }
        }

        public void Draw(float? scale)
        {

            Vector3 diffuse;

            foreach (ModelMesh mesh in cellModel.Meshes)
            {
                // The BlackHole and Block meshes show only on cells of that style. CellFrame is
                // hidden on a BlackHole unless that cell is selected, and any other mesh is always
                // drawn.
                if (mesh.Name == "BlackHole" && cellStyle != Styles.BlackHole)
                {
                    continue;
                }
                else if (mesh.Name == "Block" && cellStyle != Styles.Block)
                {
                    continue;
                }
                else if (mesh.Name == "CellFrame" && cellStyle == Styles.BlackHole && (!Board.SelectedCell.HasValue || !Board.SelectedCell.Equals(this)))
                {
                    continue;
                }
                diffuse = Vector3.Zero;

                foreach (BasicEffect be in mesh.Effects)
                {
                    // cellModel is shared by every cell, so the selection tint (halfway between
                    // the current player's color and Snow) is set only for this draw and restored
                    // after mesh.Draw. Because both are struct values, Equals compares the
                    // selected Cell with this one field by field.
                    if (Board.SelectedCell.HasValue && Board.SelectedCell.Equals(this) && mesh.Name != "BlackHole")
                    {
                        diffuse = be.DiffuseColor;
                        be.DiffuseColor = Color.Lerp(Player.CurrentPlayer.Color, Color.Snow, 0.5f).ToVector3();
                    }
                }
                
                foreach (BasicEffect be in mesh.Effects)
                {
                    be.EnableDefaultLighting();
                    be.PreferPerPixelLighting = true;
                    be.World = Matrix.CreateScale(scale ?? 1) * Matrix.CreateTranslation(position);
                    be.Projection = ElectronZ.Projection;
                    be.View = ElectronZ.View;
                }
                mesh.Draw();
                foreach (BasicEffect be in mesh.Effects)
                {
                    if (Board.SelectedCell.HasValue && Board.SelectedCell.Equals(this) && mesh.Name != "BlackHole")
                    {
                        be.DiffuseColor = diffuse;
                    }
                }

            }
        }
    }
}
