using UnityEngine;

namespace NarutoShippudenMod.Modules.Characters
{
    /// <summary>
    /// What a survivor's body is: its names, look in the lobby, crosshair and drop pod, and its
    /// base stats at level 1 (Prefabs.CreateBodyPrefab adds the growth per level).
    /// </summary>
    public class BodyInfo
    {
        public string bodyName;
        public string bodyNameToken;
        public string subtitleNameToken;

        public Texture characterPortrait;
        public Color bodyColor = Color.white;
        public float sortPosition = 100f;

        public GameObject crosshair;
        public GameObject podPrefab;

        public float maxHealth = 100f;
        public float healthRegen = 1f;
        public float armor;
        public float damage = 12f;
        public float moveSpeed = 7f;
        public int jumpCount = 1;
    }
}
