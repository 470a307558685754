/*
 * Holds a rectangular grid of cells built from a text level resource, and draws it as a game
 * component. SelectBoard is the single entry for switching levels: it disposes every electron and
 * empties the cells through FlushBoard, then rebuilds the grid in LoadBoard and sets the camera
 * distance from SelectCameraZ. LoadBoard works out each plain cell's style from how many open
 * neighbours it has. The static SelectedCell and BoardAlpha are shared by every board, and the
 * alpha setter updates the shared cell and ball models.
 */
using Microsoft.Xna.Framework;

namespace ELECTRONZ
{
    public class Board : DrawableGameComponent
    {
        /// <summary>
        /// NextBoard and PrevBoard wrap modulo 8, the number of names here, so any added name also
        /// needs those constants changed.
        /// </summary>
        public enum BoardNames { Small, Medium, Large, Block_Cross, Warriors, Warriors_Pit, Holes, Mix }
        public const BoardNames LastName = BoardNames.Mix;
        public BoardNames boardName;

        public int Width;
        public int Height;
        public Cell[,] cells;

        public static Cell? SelectedCell = null;
        static float boardAlpha = 1.0f;
        /// <summary>
        /// Both shared models get 75% of the value, so 1.0 gives 0.75; while a model is still null
        /// the setter leaves it unchanged.
        /// </summary>
        public static float BoardAlpha
        {
            get { return boardAlpha; }

            set 
            {
                boardAlpha = value;
                GameColors.SetModelAlpha(Cell.cellModel, 0.75f * value);
                GameColors.SetModelAlpha(Electron.ballModel, 0.75f * value);
            }
        }

        /// <summary>
        /// The board is loaded before it is added to Game.Components.
        /// </summary>
        public Board(Game game, BoardNames boardName)
            : base(game)
        {
            // Select the board level
            SelectBoard(boardName);

            // Add the board to the game
            Game.Components.Add(this);
        }
        /// <summary>
        /// Builds a one-cell Middle board with no level resource; Draw detects this single cell and
        /// draws it with a different argument.
        /// </summary>
        public Board(Game game)
            : base(game)
        {
            Game.Components.Add(this);

            Width = 1;
            Height = 1;
            cells = new Cell[Width, Height];
            cells[0, 0] = new Cell(this, 0, 0, Cell.Styles.Middle);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FlushBoard(); // don't dispose it, so it can be replayed
                Game.Components.Remove(this);
            }
            base.Dispose(disposing);
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public void SelectBoard(BoardNames boardName)
        {
            FlushBoard();

            // Set name of board to load
            this.boardName = boardName;

            // Load board
            LoadBoard();

            //  Select Z
            ElectronZ.cameraZ = SelectCameraZ;
        }
        /// <summary>
        /// Walking from the end keeps the remaining indices valid even if disposing an electron
        /// removes it from allElectrons.
        /// </summary>
        private void FlushBoard()
        {
            // Dispose all elecrons
            for (int i = Electron.allElectrons.Count - 1; i >= 0; i--)
                Electron.allElectrons[i].Dispose();
            Electron.allElectrons.Clear();

            // Clear cells
            if (cells != null)
                foreach (Cell cell in cells)
                    cell.electrons.Clear();

            // Dropping the array means Draw cannot run again until LoadBoard rebuilds it.
            cells = null;
        }

        public void NextBoard()
        {
            SelectBoard((BoardNames)(((int)boardName + 1) % 8));
        }
        public void PrevBoard()
        {
            // Adding 7 instead of subtracting 1 keeps the value non-negative, so Small wraps to
            // Mix.
            SelectBoard((BoardNames)(((int)boardName + 7) % 8));
        }

