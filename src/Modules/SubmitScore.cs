#region File Description
//-----------------------------------------------------------------------------
// SubmitScore.cs
// 
// This module is used to submit the score and present the leader board to the user.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Melrivik.Helper;
using System.Threading.Tasks;

#endregion

namespace Melrivik.Modules
{
    /// <summary>
    /// Runs the screen shown after a game ends, where the player spells a name on an on-screen
    /// letter grid, the score is posted on a background task, and the result or a slice of the
    /// leader board is shown before fading back to the main menu. Update moves through the stages
    /// GetName, Submit, then ShowResult or Error, then Exiting, and Draw renders whatever stage is
    /// current. Both methods share the stage, the countdown counters, the name and the submit
    /// result. Initialise must run before Update, because Update picks a random star from the lists
    /// Initialise fills.
    /// </summary>
    public class SubmitScore : ModuleBase
    {
        /// <summary>
        /// Stages run in this order: GetName, then Submit, then ShowResult or Error, then Exiting.
        /// </summary>
        private enum SubmissionStage { GetName = 0, Submit, ShowResult, Error, Exiting };
        /// <summary>
        /// Laid out as five rows of nine, so index = row * 9 + column. Row 4 holds the seven
        /// symbols and then a space at column 7. Column 8 of row 4 is the backspace key, so index
        /// 44 is never read.
        /// </summary>
        private const string _LETTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789@!#%&() ";
        /// <summary>
        /// The name is cut to this length in Initialise and letters stop being added once it is
        /// reached.
        /// </summary>
        private const int _CHAR_LIMIT = 20;

        /// <summary>
        /// Message shown once submission finishes, set by SetResultText or by the error branch of
        /// Update.
        /// </summary>
        private string _resultText = string.Empty;
        private SubmissionStage _stage;
        /// <summary>
        /// Countdown lowered by one each Update while above zero. It sets the shortest time a stage
        /// stays on screen before it may move on.
        /// </summary>
        private int _stageCounter;
        /// <summary>
        /// Pre-filled from the saved online name so a returning player can submit straight away.
        /// </summary>
        private string _name = Helper.ConfigHelper.OnlineName;
        /// <summary>
        /// Written by the posting task and read only after that task reports IsCompleted.
        /// </summary>
        private WebResult _submitResult;
        private int _timeTaken;
        private int _roomsVisited;
        /// <summary>
        /// Cursor column: 0 to 8 on letter rows, 0 (Skip) or 1 (Submit) on button row 5.
        /// </summary>
        private int _cursorX;
        /// <summary>
        /// Cursor row: 0 to 4 are letter rows and 5 is the Skip/Submit button row.
        /// </summary>
        private int _cursorY;
        /// <summary>
        /// Holds the letter column while the cursor sits on the button row, so moving back restores
        /// it.
        /// </summary>
        private int _cursorXStore;
        /// <summary>
        /// Counts 0 to 39. Below 20 the name ends in "_", otherwise in "]".
        /// </summary>
        private int _cursorBlink;

        /// <summary>
        /// Parallel lists, one entry per star, matched by index.
        /// </summary>
        private readonly List<Vector2> _starPosition = new List<Vector2>();
        private readonly List<int> _starColour = new List<int>();
        /// <summary>
        /// A star is hidden while its delay is above zero.
        /// </summary>
        private readonly List<int> _starDelay = new List<int>();

        private Task _postTask;
        /// <summary>
        /// Board position parsed from the server reply, or 0 if parsing fails. It is used to
        /// request the board slice and to highlight the player's row.
        /// </summary>
        private int _scorePosition;

        private Texture2D _border;
        /// <summary>
        /// Climbs from 0 to 20 and stops. Draw uses it to slide text up, fade its colour and move
        /// the borders in.
        /// </summary>
        private int _animationCounter;
        /// <summary>
        /// Stays null unless the board fetch succeeds. Draw then falls back to the plain message.
        /// </summary>
        private ScoreList _scores;

        /// <summary>
        /// Palette index used for the highlighted board row. It cycles 10 to 15, stepping once
        /// every 7 updates via _scoreColChange.
        /// </summary>
        private int _scoreCol;
        private int _scoreColChange;

