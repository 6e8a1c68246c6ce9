using RoR2;
using RoR2.Achievements;

namespace NarutoShippudenMod.Modules.Achievements
{
    /// <summary>
    /// A mastery: granted when a run is won (beaten or obliterated) playing the required body on a
    /// difficulty of at least the required coefficient (3 is Monsoon).
    /// </summary>
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        public abstract string RequiredCharacterBody { get; }

        public abstract float RequiredDifficultyCoefficient { get; }

        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex(RequiredCharacterBody);
        }

        public override void OnBodyRequirementMet()
        {
            base.OnBodyRequirementMet();
            Run.onClientGameOverGlobal += OnClientGameOverGlobal;
        }

        public override void OnBodyRequirementBroken()
        {
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnBodyRequirementBroken();
        }

        private void OnClientGameOverGlobal(Run run, RunReport runReport)
        {
            if (runReport.gameEnding != null && runReport.gameEnding.isWin && run.difficultyCoefficient >= RequiredDifficultyCoefficient)
            {
                Grant();
            }
        }
    }
}
