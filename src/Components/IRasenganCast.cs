using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    public interface IRasenganCast
    {
    }
}
