/*
 * Counts presses of the Action4 button from Rewired player 0 and flips GameManager's debug mode on
 * the fifth press in a row. A press of any other watched button starts the count over. On
 * toggling, every DebugStats and BoardStats under the object named Scene, plus the assigned stats,
 * is shown or hidden according to the Stats debug flag, and each has its Start coroutine run
 * again.
 */
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Extensions;

namespace BRIREVAN.UI
{
	public class DebugToggleController : BehaviourBase
	{
		public DebugStats stats;
		protected Rewired.Player input;
		/// <summary>
		/// Action4 presses since the last reset; zeroed on enable, by any other watched button and
		/// after each toggle.
		/// </summary>
		private int touchCount;

		public DebugToggleController() {
		}

		void OnEnable()
		{
			touchCount = 0;
		}

		/// <summary>
		/// Update
		/// </summary>
		protected virtual void Update() 
		{
			// Input is ignored while the game is unfocused; when there is no Game at all, input is
			// still read.
			if ((Game != null) && !Game.Focused)
			{
				return;
			}

			if (!Rewired.ReInput.isReady)
			{
				return;
			}

			// The player is fetched once Rewired is ready, and buttons are read only from the next
			// frame on.
			if (input == null)
			{
				input = Rewired.ReInput.players.GetPlayer(0);
			}
			else
			{
				HandleInput();
			}
		}

		/// <summary>
		/// The else-if chain handles at most one button per frame, in this order, so Menu and
		/// Action4 pressed together reset the count instead of raising it.
		/// </summary>
		protected virtual void HandleInput() 
		{

			if (input.GetButtonDown("Menu"))
			{
				MissTheDog();
			}
			else if (input.GetButtonDown("Action1"))
			{
				MissTheDog();
			}
			else if (input.GetButtonDown("Action2"))
			{
				MissTheDog();
			}
			else if (input.GetButtonDown("Action3"))
			{
				MissTheDog();
			}
			else if (input.GetButtonDown("Action4"))
			{
				PetTheDog();
			}
			else if (input.GetNegativeButtonDown("Horizontal") ||
					 input.GetNegativeButtonDown("Horizontal2"))
			{
				MissTheDog();
			}
			else if (input.GetButtonDown("Horizontal") ||
					 input.GetButtonDown("Horizontal2"))
			{
				MissTheDog();
			}
			else if (input.GetNegativeButtonDown("Vertical")) 
			{
				MissTheDog();
			}
			else if (input.GetButtonDown("Vertical")) 
			{
				MissTheDog();
			}
		}

        public void MissTheDog()
		{
			Log.Debug(string.Format("DebugToggleController.MissTheDog() resetting touch count"));
			touchCount = 0;
		}

		public void PetTheDog()
		{
			touchCount++;
			
			Log.Debug(string.Format("DebugToggleController.PetTheDog() touchCount={0}", touchCount));
			
			// Example: the fifth Action4 in a row makes touchCount 5, toggles, and returns it to
			// 0; a miss at 4 starts over from 0.
			if (touchCount >= 5)
			{
				Log.Debug(string.Format("DebugToggleController.PetTheDog() toggling DebugMode"));
				
				if (GameManager.Instance != null)
				{
					GameManager.Instance.DebugMode = !GameManager.Instance.DebugMode;
					
					GameObject scene = GameObject.Find("Scene");
					
					if (scene != null)
					{
						// Passing true also finds inactive stats objects, so hidden ones can be
						// shown again.
						DebugStats[] debugStats = scene.GetComponentsInChildren<DebugStats>(true);
						
						foreach(DebugStats debugStat in debugStats)
						{
							Log.Warning(string.Format("DebugToggleController.PetTheDog() found stats in Scene, will toggle"));
							// Visibility follows the Stats debug flag, not the DebugMode value set
							// just above.
							debugStat.gameObject.SetActive(ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats));
							debugStat.enabled = ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats);
							StartCoroutine(debugStat.Start());
						}
						
						BoardStats[] boardStats = scene.GetComponentsInChildren<BoardStats>(true);
						
						foreach(BoardStats boardStat in boardStats)
						{
							Log.Warning(string.Format("DebugToggleController.PetTheDog() found board stats in Scene, will toggle"));
							boardStat.gameObject.SetActive(ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats));
							boardStat.enabled = ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats);
							StartCoroutine(boardStat.Start());
						}
					}

					if (stats != null)
					{
						stats.gameObject.SetActive(ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats));
						stats.enabled = ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats);
						StartCoroutine(stats.Start());
					}
				}
				else
				{
					Log.Warning(string.Format("DebugToggleController.PetTheDog() GameManager not found"));
				}

				// The count is cleared even when no GameManager was found, so five more presses
				// are needed to try again.
				touchCount = 0;
			}
		}
	}
}
