/*
 * Owns the game's XACT audio: the constructor loads the engine settings, wave bank and sound bank
 * from Content\Audio, fetches four named cues and registers the component. Update pumps the engine
 * every frame, as XACT requires.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace ELECTRONZ
{
    public class SoundTrack : GameComponent
    {
        AudioEngine audioEngine;
        SoundBank soundBank;
        WaveBank waveBank;

        internal Cue pop;
        internal Cue Menu;
        internal Cue GameOver;
        internal Cue GameMusic;

        public SoundTrack(Game game)
            : base(game)
        {
            audioEngine = new AudioEngine(@"Content\Audio\seb.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");
            Menu = soundBank.GetCue("ElectronZMenu");
            GameOver = soundBank.GetCue("GameOver");
            GameMusic = soundBank.GetCue("ElectronZGame");
            pop = soundBank.GetCue("pop");
            game.Components.Add(this);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Game.Components.Remove(this);
                // The banks are released before the engine they were created on.
                soundBank.Dispose();
                waveBank.Dispose();
                audioEngine.Dispose();
            }
            base.Dispose(disposing);
        }

        internal void StopCue(ref Cue cue)
        {
            if (cue.IsPlaying)
                cue.Stop(AudioStopOptions.AsAuthored);
        }
        /// <summary>
        /// An XACT cue can be played only once, so unless the cue is paused a fresh instance is
        /// fetched by name. It is written back through ref into the caller's field.
        /// </summary>
        internal void PlayCue(ref Cue cue)
        {
            if (cue.IsPaused)
                cue.Resume();
            else
            {
                cue = soundBank.GetCue(cue.Name);
                cue.Play();
            }
        }
        public override void Update(GameTime gameTime)
        {
            audioEngine.Update();
            base.Update(gameTime);
        }
    }
}
