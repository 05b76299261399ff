using Xunit;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The tests share one world (the stand-in's objects, EventManager, Settings, singletons):
    /// they run one at a time.
    /// </summary>
    [CollectionDefinition("Player", DisableParallelization = true)]
    public class PlayerCollection
    {
    }
}
