// Stand-in for PicaVoxel's Volume, Frame and Voxel (PicaVoxel plug-in, not served by any registry): plain holders of voxel data; nothing is meshed or drawn.
using System.Collections.Generic;
using UnityEngine;

namespace PicaVoxel
{
    public struct Voxel
    {
        public byte Value;
        public Color32 Color;
    }

    /// <summary>One animation frame of a volume: its voxels.</summary>
    public class Frame : MonoBehaviour
    {
        public Voxel[] Voxels = new Voxel[0];
    }

    public class Volume : MonoBehaviour
    {
        public List<Frame> Frames = new List<Frame>();

        /// <summary>Rebuilds the frames' meshes from the voxels; the stand-in draws nothing, so there is nothing to rebuild.</summary>
        public void UpdateAllChunks()
        {
        }
    }
}
