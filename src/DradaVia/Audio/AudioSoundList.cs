/*
 * The game's sound effects by name. The clips are art that is not here: each is a blank
 * placeholder clip of one sample.
 */
using CyviVio;
using UnityEngine;

namespace DradaVia.Audio
{
    public class AudioSoundList
    {
        /// <summary>
        /// Field initialisers run on every construction, so each AudioSoundList instance creates
        /// its own set of clips rather than sharing them.
        /// </summary>
        public AudioClipReference AutoButton = Blank("AutoButton");
        public AudioClipReference BarrelExplosion = Blank("BarrelExplosion");
        public AudioClipReference ButtonNegative = Blank("ButtonNegative");
        public AudioClipReference ButtonPositive = Blank("ButtonPositive");
        public AudioClipReference Draw = Blank("Draw");
        public AudioClipReference Gems = Blank("Gems");
        public AudioClipReference Hit_1 = Blank("Hit_1");
        public AudioClipReference Hit_2 = Blank("Hit_2");
        public AudioClipReference Hit_3 = Blank("Hit_3");
        public AudioClipReference Hit_4 = Blank("Hit_4");
        public AudioClipReference Hit_5 = Blank("Hit_5");
        public AudioClipReference Hit_6 = Blank("Hit_6");
        public AudioClipReference Logs = Blank("Logs");
        public AudioClipReference NewUnlock = Blank("NewUnlock");
        public AudioClipReference Pistol = Blank("Pistol");
        public AudioClipReference Pompopom = Blank("Pompopom");
        public AudioClipReference Ring = Blank("Ring");
        public AudioClipReference Talk = Blank("Talk");

        /// <summary>
        /// Wraps a newly created clip in a reference; the clip is named after the sound so it can
        /// be told apart in logs and the inspector.
        /// </summary>
        private static AudioClipReference Blank(string name)
        {
            // The arguments give 1 sample, 1 channel, 44100 Hz and no streaming, so each clip
            // lasts about 0.023 ms.
            return new AudioClipReference { audioClip = AudioClip.Create(name, 1, 1, 44100, false) };
        }
    }
}
