/*
 * A Unity UI bar that shows progress as a row of child segment objects, each switched on or off.
 * On enable it collects the ProgressBarSegment children already present. Changing the segment
 * count destroys them and builds new ones from the prefab. Setting the on-count turns it into a
 * fraction. Setting the fraction clamps and rounds it to a number of segments, then lights that
 * many from the first. A ProgressBarUpdateEvent is applied only when this bar's Id is
 * CampaignProgress.
 */
namespace BRIREVAN.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using BRIREVAN.Events;
    using BRIREVAN.Events.UI;

    public class ProgressBar : EventHandler
    {
        public ProgressBarId Id;
        public GameObject segmentPrefab;
        public Color segmentColorOn = new Color(1f, 1f, 1f, 1f);
        public Color segmentColorOff = new Color(1f, 1f, 1f, 0.2f);

        /// <summary>
        /// Holds the clamped fraction and is written only by SetProgress, so editing it in the
        /// Inspector does not switch any segments.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        private float progress;

        private List<ProgressBarSegment> segments = new List<ProgressBarSegment>();

        public float Progress
        {
            get { return this.GetProgress(); }
            set { this.SetProgress(value); }
        }

        public int SegmentsOn
        {
            get { return this.GetSegmentsOn(); }
            set { this.SetSegmentsOn(value); }
        }

        public int SegmentCount
        {
            get { return this.GetSegmentCount(); }
            set { this.SetSegmentCount(value); }
        }

        protected override void OnEnable()
        {
            Log.Debug(string.Format("ProgressBar.OnEnable()"));
            base.OnEnable();
            // Clearing first keeps a repeated enable from adding the same children to the list
            // twice.
            segments.Clear();
            var segmentArray = transform.GetComponentsInChildren<ProgressBarSegment>();
            foreach (var s in segmentArray)
            {
                segments.Add(s);
            }
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("ProgressBar.SubscribeEvents() this={0}", this));
            Events.AddListener<ProgressBarUpdateEvent>(OnProgressBarUpdate);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("ProgressBar.UnsubscribeEvents() this={0}", this));
            Events.RemoveListener<ProgressBarUpdateEvent>(OnProgressBarUpdate);
        }

        private void OnProgressBarUpdate(ProgressBarUpdateEvent e)
        {
            // Assume Message that was sent was valid and meant for us
            Log.Debug(string.Format("ProgressBar.OnProgressBarUpdate(e: {0})", e));

            // Bars with any other Id ignore the event. Count is set before on-count because
            // SetSegmentsOn divides by the current SegmentCount. For example, an event of 4 on out
            // of 8 on a 10-segment bar rebuilds it to 8, then 4/8 = 0.5 lights 4.
            if (Id == ProgressBarId.CampaignProgress)
            {
                SegmentCount = e.SegmentCount;
                SegmentsOn = e.SegmentsOn;
            }
        }

        private void CreateSegments(int segmentCount = 10)
        {
            Log.Debug(string.Format("ProgressBar.CreateSegments(segmentCount: {0}), this={1}", segmentCount, this));

            // Every tracked segment is destroyed, including ones found in OnEnable, before the new
            // set is built.
            for (int i = 0; i < segments.Count; i++)
            {
                DestroyImmediate(segments[i].gameObject);
            }

            segments.Clear();

            for (int i = 0; i < segmentCount; i++)
            {
                var segmentObject = GameObject.Instantiate(segmentPrefab);
                segmentObject.name = "ProgressBarSegment";
                segmentObject.transform.SetParent(transform);
                segmentObject.transform.localRotation = Quaternion.identity;
                segmentObject.transform.localScale = Vector3.one;
                ProgressBarSegment segment = segmentObject.GetComponent<ProgressBarSegment>();
                // A prefab instance without the component is logged and left out, so SegmentCount
                // can end up below the requested number.
                if (segment != null)
                {
                    segments.Add(segment);
                }
                else
                {
                    Log.Error(string.Format("ProgressBar.CreateSegments(segmentCount: {0}) failed to find segment at i={1}", segmentCount, i));
                }
            }
        }

        //=======================================================
        // Properties
        //=======================================================
        private int GetSegmentCount()
        {
            // The count is the number of tracked segments, not a separately stored value.
            return segments.Count;  // This seems weird but I want to preserve the idea that this number is the number you would need to set
        }

        private void SetSegmentCount(int value)
        {
            Log.Debug(string.Format("ProgressBar.SetSegmentCount({0}) this={1}", value, this));

            // An unchanged count skips the rebuild, so the current on/off states stay as they are.
            if (segments.Count != value)
            {
                CreateSegments(value);
            }
        }

        private int GetSegmentsOn()
        {
            // Counts the actual On flags after rounding and clamping. Setting 12 on a 10-segment
            // bar clamps to 1 and reads back 10.
            int count = 0;
            foreach (var segment in segments)
            {
                if (segment.On) count++;
            }
            return count;
        }

        private void SetSegmentsOn(int value)
        {
            // With no segments, ten default ones are built first so the division below has a
            // count.
            if (segments.Count == 0)
            {
                CreateSegments();
            }

            Progress = ((float)value) / ((float)SegmentCount);
        }


        private float GetProgress()
        {
            return progress;
        }

        private void SetProgress(float value)
        {
            if (segments.Count == 0)
            {
                CreateSegments();
            }

            int segmentCount = SegmentCount;

            progress = Mathf.Clamp(value, 0f, 1f);
            // Math.Round rounds halves to even by default, so 0.25 on 10 segments gives 2.5, which
            // rounds to 2.
            int segmentsOn = (int) System.Math.Round(progress * segmentCount);
            for (int i = 0; i < segmentCount; i++)
            {
                Log.Debug(string.Format("ProgressBar.SetProgress({0}) segmentsOn={1}, segmentCount={2}, i={3}", value, segmentsOn, segmentCount, i));
                // Segments below the rounded count turn on and all later ones turn off.
                segments[i].On = (i < segmentsOn);
            }

            Log.Debug(string.Format("ProgressBar.SetProgress({0}) segmentsOn={1}, segmentCount={2}", value, segmentsOn, segmentCount));
        }
    }
}
