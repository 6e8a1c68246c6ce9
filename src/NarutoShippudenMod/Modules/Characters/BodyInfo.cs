using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules.Characters
{
    public class BodyInfo
    {
        public BodyInfo() { }
        public string bodyName;
        public string bodyNameToken;
        public string subtitleNameToken;
        public Texture characterPortrait;
        public Color bodyColor;
        public float sortPosition;
        public object crosshair;
        public object podPrefab;
        public float maxHealth;
        public float healthRegen;
        public float armor;
        public float damage;
        public float moveSpeed;
        public int jumpCount;
    }
}
