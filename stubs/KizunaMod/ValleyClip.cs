// Replacement of the KizunaMod framework, written from its callers in this plug-in: an animation an
// actor of the Valley scene plays (a state, the part of it to play, looping or not, its blend).

namespace KizunaMod
{
    public class ValleyClip
    {
        public readonly string animState;
        public readonly float from;
        /// <summary>Where the clip stops; -1 for its end.</summary>
        public readonly float to;
        public readonly bool loop;
        public readonly float crossfade;

        public ValleyClip(string animState, float from, float to, bool loop, float crossfade)
        {
            this.animState = animState;
            this.from = from;
            this.to = to;
            this.loop = loop;
            this.crossfade = crossfade;
        }
    }
}
