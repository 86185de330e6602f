// Stand-in for Unity's scene loading: no scene files exist, so a load empties the scene for the host
// to fill.
using System.Linq;

namespace UnityEngine.SceneManagement;

/// <summary>
/// A level, known by its index in the build.
/// </summary>
public struct Scene
{
    public int buildIndex { get; internal set; }
}

/// <summary>
/// Loads levels by their index in the build.
/// </summary>
public static class SceneManager
{
    public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

    // As in Unity, everything that DontDestroyOnLoad did not keep goes with the old scene.
    public static void LoadScene(int sceneBuildIndex)
    {
        Engine.objects.Where(o => !o.keptOnLoad).ToList().ForEach(Object.DestroyImmediate);
        Engine.activeScene = sceneBuildIndex;
        Engine.Print("LoadScene(" + sceneBuildIndex + ")");
    }
}
