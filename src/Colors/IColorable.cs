using UnityEngine;

namespace BRIREVAN.Colors
{
    /// <summary>
    /// Anything whose colour can be read and set (meshes, voxels, stars, players, blocks).
    /// </summary>
    public interface IColorable
    {
        Color Color { get; set; }
    }
}
