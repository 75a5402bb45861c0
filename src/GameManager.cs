/*
 * Counts unlocked endings, saving a flag for each ending and the running total in PlayerPrefs, and
 * toggles the pause menu with Escape on Windows and Linux players. UnlockEnding arms a one-time
 * alert that ShowEndingAlert consumes, so dialogue Lua must call UnlockEnding first for the alert
 * to appear.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;


public class GameManager : MonoBehaviour
{
    [SerializeField]
    private Canvas _pauseMenuCanvas;


    private string m_currentEndingName = "";


    [SerializeField]
    private int unlockedEndings;

  

    /// <summary>
    /// Set by UnlockEnding and cleared when shown, so each new unlock gives at most one alert.
    /// </summary>
    private bool m_canShowEndingAlert;

    #region Constants
    //Totall of the endings in the game
    public const int AllEndings = 7;
    #endregion


    private void Awake()
    {
        Application.targetFrameRate = 60;
    }

    void Start()
    {       

        // With no saved total, the count starts at 0.
        if (!PlayerPrefs.HasKey("UnlockedEndings"))
        {
            unlockedEndings = 0;
            return;
        }
        //Get the  value
        unlockedEndings = PlayerPrefs.GetInt("UnlockedEndings");

    }

    public void ShowEndingAlert()
    {
        // After the third ending is unlocked, the alert reads "(3/7)".
        if (m_canShowEndingAlert)
        {
            m_canShowEndingAlert = false;
            DialogueManager.ShowAlert($"<color=yellow>!!</color> New Ending Unlocked ({unlockedEndings}/{AllEndings}) <color=yellow>!!</color>");
        }
    }

    void Update()
    {
        // IsPC is false in the editor, so Escape only toggles the menu in built players.
        if (Input.GetKeyDown(KeyCode.Escape) && IsPC())
        {
            _pauseMenuCanvas.enabled = !_pauseMenuCanvas.enabled;
        }

    }


    #region Ending
    //Unlock a ending and increment the ending total 
    public void UnlockEnding(string _name)
    {
        //If there is the prfs bool isset then return
        if (PlayerPrefsX.GetBool(_name))
            return;

        //Save the bool in prefs
        PlayerPrefsX.SetBool(_name, true);

        //Increment the varible
        unlockedEndings++;

        //Save the new value
        PlayerPrefs.SetInt("UnlockedEndings", unlockedEndings);


        // Reached only for an ending not saved before, so repeat unlocks never re-arm the alert.
        m_canShowEndingAlert = true;


        m_currentEndingName = _name;


    }
    #endregion

    #region Utility functions that could be used by Game Displays.
    public bool IsPC()
    {
        // Any other platform returns false, including macOS players and the editor.
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
            return true;

        return false;
    }
    #endregion

    #region LUA
    private void OnEnable()
    {
        // Each lambda only identifies its method for binding; the arguments are not used.
        Lua.RegisterFunction("UnlockEnding", this, SymbolExtensions.GetMethodInfo(() => UnlockEnding(string.Empty)));
        Lua.RegisterFunction("ShowEndingAlert", this, SymbolExtensions.GetMethodInfo(() => ShowEndingAlert()));
        Lua.RegisterFunction("IsPC", this, SymbolExtensions.GetMethodInfo(() => IsPC()));
    }

    private void OnDestroy()
    {
        Lua.UnregisterFunction("UnlockEnding");
        Lua.UnregisterFunction("IsPC");
        Lua.UnregisterFunction("ShowEndingAlert");
    }
    #endregion
}
