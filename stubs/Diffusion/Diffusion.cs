// Stand-in for the Diffusion iOS share plug-in (iOS only, not served by any registry): compile-only; sharing is not available on this platform.
using System;
using UnityEngine;

/// <summary>Share targets as bit flags (the code passes a combined mask cast from an int).</summary>
[Flags]
public enum DiffusionPlatform
{
}

public class Diffusion : MonoBehaviour
{
    public int platformsToHide;

    public void Share(string message, string url, string imagePath)
    {
        Debug.Log($"Diffusion.Share(message: {message}, url: {url}, imagePath: {imagePath}): sharing is not available on this platform");
    }
}
