// Stand-in for the game (Risk of Rain 2): not the real code. The player at this machine: a profile, the network
// user of the run, and the body it plays (the host looks at it every fixed frame, for the achievements' body
// requirement).

namespace RoR2
{
    public class LocalUser
    {
        public Rewired.Player inputPlayer { get; set; }
        public MPEventSystem eventSystem { get; set; }
        public UserProfile userProfile { get; } = new UserProfile();
        public NetworkUser currentNetworkUser { get; internal set; }
        public CharacterBody cachedBody { get; private set; }

        /// <summary>Raised when the body it plays changes (spawned, dead, destroyed).</summary>
        public event Action onBodyChanged;

        /// <summary>The achievements installed for this user.</summary>
        internal readonly List<BaseAchievement> achievements = new List<BaseAchievement>();

        internal void RefreshBody()
        {
            CharacterBody body = currentNetworkUser ? currentNetworkUser.GetCurrentBody() : null;
            if (!body)
                body = null;
            if (ReferenceEquals(body, cachedBody))
                return;
            cachedBody = body;
            onBodyChanged?.Invoke();
        }
    }
}
