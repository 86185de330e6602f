using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The in-game UI on each level's "InGameUi" object. SDKManager calls Skip2 when a rewarded video
/// that pays for a skip completes.
/// </summary>
public class UiManager : MonoBehaviour
{
    public void Skip2()
    {
        // Skipping the level loads the next one; SDKManager lives on through DontDestroyOnLoad.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