        #region Initialise
        //-------------------------------------------------------------------------
        // Initialise
        //-------------------------------------------------------------------------
        public override void Initialise()
        {
            // Stop whatever is playing first so the high score track starts fresh.
            MusicManager.StopSong();
            MusicManager.PlaySong(MusicManager.Music.HighScore, false);

            // One texture holding four 71-pixel corner pieces side by side, cut out by source
            // rectangles in Draw.
            _border = GraphicsManager.ContentObject.Load<Texture2D>("Graphics/Menus/CornerBorder");

            // Calculate the time and game completeness
            _timeTaken = (int)(GameHelper.GameTimerMilliseconds / 1000);
            // Percentage of rooms visited, e.g. 30 visited of 120 rooms gives 30 / 1.2 = 25. The
            // cast drops any fraction.
            _roomsVisited = (int)(MapManager.MapData.Rooms.CountVisited() / (MapManager.MapData.RoomCount / 100f));

            // With a saved name the cursor starts on Submit (row 5, column 1), so one press sends
            // the score.
            if (_name != string.Empty)
            {
                _cursorX = 1;
                _cursorY = 5;

                // A stored name longer than the limit is cut so the entry rules still hold.
                if (_name.Length > _CHAR_LIMIT) { _name = _name.Substring(0, _CHAR_LIMIT); }
            }

            // Set up the starfield
            int[] colours = { 1, 9, 5 };

            // 250 stars are scattered over the 480 by 270 screen area, each with a random palette
            // colour from the list and a random starting delay.
            for (int counter = 0; counter < 250; counter++)
            {
                _starPosition.Add(new Vector2(GameHelper.GetRandomInt(0, 479), GameHelper.GetRandomInt(0, 269)));
                _starColour.Add(colours[GameHelper.GetRandomInt(0, colours.Length - 1)]);
                _starDelay.Add(GameHelper.GetRandomInt(0, 40));
            }

            // Base Initialise creates the BackBuffer render target that Draw targets.
            base.Initialise();
        }
        #endregion

