/*
 * Stores user preferences for analytics, authentication, background animation, score and tip
 * display, and mouse input as plain settable properties. The constructor assigns the same values
 * that the DefaultValue attributes declare, so a freshly constructed instance and the attribute
 * metadata agree. For example, ShowScore starts true and MouseScrollSensitivity starts at 25.
 */
using System;
using System.ComponentModel;
using UnityEngine;

namespace BRIREVAN
{
	[Serializable]
	public class ApplicationSettings
	{
		public bool AnalyticsDisabled { get; set; }
		public bool AnalyticsLANOnly { get; set; }

		[DefaultValue(true)]
		public bool ShowBackgroundAnimations { get; set; }

		[DefaultValue(true)]
		public bool AutoAuthenticate { get; set; }

		public bool RunInBackground { get; set; }
		public bool InvertYAxis { get; set; }

		[DefaultValue(true)]
		public bool ShowScore { get; set; }

		[DefaultValue(true)]
		public bool ShowTips { get; set; }

		/// <summary>
		/// Scale factors start at 1 for pointer movement and 25 for scrolling.
		/// </summary>
		[DefaultValue(1f)]
		public float MouseXYSensitivity { get; set; }

		[DefaultValue(25f)]
		public float MouseScrollSensitivity { get; set; }

		// Init

		public ApplicationSettings()
		{
			AnalyticsDisabled = false;
			AnalyticsLANOnly = false;
			ShowBackgroundAnimations = true;
			AutoAuthenticate = true;
			RunInBackground = false;
			InvertYAxis = false;
			ShowScore = true;
			ShowTips = true;
			MouseXYSensitivity = 1f;
			MouseScrollSensitivity = 25f;
		}

		public override string ToString()
		{
			return $"{base.ToString()}, AnalyticsDisabled {AnalyticsDisabled}, AnalyticsLANOnly {AnalyticsLANOnly}, ShowBackgroundAnimations {ShowBackgroundAnimations}, AutoAuthenticate {AutoAuthenticate}, RunInBackground {RunInBackground}, InvertYAxis {InvertYAxis}, ShowScore {ShowScore}, ShowTips {ShowTips}, MouseScrollSensitivity {MouseScrollSensitivity}";
		}
	}
}
