/*
 * Spawn point contract: an Id plus a ShuffleBag and a separate ShuffleBagId string.
 */
namespace BRIREVAN.Random
{
	public interface ISpawnPoint : IJsonSerializable, IResetable
	{
		string Id { get; set; }
		ShuffleBag ShuffleBag { get; set; }
		string ShuffleBagId { get; set; }
	}
}