        #region Update
        //-------------------------------------------------------------------------
        // Update
        //-------------------------------------------------------------------------
        public override ModuleAction Update(GameTime gameTime)
        {
            // Stays Continue unless a branch below asks to go to another module.
            ModuleAction result = ModuleAction.Continue;

            // Input is refreshed once per update so every check below sees the same state.
            GameHelper.Input.RefreshState();

            // Check for back/exit
            if (GameHelper.Input.CheckInput(InputType.Back, false) || GameHelper.Input.CheckInput(InputType.MenuBack, false))
            {
                // Skip this stage and go straight to the main menu
                SoundManager.PlaySound(SoundManager.SFX.Chirp);

                // Back works from any stage. The stage switch below still runs in the same update.
                TargetModule = Modules.MainMenu;
                result = ModuleAction.Goto;

                MusicManager.StopSong();
            }

            // Each case handles one stage and may advance _stage. Timers, stars and blink are
            // updated after the switch for every stage.
            switch (_stage)
            {
                case SubmissionStage.GetName:
                    // Moving right wraps within the row: past column 8 on letter rows, past column
                    // 1 on the button row.
                    if (GameHelper.Input.CheckInput(InputType.CursorRight, false))
                    {
                        _cursorX++;
                        if (_cursorY < 5 && _cursorX == 9) { _cursorX = 0; }
                        else if (_cursorY == 5 && _cursorX == 2) { _cursorX = 0; }
                        SoundManager.PlaySound(SoundManager.SFX.Step1);
                    }

                    // Moving left from column 0 wraps to the last column of the row: 1 on the
                    // button row, 8 elsewhere.
                    if (GameHelper.Input.CheckInput(InputType.CursorLeft, false))
                    {
                        _cursorX--;
                        if (_cursorX == -1)
                        {
                            if (_cursorY == 5) { _cursorX = 1; } else { _cursorX = 8; }
                        }
                        SoundManager.PlaySound(SoundManager.SFX.Step1);
                    }

                    // Going up from row 5 to row 4 restores the stored column. Going up from row 0
                    // wraps to the button row, storing the column and selecting Submit.
                    if (GameHelper.Input.CheckInput(InputType.CursorUp, false))
                    {
                        _cursorY--;

                        // Restores the letter column saved when the cursor entered the button row.
                        if (_cursorY == 4) { _cursorX = _cursorXStore; }

                        if (_cursorY == -1)
                        {
                            _cursorY = 5;
                            _cursorXStore = _cursorX;
                            _cursorX = 1;
                        }
                        SoundManager.PlaySound(SoundManager.SFX.Step1);
                    }

                    // Going down into row 5 stores the column and selects Submit. Going past row 5
                    // wraps to row 0 with the stored column.
                    if (GameHelper.Input.CheckInput(InputType.CursorDown, false))
                    {
                        _cursorY++;

                        if (_cursorY == 5)
                        {
                            _cursorXStore = _cursorX;
                            _cursorX = 1;
                        }

                        if (_cursorY == 6)
                        {
                            _cursorX = _cursorXStore;
                            _cursorY = 0;
                        }
                        SoundManager.PlaySound(SoundManager.SFX.Step1);
                    }

                    // Fire, Space and Enter all confirm. What happens depends on the cell under
                    // the cursor.
                    if (GameHelper.Input.CheckInput(InputType.Fire, false) || GameHelper.Input.CheckInput(InputType.Spacebar, false) || GameHelper.Input.CheckInput(InputType.Enter, false))
                    {
                        // Button row: column 0 is Skip and column 1 is Submit.
                        if (_cursorY == 5)
                        {
                            if (_cursorX == 0)
                            {
                                // Skip this stage and go straight to the main menu
                                SoundManager.PlaySound(SoundManager.SFX.Chirp);

                                // Skip leaves without posting anything.
                                TargetModule = Modules.MainMenu;
                                result = ModuleAction.Goto;
                            }
                            else if (_name.Trim().Length > 0)
                            {
                                SoundManager.PlaySound(SoundManager.SFX.Chirp);

                                // Saved back to config so the name is pre-filled next time.
                                ConfigHelper.OnlineName = _name;
                                _stage = SubmissionStage.Submit;
                                // The counter keeps the "Submitting..." text up for at least 100
                                // updates even if the post returns sooner.
                                _stageCounter = 100;
                                _animationCounter = 0;

                                // Do the post on a seperate thread so we don't stop the game loop whilst doing the web calls
                                _postTask = new Task(() => { _submitResult = ScoreHelper.PostScore(_name, _timeTaken, _roomsVisited); });
                                // The task writes _submitResult. The Submit stage polls
                                // IsCompleted rather than waiting, so Update keeps returning each
                                // frame.
                                _postTask.Start();
                            }
                            else
                            {
                                SoundManager.PlaySound(SoundManager.SFX.Reject);
                            }
                        }
                        else if (_cursorY == 4 && _cursorX == 8)
                        {
                            // Backspace
                            if (_name.Length > 0)
                            {
                                _name = _name.Substring(0, _name.Length - 1);
                                SoundManager.PlaySound(SoundManager.SFX.Chirp);
                            }
                        }
                        else if (_name.Length < _CHAR_LIMIT)
                        {
                            // Maps grid cell to letter, e.g. row 2, column 3 gives 2 * 9 + 3 = 21,
                            // which is "V".
                            int choice = (_cursorY * 9 + _cursorX);
                            _name = _name + _LETTERS.Substring(choice, 1);
                            // Resetting the blink shows the "_" cursor right after typing.
                            _cursorBlink = 0;
                            SoundManager.PlaySound(SoundManager.SFX.Chirp);
                        }
                        else
                        {
                            SoundManager.PlaySound(SoundManager.SFX.Reject);
                        }
                    }
                    break;

                case SubmissionStage.Submit:
                    // Both conditions must hold: the post has finished and the minimum display
                    // time has run out.
                    if (_postTask.IsCompleted && _stageCounter == 0)
                    {
                        // Error is set first and only replaced by ShowResult when the result text
                        // and score list are set up below.
                        _stage = SubmissionStage.Error;

                        if (_submitResult.Code == WebResult.ResultCode.Error)
                        {
                            // An Error code is logged with the server data and shown for 400
                            // updates.
                            Program.ReportError("Submit Score Error", "Server returned error log code " + _submitResult.Data);
                            _resultText = "A problem occured, details written to error log.";
                            _stageCounter = 400;
                            _animationCounter = 0;
                        }
                        else
                        {
                            // Results stay for 800 updates before they can close on their own.
                            _stageCounter = 800;
                            // Must run before SetResultText, whose success message includes
                            // _scorePosition.
                            SetScorePosition();

                            // Success, Verify and Block codes give ShowResult. Any other code
                            // stays in Error with a generic message.
                            if (SetResultText())
                            {
                                // Fetches the board around the position on this thread. A failure
                                // leaves _scores null.
                                SetScoreList();
                                _stage = SubmissionStage.ShowResult;
                                _animationCounter = 0;
                            }
                        }
                    }
                    break;

                case SubmissionStage.ShowResult:
                case SubmissionStage.Error:
                    // Leaves once the counter is done and the song has ended, or at once on any
                    // confirm or Start press.
                    if ((_stageCounter == 0 && MusicManager.SongEnded) || GameHelper.Input.CheckInput(InputType.Fire, false) || GameHelper.Input.CheckInput(InputType.Spacebar, false) || GameHelper.Input.CheckInput(InputType.Enter, false) || GameHelper.Input.CheckInput(InputType.Start, false))
                    {
                        // The chirp only plays when the player ends the stage early, not when it
                        // times out.
                        if (_stageCounter != 0)
                        {
                            SoundManager.PlaySound(SoundManager.SFX.Chirp);
                        }

                        // Exiting lasts 60 updates.
                        _stageCounter = 60;
                        _stage = SubmissionStage.Exiting;
                    }

                    _scoreColChange++;
                    // Every 7 updates the highlight colour steps on, wrapping from 15 back to 10.
                    if (_scoreColChange == 7) { _scoreColChange = 0; _scoreCol++; if (_scoreCol == 16) { _scoreCol = 10; } }
                    break;

                case SubmissionStage.Exiting:
                    _stageCounter--;
                    // Moves the shared circle overlay by 10 each update, 600 in total across the
                    // 60 Exiting updates.
                    Main.CircleOverlayOffset += 10;

                    _scoreColChange++;
                    if (_scoreColChange == 7) { _scoreColChange = 0; _scoreCol++; if (_scoreCol == 16) { _scoreCol = 10; } }

                    // The main menu is entered only when the exit countdown reaches zero.
                    if (_stageCounter == 0)
                    {
                        TargetModule = Modules.MainMenu;
                        result = ModuleAction.Goto;
                        MusicManager.StopSong();
                    }
                    break;
            }

            //Star fields
            for (int counter = 0; counter < _starDelay.Count; counter++)
            {
                // Hidden stars count down toward being visible again.
                if (_starDelay[counter] > 0) { _starDelay[counter] -= 1; }
            }

            // One random star per update is hidden for 6 updates, which makes the field twinkle.
            int star = GameHelper.GetRandomInt(0, _starDelay.Count - 1);
            _starDelay[star] = 6;

            // Blink cursor
            _cursorBlink++;
            if (_cursorBlink == 40) { _cursorBlink = 0; }

            // Stops at 20, the resting point for all slide and fade effects in Draw.
            if (_animationCounter < 20) { _animationCounter++; }
            if (_stageCounter > 0) { _stageCounter--; }

            return result;
        }
        #endregion

