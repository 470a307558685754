/*
 * Runs the built game as its own process, feeding it a script of pad, wait and screen commands
 * through GameRun.Play and checking the printed cue, rumble, marketplace and draw lines.
 * GameRun.Screens splits out the draws of each screen command, and Draws picks out one asset from
 * them. Most scripts start from the shared prefixes that step through the welcome screen, player
 * count, colour select and board select, so a change to the timing of any of those menus shifts
 * every later case. The last cases build Game, Board, Cell and Electron objects in this process to
 * check board layouts and a black hole without running the program.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ELECTRONZ;
using Microsoft.Xna.Framework;
using Xunit;
using static Tests.GameRun;

namespace Tests {
    /// <summary>The game, each case run from its start with commands on standard input.</summary>
    public class GameTests {
        /// <summary>
        /// Each screens[i][0] is the star field's points line, so index 1 is the first sprite
        /// drawn. Title's alpha is part way up after 20 updates and full by 60, when the start
        /// prompt is drawn over it. From there a 300-update wait and then two 900-update waits step
        /// the welcome screen through how-to, credits and back to the title.
        /// </summary>
        [Fact]
        public void StartFadesTheWelcomeScreenInAndCyclesTitleHowToCredits() {
            string output = Play("wait 20\nscreen\nwait 40\nscreen\nwait 300\nscreen\nwait 900\nscreen\nwait 900\nscreen\n");
            var screens = Screens(output);
            Assert.Contains("cue ElectronZMenu play", output);
            Assert.Equal("sprite Screens/Title at 190.00,0.00 colour 255,255,255,113", screens[0][1]);
            Assert.Equal("sprite Screens/Title at 190.00,0.00 colour 255,255,255,255", screens[1][1]);
            Assert.StartsWith("sprite Screens/Start_Eng_XBOX at 390.00,640.00 colour 255,255,255,255 effect", screens[1][2]);
            Assert.StartsWith("sprite Screens/HowTo_Eng ", screens[2][1]);
            Assert.StartsWith("sprite Screens/Credits_Eng ", screens[3][1]);
            Assert.StartsWith("sprite Screens/Title ", screens[4][1]);
        }

        [Fact]
        public void XSwapsEveryScreenToFrenchAndBackAndAFrenchSystemStartsInFrench() {
            // The first run presses X on pad Three, so a pad other than One can switch the
            // language, and then follows the ToBoard steps with a screen taken on the welcome,
            // player-count and board screens, each of which shows its French asset. The second run
            // starts under a French LANG and LC_ALL, and X on pad Two switches back to the English
            // prompt.
            var screens = Screens(Play("wait 60\nThree X\nwait 1\nscreen\nOne A\nwait 100\nscreen\nOne A\nwait 160\nOne A\nwait 70\nTwo A\nwait 100\nscreen\n"));
            Assert.Single(Draws(screens[0], "Screens/Start_Fr_XBOX"));
            Assert.Single(Draws(screens[1], "Screens/HowMany_Fr"));
            Assert.Single(Draws(screens[2], "Boards/Infos_Small_Fr"));
            screens = Screens(Play("wait 60\nscreen\nTwo X\nwait 1\nscreen\n", "fr_FR.UTF-8"));
            Assert.Single(Draws(screens[0], "Screens/Start_Fr_XBOX"));
            Assert.Single(Draws(screens[1], "Screens/Start_Eng_XBOX"));
        }

        [Fact]
        public void BOnWelcomeFadesEveryScreenOutAndEndsTheProgram() {
            // B on the welcome screen stops the menu cue. By the second screen command the program
            // has ended, so only one screen is printed, and in it Title's alpha has two digits,
            // part way through its fade out.
            string output = Play("wait 60\nTwo B\nwait 30\nscreen\nwait 100\nscreen\n");
            Assert.Contains("cue ElectronZMenu stop", output);
            var screens = Screens(output);
            Assert.Single(screens);
            Assert.Matches(@"colour 255,255,255,\d\d$", Draws(screens[0], "Screens/Title")[0]);
        }

        /// <summary>
        /// Returns the asset of the player-count sprite whose GlowingZone covers the whole sprite,
        /// taken as the second space-separated field; Single fails the test if no sprite or more
        /// than one glows.
        /// </summary>
        private static string Glowing(System.Collections.Generic.List<string> screen) {
            return screen.Single(line => Regex.IsMatch(line, "Screens/(Two|Three|Four) .*GlowingZone=0.00,0.00,1.00,1.00")).Split(' ')[1];
        }

        [Fact]
        public void PlayerCountCyclesWithTheGlowAndTrialModeLimitsItToTwo() {
            // The counts cycle Two, Three, Four and wrap both ways: right and Y each step on,
            // right from Four wraps to Two, and left from Two wraps to Four. With Four chosen, A
            // shows the trial limit message. After X, which prints a marketplace line for pad One,
            // and then A, the message is gone and the options screen is back at full alpha; B then
            // returns to the title.
            string output = Play(ToOption + "screen\nOne DPadRight\nwait 1\nscreen\nOne Y\nwait 1\nscreen\nOne LeftThumbstickRight\nwait 1\nscreen\n"
                                 + "One DPadLeft\nwait 1\nscreen\nOne A\nwait 100\nscreen\nOne X\nwait 1\nOne A\nwait 100\nscreen\nOne B\nwait 100\nscreen\n");
            var screens = Screens(output);
            Assert.Equal(new[] { "Screens/Two", "Screens/Three", "Screens/Four", "Screens/Two", "Screens/Four" },
                         screens.Take(5).Select(Glowing));
            Assert.Single(Draws(screens[5], "Screens/Trial_Player_Limit_Eng"));
            Assert.Contains("marketplace One", output);
            Assert.Empty(Draws(screens[6], "Screens/Trial_Player_Limit_Eng"));
            Assert.Equal("sprite Screens/Options at 340.00,0.00 colour 255,255,255,255", Draws(screens[6], "Screens/Options")[0]);
            Assert.Single(Draws(screens[7], "Screens/Title"));
        }

        [Fact]
        public void ColourSelectBindsTheFirstPadToPressAForEachPlayerInTurn() {
            // The prompt for the first player fades in at y 200. Once pad Four presses A, pad
            // Four's icon is drawn red beside that slot and the prompt moves down to y 440 for the
            // next player. Pad Four's rumble comes before pad Two's, and Two's Start leads on to
            // board select. The second run shows that Back on colour select returns to the options
            // screen.
            string output = Play(ToOption + "One A\nwait 120\nscreen\nwait 40\nFour A\nwait 70\nscreen\nTwo Start\nwait 100\nscreen\n");
            var screens = Screens(output);
            Assert.Matches(@"^sprite Screens/Press_A_Eng at 80.00,200.00 colour 255,255,255,1\d\d$", Draws(screens[0], "Screens/Press_A_Eng")[0]);
            Assert.Equal("sprite Screens/Press_A_Eng at 80.00,440.00 colour 255,255,255,255", Draws(screens[1], "Screens/Press_A_Eng")[0]);
            Assert.Equal("sprite GamePads/4 at -12.00,188.00 colour 255,0,0,255", Draws(screens[1], "GamePads/4")[0]);
            Assert.True(output.IndexOf("rumble Four 0.00 1.00") < output.IndexOf("rumble Two 0.00 1.00"));
            Assert.Single(Draws(screens[2], "Screens/BoardSelect_Eng"));

            screens = Screens(Play(ToColour + "One Back\nwait 100\nscreen\n"));
            Assert.Equal("sprite Screens/Options at 340.00,0.00 colour 255,255,255,255", Draws(screens[0], "Screens/Options")[0]);
        }

        [Fact]
        public void BoardSelectCyclesTheBoardsAndTrialModeOnlyStartsSmallOrBlockCross() {
            // From Small, where ToBoard lands, left wraps to the Mix board with its 8 black holes,
            // and two steps right from there, both on pad Two, reach the Medium board with 48 cell
            // frames. A on Medium shows the trial board limit, and A again shows Block Cross with
            // its translucent block at the origin. B then goes back to colour select with no pad
            // drawn in the first slot, and the game music never starts.
            string output = Play(ToBoard + "One DPadLeft\nwait 1\nscreen\nTwo DPadRight\nwait 1\nTwo LeftThumbstickRight\nwait 1\nscreen\n"
                                 + "One A\nwait 100\nscreen\nOne A\nwait 100\nscreen\nOne B\nwait 100\nscreen\n");
            var screens = Screens(output);
            Assert.Single(Draws(screens[0], "Boards/Infos_Mix_Eng"));
            Assert.Equal(8, screens[0].Count(line => line.StartsWith("mesh Model/Cell/BlackHole ")));
            Assert.Single(Draws(screens[1], "Boards/Infos_Medium_Eng"));
            Assert.Equal(48, screens[1].Count(line => line.StartsWith("mesh Model/Cell/CellFrame ")));
            Assert.Single(Draws(screens[2], "Screens/Trial_Board_Limit_Eng"));
            Assert.Single(Draws(screens[3], "Boards/Infos_Block_Cross_Eng"));
            Assert.Contains("mesh Model/Cell/Block at 0.00,0.00,0.00 colour 1.00,1.00,1.00 alpha 0.75", screens[3]);
            Assert.Single(Draws(screens[4], "Screens/ColorSelect_Eng"));
            Assert.Empty(Draws(screens[4], "GamePads/1"));
            Assert.DoesNotContain("cue ElectronZGame play", output);
        }

        [Fact]
        public void PlayBurstsCapturesAndEndsInGameOverForTheWinner() {
            // After One's first A, a sphere sits at -25,15 with a count of 1 beside the board.
            // After Two's moves two counts of 1 are shown and the cell frame at One's spot is
            // tinted. One's next A sets off the pop cue, a rumble on pad One, the stop of the game
            // music and the game-over cue, then a rumble on pad Two. The game-over screen shows a
            // faded count of 3, two spheres one cell over and a red GameOver sprite, and Two's A
            // returns to the title.
            string output = Play(ToGame + "One A\nwait 5\nscreen\nTwo A\nwait 5\nTwo LeftThumbstickRight\nwait 1\nTwo A\nwait 5\n"
                                 + "screen\nOne A\nwait 150\nscreen\nTwo A\nwait 100\nscreen\n");
            var screens = Screens(output);
            Assert.Contains("cue ElectronZGame play", output);
            Assert.Contains("mesh Model/Ball/Sphere at -25.00,15.00,0.00 colour 1.00,0.98,0.98 alpha 0.75", screens[0]);
            Assert.Contains("text \"1\" at 25.00,235.00 colour 255,255,255,255", screens[0]);
            Assert.Equal(2, screens[1].Count(line => line.StartsWith("text \"1\"")));
            Assert.Contains("mesh Model/Cell/CellFrame at -25.00,15.00,0.00 colour 1.00,0.49,0.49 alpha 0.75", screens[1]);
            InOrder(output, "cue pop play", "rumble One 0.00 1.00", "cue ElectronZGame stop", "cue GameOver play",
                    "rumble Two 1.00 1.00", "cue GameOver stop", "cue ElectronZMenu play");
            Assert.Contains("text \"3\" at 25.00,235.00 colour 255,255,255,76", screens[2]);
            Assert.Equal(2, screens[2].Count(line => line.StartsWith("mesh Model/Ball/Sphere at -15.00,15.00,0.00 ")));
            Assert.Contains("sprite Screens/GameOver at 340.00,210.00 colour 255,0,0,255", screens[2]);
            Assert.Single(Draws(screens[3], "Screens/Title"));
        }

        [Fact]
        public void PauseResumesOnAAndEndsTheGameOnB() {
            // Start pauses the game music and plays the game-over cue under the pause screen. A
            // resumes, and the board shows 24 cell frames, Small's 6 by 4. Back pauses again and B
            // ends the game, stopping both cues and restarting the menu music, after which the
            // ToGame steps start a new game.
            string output = Play(ToGame + "One Start\nwait 100\nscreen\nOne A\nwait 100\nscreen\nOne Back\nwait 100\nOne B\nwait 100\nscreen\n" + ToGame);
            var screens = Screens(output);
            Assert.Single(Draws(screens[0], "Screens/Pause"));
            InOrder(output, "cue ElectronZGame pause", "cue GameOver play", "cue ElectronZGame resume", "cue GameOver stop",
                    "cue ElectronZGame pause", "cue GameOver play", "cue ElectronZGame stop", "cue GameOver stop", "cue ElectronZMenu play",
                    "cue ElectronZGame play");
            Assert.Empty(Draws(screens[1], "Screens/Pause"));
            Assert.Equal(24, screens[1].Count(line => line.StartsWith("mesh Model/Cell/CellFrame ")));
            Assert.Single(Draws(screens[2], "Screens/Title"));
        }

        [Fact]
        public void ALostPadIsReplacedOnAOrGivenUpOnB() {
            // Turning pad One off shows the controller-lost message in red. Pad Three's A is
            // followed by the game-over cue stopping, the game resuming and a rumble on pad Three,
            // before pad Two places a cell to the right. With Three turned off as well, B on pad
            // Four stops the game music, and the game-over screen shows two spheres at one spot in
            // one colour and one a cell over in another.
            string output = Play(ToGame + "One off\nwait 100\nscreen\nThree A\nwait 100\nThree A\nwait 5\nTwo DPadRight\nwait 1\nTwo A\nwait 5\n"
                                 + "Three off\nwait 100\nFour B\nwait 200\nscreen\n");
            var screens = Screens(output);
            Assert.Equal("sprite GamePads/Controller_Lost_Eng at 240.00,0.00 colour 255,0,0,255", Draws(screens[0], "GamePads/Controller_Lost_Eng")[0]);
            InOrder(output, "cue GameOver stop", "cue ElectronZGame resume", "rumble Three 0.00 1.00", "cue ElectronZGame stop");
            Assert.Equal(2, screens[1].Count(line => Regex.IsMatch(line, @"^mesh Model/Ball/Sphere at -2\d.*colour 1.00,0.98,0.98")));
            Assert.Single(screens[1], line => Regex.IsMatch(line, @"^mesh Model/Ball/Sphere at -1\d.*colour 0.00,0.50,0.00"));
            Assert.Single(Draws(screens[1], "Screens/GameOver"));
        }

        [Fact]
        public void AnErrorWhileDrawingShowsTheErrorOnScreen() {
            // Copies every file in the test output folder to a fresh temporary folder and deletes
            // the title texture there, so the program run from the copy fails while loading.
            string folder = Path.Combine(Path.GetTempPath(), "electronz-" + System.Guid.NewGuid());
            foreach (string file in Directory.GetFiles(System.AppContext.BaseDirectory, "*", SearchOption.AllDirectories)) {
                string copy = Path.Combine(folder, Path.GetRelativePath(System.AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            File.Delete(Path.Combine(folder, "Content", "Screens", "Title.png"));
            try {
                var screens = Screens(Play("wait 5\nscreen\n", folder: folder));
                // The last draw of the first screen is the error text in dark red at x 0, y 360;
                // the finally block removes the copy whether or not this passes.
                Assert.Equal("text \"Please E-mail this message to info@arcade-support.example\\nError loading \"Screens\\Title\". File not found.\" "
                             + "at 0.00,360.00 colour 139,0,0,255", screens[0].Last());
            }
            finally { Directory.Delete(folder, true); }
        }

        [Fact]
        public void AnIdlePlayersPadRumblesEveryFiveSeconds() {
            // Only rumbles printed after the first points line are counted, which leaves out those
            // from the setup steps, and the 300 idle updates give two.
            string output = Play(ToGame + "screen\nwait 300\n");
            Assert.Equal(2, Regex.Matches(output.Substring(output.IndexOf("points")), "rumble One 1.00 0.00").Count);
        }

        [Fact]
        public void TheStarFieldIsDrawnBehindTheBoard() {
            // Keeps every draw line in order: the first is the star field's points line, whose
            // point count must lie between 5000 and 9999, and cell frames come after it.
            var draws = Play(ToGame + "screen\n").Split('\n').Where(line => Regex.IsMatch(line, "^(points|sprite|text|mesh) ")).ToList();
            Assert.InRange(int.Parse(draws[0].Split(' ')[1]), 5000, 9999);
            Assert.Contains(draws, line => line.StartsWith("mesh Model/Cell/CellFrame "));
        }

        // The rules that play rests on.

        [Fact]
        public void ElectronsGoOnlyToOpenCellsAndABurstThrowsOnlyToSidesThatAreNotBlocks() {
            // Three rights on board select pick the board before A. Pad One then moves four cells
            // right and places an electron. Pad Two also moves four cells right and presses A,
            // then moves down and presses A, then left and presses A. One's last A bursts its
            // cell.
            string output = Play(ToBoard + "One DPadRight\nwait 1\nOne DPadRight\nwait 1\nOne DPadRight\nwait 1\nOne A\nwait 100\n"
                                 + "One DPadRight\nwait 1\nOne DPadRight\nwait 1\nOne DPadRight\nwait 1\nOne DPadRight\nwait 1\nOne A\nwait 5\n"
                                 + "Two DPadRight\nwait 1\nTwo DPadRight\nwait 1\nTwo DPadRight\nwait 1\nTwo DPadRight\nwait 1\nTwo A\nwait 5\n"
                                 + "Two DPadDown\nwait 1\nTwo A\nwait 5\nTwo DPadLeft\nwait 1\nTwo A\nwait 5\nOne A\nwait 100\nscreen\n");
            var balls = Screens(output)[0].Where(line => line.StartsWith("mesh Model/Ball/Sphere at ")).ToList();
            // Three electrons, each a core and an orbiting ball: Red's two thrown left and right of (4,0), not
            // down into the block at (4,1), and Green's, placed only after its tries on Red's cell and the block.
            Assert.Equal(6, balls.Count);
            // Cells are 10 units apart and row 0 is at y 20, so the two thrown electrons sit at x
            // -10 and 10 on that row.
            Assert.Single(balls, line => line.StartsWith("mesh Model/Ball/Sphere at -10.00,20.00,0.00 "));
            Assert.Single(balls, line => line.StartsWith("mesh Model/Ball/Sphere at 10.00,20.00,0.00 "));
            // The third electron is one row lower at y 10 and is told apart by its colour.
            Assert.Single(balls, line => line.StartsWith("mesh Model/Ball/Sphere at -10.00,10.00,0.00 colour 1.00,0.98,0.98"));
            Assert.Contains("cue pop play", output);
        }

        [Fact]
        public void LevelsGiveEachCellAsManyElectronsAsItHasOpenSides() {
            // Builds boards in this process without running the game. Small is 6 by 4, with
            // corner, side and middle cells at (0,0), (1,0) and (1,1). Each Board constructor also
            // sets the static ElectronZ.cameraZ, 120 for Small and 190 for the 12 by 9 Warriors
            // board, so the order of the constructions matters to those asserts. Warriors_Pit has
            // a black hole, a warrior and a block stacked in column 3.
            Game game = new Game();
            Board small = new Board(game, Board.BoardNames.Small);
            Assert.Equal(new[] { 6, 4 }, new[] { small.Width, small.Height });
            Assert.Equal(new[] { Cell.Styles.Corner, Cell.Styles.Side, Cell.Styles.Middle },
                         new[] { small.cells[0, 0].cellStyle, small.cells[1, 0].cellStyle, small.cells[1, 1].cellStyle });
            Assert.Equal(120, ElectronZ.cameraZ);
            Board warriors = new Board(game, Board.BoardNames.Warriors);
            Assert.Equal(new[] { 12, 9 }, new[] { warriors.Width, warriors.Height });
            Assert.Equal(Cell.Styles.Warrior, warriors.cells[0, 0].cellStyle);
            Assert.Equal(190, ElectronZ.cameraZ);
            Board pit = new Board(game, Board.BoardNames.Warriors_Pit);
            Assert.Equal(Cell.Styles.BlackHole, pit.cells[3, 4].cellStyle);
            Assert.Equal(Cell.Styles.Warrior, pit.cells[3, 3].cellStyle);
            Assert.Equal(Cell.Styles.Block, pit.cells[3, 2].cellStyle);
        }

        [Fact]
        public void AnElectronThrownIntoABlackHoleVanishes() {
            // A black hole cell kills an electron as it is received and keeps none. After 30
            // updates with zero game time, the electron is gone from the static allElectrons list
            // and from the game's components.
            Game game = new Game();
            Board holes = new Board(game, Board.BoardNames.Holes);
            Electron electron = new Electron(game, GameColors.Red);
            holes.cells[1, 1].ReceiveElectron(electron);
            Assert.False(electron.IsAlive);
            Assert.Empty(holes.cells[1, 1].electrons);
            for (int frame = 0; frame < 30; frame++) electron.Update(new GameTime(System.TimeSpan.Zero, System.TimeSpan.Zero));
            Assert.DoesNotContain(electron, Electron.allElectrons);
            Assert.DoesNotContain(electron, game.Components);
        }
    }
}
