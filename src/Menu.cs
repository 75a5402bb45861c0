/*
 * Button handlers that quit the application or run the game at half speed.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public void ExitGame()
    {
        Application.Quit();
    }

    public void SlowTime(bool slow)
    {
        if (slow)
        {
            Time.timeScale = 0.5f;
            return;
        }

        Time.timeScale = 1f;
    }

  
}
