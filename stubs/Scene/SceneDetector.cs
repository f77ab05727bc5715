// Stand-in for the scene recognition of the original detector (documents, travel pictures): no
// package served here can tell those scenes, so this stand-in decides nothing and no picture is
// tagged Documents or Travel by the detector.
using OpenCvSharp;

namespace Scene
{
    public static class SceneDetector
    {
        public static bool IsDocument(Mat picture)
        {
            return false;
        }

        public static bool IsTravel(Mat picture)
        {
            return false;
        }
    }
}
