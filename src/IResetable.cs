namespace BRIREVAN
{
    /// <summary>
    /// An object that can return to its initial state.
    /// </summary>
    public interface IResetable
    {
        void Reset();
    }
}
