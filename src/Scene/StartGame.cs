/*
 * Switches scenes when its click handler runs, picking the main menu or the game from one flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartGame : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector; false loads "Game".
    /// </summary>
    [SerializeField]
    private bool toMainMenu;
    public void TaskOnClick() 
    {
        if (toMainMenu)
        {
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            SceneManager.LoadScene("Game");
        }
    }
}
