// Stand-in for the PlayerPrefsX helper script: a bool kept through PlayerPrefs as 1 or 0.
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string _name)
    {
        return PlayerPrefs.GetInt(_name) == 1;
    }

    public static void SetBool(string _name, bool _value)
    {
        PlayerPrefs.SetInt(_name, _value ? 1 : 0);
    }
}