        #region Draw
        //-------------------------------------------------------------------------
        // Draw
        //-------------------------------------------------------------------------
        public override void Draw(GameTime gameTime)
        {
            // Everything is drawn into the module's BackBuffer.
            GraphicsManager.SetRenderTarget(BackBuffer);

            // Draw the background
            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

            // Draw the star field
            for (int counter = 0; counter < _starPosition.Count; counter++)
            {
                // Only stars whose delay has run out are drawn, as single pixels.
                if (_starDelay[counter] == 0)
                {
                    GraphicsManager.DrawRectangle(new Rectangle((int)_starPosition[counter].X, (int)_starPosition[counter].Y, 1, 1), GraphicsManager.GetColour(_starColour[counter]));
                }
            }

            switch (_stage)
            {
                case SubmissionStage.GetName:
                    // Headder text
                    GraphicsManager.DrawText(Font.Main, 240, 35, "Submit Score To Leader Board", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(14), 0);

                    // Name box
                    if (_name.Length == _CHAR_LIMIT) { GraphicsManager.DrawText(Font.Score, 240, 65, _name, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0); }
                    else if (_cursorBlink < 20) GraphicsManager.DrawText(Font.Score, 240, 65, _name + "_", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    else { GraphicsManager.DrawText(Font.Score, 240, 65, _name + "]", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0); }

                    // Cursor
                    if (_cursorY < 5)
                    {
                        // Grid cells are 26 pixels apart across and 22 down, e.g. column 3, row 2
                        // puts the box at (204, 145).
                        GraphicsManager.DrawRectangle(new Rectangle(126 + (_cursorX * 26), 101 + (_cursorY * 22), 21, 21), GraphicsManager.GetColour(1));
                    }
                    else
                    {
                        // Button boxes sit 80 pixels apart: Skip at x 170 and Submit at x 250,
                        // behind the labels centred at 200 and 280.
                        GraphicsManager.DrawRectangle(new Rectangle(170 + (_cursorX * 80), 224, 60, 21), GraphicsManager.GetColour(1));
                    }

                    // The letters
                    GraphicsManager.DrawText(Font.Score, 240, 105, "A B C D E F G H I", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    GraphicsManager.DrawText(Font.Score, 240, 127, "J K L M N O P Q R", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    GraphicsManager.DrawText(Font.Score, 240, 149, "S T U V W X Y Z 0", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    GraphicsManager.DrawText(Font.Score, 240, 171, "1 2 3 4 5 6 7 8 9", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    // The gap is the space character at column 7 and "^" is the backspace key at
                    // column 8.
                    GraphicsManager.DrawText(Font.Score, 240, 193, "@ ! # % & ( )   ^", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    GraphicsManager.DrawText(Font.Main, 200, 230, "Skip", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    GraphicsManager.DrawText(Font.Main, 280, 230, "Submit", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                    break;

                case SubmissionStage.Submit:
                    // Text appears once the counter passes 13. It then rises by up to 20 pixels
                    // while its palette index climbs from 9 to 15.
                    if (_animationCounter > 13)
                    {
                        GraphicsManager.DrawText(Font.Main, 240, 150 - (_animationCounter), "Submitting...", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(_animationCounter - 5), 0);
                    }
                    break;

                case SubmissionStage.ShowResult:
                case SubmissionStage.Exiting:
                    // Exiting shares this drawing, so the result stays on screen while the overlay
                    // closes.
                    if (_animationCounter > 13)
                    {
                        // Check to see if the user didn't get in the chart
                        if (_scores == null || _submitResult.Code != WebResult.ResultCode.Success)
                        {
                            // General message only
                            GraphicsManager.DrawText(Font.Main, 240, 135 - (_animationCounter), _resultText, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(_animationCounter - 5), 0);
                            GraphicsManager.DrawText(Font.Main, 240, 165 - (_animationCounter), "Leader board can be viewed at www.scoreboard.example", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(_animationCounter - 5), 0);
                        }
                        else
                        {
                            // Headder text
                            GraphicsManager.DrawText(Font.Main, 240, 64 - (_animationCounter), _resultText, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(_animationCounter - 5), 0);

                            // Leader board
                            for (int index = 0; index < _scores.Count; index++)
                            {
                                Color colour = GraphicsManager.GetColour(_animationCounter - 7);
                                // The player's own row uses the cycling highlight colour.
                                if (_scores[index].Position == _scorePosition) { colour = GraphicsManager.GetColour(_scoreCol); }

                                // Board rows are 13 pixels apart, with columns for position, name,
                                // time and rooms percentage.
                                GraphicsManager.DrawText(Font.Main, 90, 99 + (index * 13) - (_animationCounter), _scores[index].Position.ToString(), GraphicsManager.Alignment.Left, colour, 0);
                                GraphicsManager.DrawText(Font.Main, 120, 99 + (index * 13) - (_animationCounter), _scores[index].Name, GraphicsManager.Alignment.Left, colour, 0);
                                GraphicsManager.DrawText(Font.Main, 305, 99 + (index * 13) - (_animationCounter), _scores[index].TimeTaken, GraphicsManager.Alignment.Left, colour, 0);
                                // Rooms percentage is padded to two digits, e.g. 7 shows as "07%".
                                GraphicsManager.DrawText(Font.Main, 389, 99 + (index * 13) - (_animationCounter), _scores[index].RoomsVisited.ToString("00") + "%", GraphicsManager.Alignment.Right, colour, 0);
                            }

                            // Footer text
                            GraphicsManager.DrawText(Font.Main, 240, 237 - (_animationCounter), "Full leader board can be viewed at www.scoreboard.example", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(_animationCounter - 5), 0);
                        }
                    }
                    break;

                case SubmissionStage.Error:
                    // Error keeps drawing through its own case. After Error the stage goes to
                    // Exiting, which is drawn by the result case above.
                    if (_animationCounter > 13)
                    {
                        // Headder text
                        GraphicsManager.DrawText(Font.Main, 240, 135 - (_animationCounter), _resultText, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(_animationCounter - 5), 0);
                        GraphicsManager.DrawText(Font.Main, 240, 165 - (_animationCounter), "Leader board can be viewed at www.scoreboard.example", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(_animationCounter - 5), 0);
                    }
                    break;
            }

            // During name entry the corners slide in, 4 pixels per update. At counter 20 they
            // reach 10 and 399, matching the fixed positions used in other stages.
            if (_stage == SubmissionStage.GetName)
            {
                // Source rectangles pick the four 71-pixel corner pieces from the strip.
                GraphicsManager.Draw(_border, new Rectangle(0, 0, 71, 71), new Vector2(-70 + (_animationCounter * 4), 10), GraphicsManager.GetColour(13));
                GraphicsManager.Draw(_border, new Rectangle(71, 0, 71, 71), new Vector2(479 - (_animationCounter * 4), 189), GraphicsManager.GetColour(13));
                GraphicsManager.Draw(_border, new Rectangle(213, 0, 71, 71), new Vector2(479 - (_animationCounter * 4), 10), GraphicsManager.GetColour(13));
                GraphicsManager.Draw(_border, new Rectangle(142, 0, 71, 71), new Vector2(-70 + (_animationCounter * 4), 189), GraphicsManager.GetColour(13));
            }
            else
            {
                GraphicsManager.Draw(_border, new Rectangle(0, 0, 71, 71), new Vector2(10, 10), GraphicsManager.GetColour(13));
                GraphicsManager.Draw(_border, new Rectangle(71, 0, 71, 71), new Vector2(399, 189), GraphicsManager.GetColour(13));
                GraphicsManager.Draw(_border, new Rectangle(213, 0, 71, 71), new Vector2(399, 10), GraphicsManager.GetColour(13));
                GraphicsManager.Draw(_border, new Rectangle(142, 0, 71, 71), new Vector2(10, 189), GraphicsManager.GetColour(13));
            }

            // The batch ends here. The render target is left as BackBuffer.
            GraphicsManager.MainSpriteBatch.End();
        }
        #endregion

        /// <summary>
        /// Parses the server data as the board position. Any parse failure sets the position to 0
        /// and returns false.
        /// </summary>
        private bool SetScorePosition()
        {
            bool result = false;

            try
            {
                _scorePosition = int.Parse(_submitResult.Data);
                result = true;
            }
            catch
            {
                _scorePosition = 0;
            }

            return result;
        }

        /// <summary>
        /// Attempts to get the area of the leader board which the score was submitted to.
        /// </summary>
        private void SetScoreList()
        {
            try
            {
                // Requests the board around the player's position, using 4 as the second argument.
                WebResult result = ScoreHelper.GetScores(_scorePosition, 4);

                if (result.Code == WebResult.ResultCode.Success)
                {
                    // Only a Success reply builds the list. Other codes or exceptions leave
                    // _scores unchanged.
                    _scores = new ScoreList(result.Data);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the result text, returns true if successful.
        /// </summary>
        private bool SetResultText()
        {
            // Returns false only for unlisted result codes or an exception. The caller then stays
            // in the Error stage.
            bool result = true;

            try
            {
                switch (_submitResult.Code)
                {
                    case WebResult.ResultCode.Success:
                        // Uses the position parsed earlier, which is 0 if parsing failed.
                        _resultText = "Your score has been successfully uploaded to position " + _scorePosition.ToString();
                        break;

                    case WebResult.ResultCode.Verify:
                        _resultText = "Your score has been uploaded and is awaiting verification";
                        break;

                    case WebResult.ResultCode.Block:
                        _resultText = "Your IP address is currently blocked";
                        break;

                    default:
                        result = false;
                        _resultText = "There was a problem uploading your score";
                        break;
                }
            }
            catch
            {
                // Any exception gives the same generic failure text as an unknown code.
                result = false;
                _resultText = "There was a problem uploading your score";
            }

            return result;
        }
    }
}
