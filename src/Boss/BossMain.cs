/*
 * Main state for the boss: the generic character main state, unchanged.
 */
namespace NarutoShippudenMod.Survivors.NarutoShippuden.Boss
{
	public class BossMain : EntityStates.GenericCharacterMain
	{
	}
}
