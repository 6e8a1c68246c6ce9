namespace NarutoShippudenMod.Forms
{
    /// <summary>
    /// Marks the entity states that belong to a form (entering, leaving and the form's own
    /// skills). When the form ends, FormController sends the Body and Weapon machines back to
    /// their main states if they run a state with this mark.
    /// </summary>
    public interface IFormState
    {
    }
}
