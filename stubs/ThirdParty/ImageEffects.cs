// Stands in for UnityStandardAssets.ImageEffects: the camera effects as components holding their settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour { }

    public class Grayscale : MonoBehaviour { }

    public class Twirl : MonoBehaviour { public float angle = 50f; }

    public class VignetteAndChromaticAberration : MonoBehaviour { public float intensity = 0.036f; }
}
