/*
 * Shuffle bag contract: a string Id plus JSON serialization and reset.
 */
namespace BRIREVAN.Random
{
	public interface IShuffleBag : IJsonSerializable, IResetable
	{
		string Id { get; set; }
	}
}
