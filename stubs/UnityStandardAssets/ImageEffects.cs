// Stand-in for UnityStandardAssets.ImageEffects: the five camera effects that the view settings switch on and off.
// Nothing is rendered; each keeps only its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Grayscale : MonoBehaviour { }
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
    public class ColorCorrectionCurves : MonoBehaviour { }
    public class BloomOptimized : MonoBehaviour { }
    public class Antialiasing : MonoBehaviour { }
}
