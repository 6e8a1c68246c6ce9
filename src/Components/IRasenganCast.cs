namespace NarutoShippudenMod.Survivors.NarutoShippuden.Components
{
    /// <summary>
    /// Marks the Body states that hold a Rasengan in the hand. RasenganCast clears the cast when
    /// the Body machine is in a state without this mark.
    /// </summary>
    public interface IRasenganCast
    {
    }
}
