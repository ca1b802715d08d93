// Stand-in for Unity's standard assets (UnityStandardAssets.ImageEffects): the camera effects the game sets, as state holders (nothing drawn).
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public partial class BlurOptimized : MonoBehaviour
    {
        public int downsample = 1;
        public float blurSize = 3.0f;
        public int blurIterations = 2;
    }

    public partial class CameraMotionBlur : MonoBehaviour
    {
    }

    public partial class TiltShift : MonoBehaviour
    {
    }

    public partial class Twirl : MonoBehaviour
    {
        public Vector2 radius = new Vector2(0.3f, 0.3f);
        public float angle = 50;
        public Vector2 center = new Vector2(0.5f, 0.5f);
    }

    public partial class ScreenOverlay : MonoBehaviour
    {
        public enum OverlayBlendMode { Additive = 0, ScreenBlend = 1, Multiply = 2, Overlay = 3, AlphaBlend = 4, SoftLight = 5 }

        public OverlayBlendMode blendMode = OverlayBlendMode.Overlay;
        public float intensity = 1.0f;
        public Texture2D texture = null;
    }

    public partial class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity = 0.036f;
    }

    public partial class Fisheye : MonoBehaviour
    {
        public float strengthX = 0.05f;
        public float strengthY = 0.05f;
    }
}
