// Stand-in for the Unity engine (UnityEngine): Resolution.
namespace UnityEngine
{
    public partial struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
}
