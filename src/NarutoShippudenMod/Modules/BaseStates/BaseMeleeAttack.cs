using System;
using System.Collections.Generic;
using UnityEngine;
using RoR2;
using RoR2.Skills;
using EntityStates;
using BepInEx.Configuration;

namespace NarutoShippudenMod.Modules.BaseStates
{
    public class BaseMeleeAttack : BaseSkillState
    {
        public float duration;
        public float stopwatch;
        public float attackStartPercentTime;
        public int swingIndex;
        protected virtual void OnHitEnemyAuthority() { }
        public DamageTypeCombo damageType;
        public float earlyExitPercentTime;
        public GameObject hitEffectPrefab;
        public string hitboxGroupName;
        public float damageCoefficient;
        public float procCoefficient;
        public float pushForce;
        public Vector3 bonusForce;
        public float baseDuration;
        public float attackEndPercentTime;
        public float hitStopDuration;
        public float attackRecoil;
        public float hitHopVelocity;
        public string swingSoundString;
        public string hitSoundString;
        public string muzzleString;
        public GameObject swingEffectPrefab;
        public NetworkSoundEventIndex impactSound;
        public string playbackRateParam;
        protected virtual void PlayAttackAnimation() { }
        protected virtual void ModifyOverlapAttack(OverlapAttack attack) { }
        public bool inHitPause;
        public Animator animator;
    }
}
