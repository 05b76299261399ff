/*
 * Base for scripted actions that run against named scene objects. A subclass implements ByName for
 * one target. The Execute coroutine calls it for each target in order, waiting Delay seconds
 * between targets. When Loop is set, it repeats the sequence after LoopDelay until LoopCount
 * passes have run or any key is pressed. FindGameObject resolves a name, optionally narrowed to a
 * child through the "component" option.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace BRIREVAN.Actions
{
    abstract public class Action
    {
        public float Duration = 0.2f;

        public Action()
        {
			Delay = 0.2f;

			Loop = false;
			LoopDelay = 2.0f;
			LoopCount = 5;
		}
        public float Delay { get; set; }
		public string[] Targets {  get; set;  }
        public Dictionary<string, string> Options { get; set; }
		
        public bool Loop { get; set; }
        public float LoopDelay { get; set; }
        public int LoopCount { get; set; }

        /// <summary>
        /// GameObject.Find only returns active objects. The "component" option then looks up a
        /// child path with Transform.Find, and a missing child yields null with a warning instead
        /// of the parent.
        /// </summary>
        public GameObject FindGameObject(string name, Dictionary<string, string> options = null)
        {
            // An explicit options dictionary replaces Options entirely, even when it lacks the
            // "component" key.
            if (options == null)
            {
                options = Options;
            }
            GameObject result = GameObject.Find(name);
            if (result != null)
            {
                if ((options != null) && options.ContainsKey("component"))
                {
                    Transform childTransform = result.transform.Find(options["component"]);
                    if (childTransform != null)
                    {
                        result = childTransform.gameObject;
                    }
                    else
                    {
                        result = null;
                        Log.Warning(string.Format("Action.FindGameObject(name: {0}) unable to find component name {1}", name, options["component"]));
                    }
                }
            }
            return result;
        }

        abstract public void ByName(string name);

        virtual public System.Collections.IEnumerator Execute(string[] targets = null)
        {
			Log.Debug(string.Format("Action.Execute(...) Loop {0}", Loop));
			// If neither the argument nor Targets is set, targets.Length below throws a
			// NullReferenceException.
			if (targets == null)
			{
				targets = Targets;
			}

			bool anyKeyDown = false;
			int count = targets.Length;
			bool loop = true;
			int loopCount = 0;
			while (loop)
			{
				// Read on each pass, so with Loop false the body runs once. The key checks are
				// also gated on Loop, so a non-looping run is never cut short by a key press.
				loop = Loop;
				loopCount++;
				for (int i = 0; i < count; i++)
				{
					ByName(targets[i]);
					// Waits only between targets, never after the last one: three targets with
					// Delay 0.2 give two waits of about 0.2 seconds each, counted down by
					// per-frame Time.deltaTime.
					if ((count > 1) && (i != count - 1))
					{
						float duration = Delay;
						while (duration > 0)
						{
							if (Loop)
							{
								anyKeyDown = anyKeyDown || Input.anyKeyDown;
								if (anyKeyDown)
								{
									Log.Debug(string.Format("Action.Execute(...) Loop {0}, anyKeyDown {1} exiting", Loop, anyKeyDown));

									loop = false;
									yield break;
								}
							}

							duration -= Time.deltaTime;
							yield return null;
						}
					}
				}

				if (loop)
				{
					// A LoopCount of zero or less sets no pass limit, leaving a key press as the
					// only exit. With LoopCount 5, the fifth pass ends without a trailing
					// LoopDelay.
					if (LoopCount > 0)
					{
						if (loopCount >= LoopCount)
						{
							Log.Debug(string.Format("Action.Execute(...) Loop {0}, anyKeyDown {1}, loopCount {2} exceeded, exiting", Loop, anyKeyDown, loopCount));
							loop = false;
						}
					}
				}

				if (loop)
				{
					float duration = LoopDelay;
					while (duration > 0)
					{
						if (Loop)
						{
							anyKeyDown = anyKeyDown || Input.anyKeyDown;
							if (anyKeyDown)
							{
								Log.Debug(string.Format("Action.Execute(...) Loop {0} anyKeyDown2 {1} exiting", Loop, anyKeyDown));

								loop = false;
								yield break;
							}
						}

						duration -= Time.deltaTime;
						yield return null;
					}
				}
			}
		}

		public override string ToString()
        {
            return string.Format("{0}, Duration {1}, Delay {2}", base.ToString(), Duration, Delay);
        }
    }
}
