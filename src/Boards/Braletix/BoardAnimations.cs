/*
 * Holds serializable default values for claw grab, sacrifice, shake and rotate animation timing,
 * with no behaviour of its own.
 */
using System;

using UnityEngine;
using DG.Tweening;

using BRIREVAN.Events;

namespace BRIREVAN.Boards.Braletix
{
    /// <summary>
    /// Serializable lets Unity save and edit these public fields when this class is a field of a
    /// serialized object.
    /// </summary>
    [Serializable]
    public class BoardAnimations
    {
        public float clawGrabDuration = 1.5f;
        public float clawSacrificeDuration = 1.5f;
        public float clawShakeAmountMultiplier = 0.01f;
        public float clawShakeDurationMultiplier = 0.01f;
        public float clawRotateDurationMultiplier = 5f;
    }
}
