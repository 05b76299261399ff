/*
 * Recolors a PicaVoxel Volume by tagging voxels once and then painting every tagged voxel with the
 * current color. On first access, the Volume getter finds the Volume among the children and runs
 * Initialize. Initialize sets the TargetColor flag on each voxel whose color matches targetColor,
 * or on all voxels when targetColor is black. Setting Color stores the value and calls
 * UpdatePresentation, which writes the color into the flagged voxels of every frame and rebuilds
 * the chunks.
 */
using System;
using UnityEngine;
using PicaVoxel;
using BRIREVAN;

namespace BRIREVAN.Colors
{
    // VoxelColoralbe is a lightweight custom Pica Voxels colorable implementation
    public class VoxelColorable : BehaviourBase, IColorable
    {
        [Flags]
        public enum VoxelFlags : byte
        {
            /// <summary>
            /// Bit 0 of a voxel's Value byte.
            /// </summary>
            TargetColor = (1 << 0), // if the voxel is tagged to be a colorable vertex (this is different from the color of the vertex)
        }

        [Tooltip("The color of the voxels colorable vertices")]
        [SerializeField]
        protected Color color;

        protected Volume volume;

        // voxel color targeted for recoloring, black targets every voxel
        public Color targetColor = Color.black;

        public virtual Color Color
        {
            get { return GetColor(); }
            set { SetColor(value); }
        }

        public Volume Volume
        {
            get
            {
                if (volume == null)
                {
                    volume = GetComponentInChildren<Volume>();
                    // Initialize runs only when the cached volume was null, so tagging happens
                    // once per found Volume; if none is found, the lookup repeats on the next
                    // access.
                    Initialize();
                }
                return volume;
            }
        }

        // Update dynamic MonoBehaviour presentation
        public virtual void UpdatePresentation(bool forceUpdate)
        {
            Log.Debug($"VoxelColorable.UpdatePresentation(forceUpdate: {forceUpdate}) color {color}, targetColor {targetColor}");
            if (Volume)
            {
                foreach (var frame in Volume.Frames)
                {
                    for (int i = 0; i < frame.Voxels.Length; i++)
                    {
                        // Masks bit 0, so other bits in Value do not affect the match.
                        if ((frame.Voxels[i].Value & (byte)VoxelFlags.TargetColor) == (byte)VoxelFlags.TargetColor)
                        {
                            frame.Voxels[i].Color = Color;
                        }
                    }
                }
                Volume.UpdateAllChunks();
            }
        }

        protected void Initialize()
        {
            Log.Debug($"VoxelColorable.Initialize() color {color}, targetColor {targetColor}");
            // The getter assigns volume before calling Initialize, so reading Volume inside here
            // does not recurse.
            if (volume)
            {
                foreach (var frame in Volume.Frames)
                {
                    for (int i = 0; i < frame.Voxels.Length; i++)
                    {
                        // Set targets (black targets any color)
                        if ((targetColor == Color.black) || (frame.Voxels[i].Color == targetColor))
                        {
                            // Assigns the whole byte, so any other bits previously in Value are
                            // replaced, not only this flag.
                            frame.Voxels[i].Value = (byte)VoxelFlags.TargetColor;
                        }
                    }
                }
                Volume.UpdateAllChunks();
            }
            else
            {
                Log.Error($"VoxelColorable.Initialize() color {color}, targetColor {targetColor} failed, Volume is null");
            }
        }

        protected virtual Color GetColor()
        {
            return color;
        }

        protected virtual void SetColor(Color value)
        {
            Log.Debug($"VoxelColorable.SetColor({value})");
            color = value;
            UpdatePresentation(true);
        }
    }
}
