// Stand-in for UnityEngine's Screen, Resolution, QualitySettings, RenderSettings, FilterMode, Gizmos, UnityEngine.Rendering.AmbientMode and a UnityEngine.AI placeholder: settings held in statics, nothing is drawn; not Unity's code.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static Resolution currentResolution { get; private set; } = Res(1920, 1080, 60);

        // The monitor's modes (a fixed list; this machine has no display).
        public static Resolution[] resolutions => new[]
        {
            Res(1280, 720, 60), Res(1280, 720, 144), Res(1600, 900, 60), Res(1600, 900, 144), Res(1920, 1080, 60), Res(1920, 1080, 144)
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Unlike Unity, which applies a resolution change once the current frame ends, this
            // stub changes width and height at once.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            // Unity reports the desktop's resolution here when running windowed, but this stub
            // always reports the requested size.
            currentResolution = Res(width, height, currentResolution.refreshRate);
        }

        private static Resolution Res(int width, int height, int refreshRate) => new Resolution { width = width, height = height, refreshRate = refreshRate };
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
        public static Color fogColor { get; set; }
        public static Rendering.AmbientMode ambientMode { get; set; }
        public static Color ambientSkyColor { get; set; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    // Gizmos are drawn only in the editor; OnDrawGizmos is never called here.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Ray r) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine.AI
{
    public static class NavMesh { }
}
