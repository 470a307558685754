// Stand-in for the XNA Framework 3.1's XACT audio: the engine and bank files only need to exist;
// a cue keeps its state, does not end by itself, and prints "cue <name> <change>" on each change;
// as in XNA, a paused cue is still playing.
using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework.Audio {
    public enum AudioStopOptions { AsAuthored }

    public class AudioEngine {
        public AudioEngine(string settingsFile) { Open(settingsFile); }
        internal static void Open(string file) {
            if (!File.Exists(ContentManager.Resolve(file))) throw new FileNotFoundException("Audio file not found: " + file);
        }
        public void Update() { }
        public void Dispose() { }
    }

    public class WaveBank {
        public WaveBank(AudioEngine audioEngine, string waveBankFilename) { AudioEngine.Open(waveBankFilename); }
        public void Dispose() { }
    }

    public class SoundBank {
        public SoundBank(AudioEngine audioEngine, string filename) { AudioEngine.Open(filename); }
        public Cue GetCue(string name) { return new Cue(name); }
        public void Dispose() { }
    }

    public class Cue {
        private enum State { Prepared, Playing, Paused, Stopped }
        private State state = State.Prepared;
        internal Cue(string name) { Name = name; }
        public string Name { get; private set; }
        public bool IsPrepared { get { return state == State.Prepared; } }
        public bool IsPlaying { get { return state == State.Playing || state == State.Paused; } }
        public bool IsPaused { get { return state == State.Paused; } }
        public bool IsStopped { get { return state == State.Stopped; } }

        public void Play() { Change(State.Prepared, State.Playing, "play"); }
        public void Pause() { Change(State.Playing, State.Paused, "pause"); }
        public void Resume() { Change(State.Paused, State.Playing, "resume"); }
        public void Stop(AudioStopOptions options) {
            if (state == State.Paused) state = State.Playing;
            Change(State.Playing, State.Stopped, "stop");
        }

        private void Change(State from, State to, string change) {
            if (state != from) return;
            state = to;
            Console.WriteLine("cue " + Name + " " + change);
        }
    }
}
