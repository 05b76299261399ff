/*
 * Contract for objects that are loaded, saved and unloaded; Load reports success as a bool.
 */
namespace BRIREVAN.Loadable
{
	public interface ILoadable
	{
		bool Load();

		void Unload();

		void Save();
	}
}
