using System.Collections;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
	/// <summary>
	/// Debug overlay showing the frame rate, refreshed twice a second while the Stats debug flag
	/// is set. DebugToggleController restarts it with Start when the flag changes.
	/// </summary>
	public class DebugStats : BehaviourBase
	{
		/// <summary>
		/// Set in inspector
		/// </summary>
		public Text labelStats;

		public IEnumerator Start()
		{
			Log.Debug(string.Format("DebugStats.Start()"));
			if (!ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats))
			{
				enabled = false;
				yield break;
			}

			while (enabled)
			{
				int frames = 0;
				float elapsed = 0f;
				while (elapsed < 0.5f)
				{
					yield return null;
					elapsed += UnityEngine.Time.deltaTime;
					frames++;
				}
				labelStats.text = string.Format("FPS {0:0.0}", frames / elapsed);
			}
		}
	}
}
