using UnityEngine;

public class TextFiles : MonoBehaviour
{
    public TextAsset jsonParams;
    public TextAsset jsonConfig;
    public TextAsset jsonLevels;
    public TextAsset jsonImages;
    public TextAsset jsonGame;
    public TextAsset jsonEnv;

    private void Awake()
    {
        // Keeps the text assets alive across scene loads.
        DontDestroyOnLoad(this); //Avoid creating multiple copies, when menu will be launched directly after game
    }
}