        /// <summary>
        /// Reads the resource named "Board_" plus the enum name, for example "Board_Warriors_Pit",
        /// where each character is a cell and rows end with a line break.
        /// </summary>
        public void LoadBoard()
        {
            string boardStr = (string)Levels.ResourceManager.GetObject("Board_" + boardName);

            // Removing new line indicators
            boardStr = boardStr.Replace('\n', ' ').Replace('\r', ' ').Replace("  ", " ");

            // After the replacements each row break is a single space, since "\r\n" becomes two
            // spaces and then one.
            char[] boardChars = boardStr.ToCharArray();

            // Convert string to single char
            System.Collections.Generic.List<int> boardInts = new System.Collections.Generic.List<int>();
            
            // Board dimensions
            int width = 0;
            int height = 1;
            // lineWidth counts the first row's characters plus its separator, so the division
            // below tells which row a space ends.
            int lineWidth = 0;

            for (int i = 0; i < boardChars.Length; i++)
            {
                byte c = (byte)boardChars[i];
                if (height == 1)
                {
                    lineWidth++;
                }
                if (c == ' ') //  another line seperator
                {
                    // Trace "xxx xxx": lineWidth is 4, the space at i=3 gives 3/3 = 1 = height and
                    // 4 remaining characters > 3, so height becomes 2; a trailing space at i=7
                    // adds no row because only 1 character follows.
                    if ((i / (lineWidth-1)) == height && boardChars.Length - i > lineWidth - 1)
                        height++;
                }
                else
                {
                    // Width is taken only from the first row, so every row must have the same
                    // number of cells.
                    if (height == 1)
                        width++;
                    boardInts.Add(c);
                }
            }

            Width = width;
            Height = height;

            // Convert the cell character to cell styles
            cells = new Cell[width, height];
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    // boardInts is row-major, so row j starts at j * width.
                    int cellChar = boardInts[j * width + i];
                    switch (cellChar)
                    {
                        case 'H':
                        case 'h':
                            cells[i, j] = new Cell(this, i, j, Cell.Styles.BlackHole);
                            continue;   // skip remaining code
                        case 'B':
                        case 'b':
                            cells[i, j] = new Cell(this, i, j, Cell.Styles.Block);
                            continue;   // skip remaining code
                    }

                    // calculate number of connections
                    int counter = 0;
                    if (i > 0 && cells[i - 1, j].cellStyle != Cell.Styles.Block) counter++;
                    if (j > 0 && cells[i, j - 1].cellStyle != Cell.Styles.Block) counter++;
                    if (i < width - 1 && ((char)boardInts[j * width + i + 1]).ToString().ToUpper() != "B") counter++;
                    if (j < height - 1 && ((char)boardInts[(j + 1) * width + i]).ToString().ToUpper() != "B") counter++;

                    // Check dead ends
                    if (counter == 1)
                    {
                        // If its connected to warriors change it to block
                        if (i > 0 && cells[i - 1, j].cellStyle == Cell.Styles.Warrior)
                        {
                            cells[i - 1, j].cellStyle = Cell.Styles.Block;
                            counter = 0;
                        }
                        else if (j > 0 && cells[i, j - 1].cellStyle == Cell.Styles.Warrior)
                        {
                            cells[i, j - 1].cellStyle = Cell.Styles.Block;
                            counter = 0;
                        }
                    }

                    // Convert cell number to cell style
                    cells[i, j] = new Cell(this, i, j, (Cell.Styles)counter);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Models load on first draw with alpha 0, so they stay invisible until BoardAlpha is
            // set.
            if (Cell.cellModel == null)
            {
                Cell.cellModel = Game.Content.Load<Microsoft.Xna.Framework.Graphics.Model>("Model\\Cell");
                GameColors.SetModelAlpha(Cell.cellModel, 0f);
            }
            if (Electron.ballModel == null)
            {
                Electron.ballModel = Game.Content.Load<Microsoft.Xna.Framework.Graphics.Model>("Model\\Ball");
                GameColors.SetModelAlpha(Electron.ballModel, 0f);
            }

            // At zero alpha no cell is drawn.
            if (Board.BoardAlpha == 0)
                return;

            foreach (Cell cell in cells)
            {
                if (cells.Length == 1)
                    cell.Draw(4);
                else
                    cell.Draw(1);
            }
        }

        /// <summary>
        /// Only Small, Medium, Block_Cross, Large and Mix have their own distance; every other
        /// board uses 190.
        /// </summary>
        public float SelectCameraZ
        {
            get
            {
                switch (boardName)
                {
                    case BoardNames.Small                               : return 120;
                    case BoardNames.Medium  : case BoardNames.Block_Cross : return 140;
                    case BoardNames.Large   : case BoardNames.Mix         : return 160;
                    default                                             : return 190;
                 }
            }
        }
    }
}
