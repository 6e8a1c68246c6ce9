using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using RoR2.Achievements;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules.Achievements
{
    public class BaseMasteryAchievement : BaseAchievement
    {
        public virtual string RequiredCharacterBody { get; set; }
        public virtual float RequiredDifficultyCoefficient { get; set; }
    }
}
