namespace BRIREVAN
{
    /// <summary>
    /// Something running that can be stopped; force stops it at once.
    /// </summary>
    public interface IStoppable
    {
        void Stop(bool force = true);
    }
}
