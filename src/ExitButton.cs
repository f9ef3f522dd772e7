/*
 * Steps back one scene in build order when clicked; if the active scene is build index 0, the
 * application quits instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitButton : MonoBehaviour
{
    public void OnClick()
    {
        var currentSceneIndex = SceneManager.GetActiveScene().buildIndex;
        
        if (currentSceneIndex - 1 < 0)
        {
            Application.Quit();
        }
        else
        {
            SceneManager.LoadScene(currentSceneIndex - 1);
        }
    }
}
