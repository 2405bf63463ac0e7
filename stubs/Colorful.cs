// Stand-in for the asset Colorful's camera effects: each keeps the values the game sets; nothing is drawn.
using UnityEngine;

namespace Colorful
{
    public class BaseEffect : MonoBehaviour { }
    public class HueSaturationValue : BaseEffect { public float MasterHue, MasterSaturation; }
    public class RadialBlur : BaseEffect { public float Strength = 0.1f; }
    public class Pixelate : BaseEffect { public float Scale = 80f; }
    public class FastVignette : BaseEffect { public float Darkness = 35f, Sharpness = 10f; }
    public class BrightnessContrastGamma : BaseEffect { public float Brightness, Contrast; public Vector3 ContrastCoeff = new Vector3(0.5f, 0.5f, 0.5f); }
    public class PhotoFilter : BaseEffect { public float Density = 0.35f; }
    public class HueFocus : BaseEffect { public float Hue, Range = 30f, Boost = 0.5f, Amount = 1f; }
    public class GaussianBlur : BaseEffect { public float Amount = 1f; }
}
