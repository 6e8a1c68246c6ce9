/*
 * Collects, once in Awake, every transform under this object whose name starts with SwirlRing,
 * including inactive ones and this object itself, then spins each about its local up every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>Spins every child named SwirlRing, each a little faster than the one before.</summary>
    public class SwirlRings : MonoBehaviour
    {
        private const float baseSpeed = 1400f; // degrees per second

        private readonly List<Transform> rings = new List<Transform>();

        private void Awake()
        {
            Transform[] all = GetComponentsInChildren<Transform>(true);
            foreach (Transform piece in all)
            {
                if (piece.name.StartsWith("SwirlRing"))
                {
                    rings.Add(piece);
                }
            }
        }

        private void Update()
        {
            for (int i = 0; i < rings.Count; i++)
            {
                // Speed grows by 35% per ring in the order found: 1400, 1890 and 2380 degrees per
                // second for the first three.
                rings[i].Rotate(Vector3.up, baseSpeed * (1f + 0.35f * i) * Time.deltaTime, Space.Self);
            }
        }
    }
}
