// Replacement of the KizunaMod framework, written from its callers in this plug-in: the Valley
// scene's stage as its actors see it.

namespace KizunaMod
{
    public class KizunaValleyStage
    {
        /// <summary>Where the two jutsu meet.</summary>
        public Vector3 Core;
        /// <summary>The size the actors are staged at.</summary>
        public float CharacterScale = 1f;
    }
}
