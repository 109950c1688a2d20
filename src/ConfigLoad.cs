/*
 * Shows a startup screen that either asks the player to pick a language or goes straight to the
 * logos, then loads scene index 2. Awake asks SaveManager whether a config exists and lays out
 * every rectangle from the screen size. Start skips the language choice when a config exists. In
 * OnGUI, a language click sets MainGame.defaultLocale, saves the config and starts the timed
 * coroutine, which reveals the logos and then changes scene.
 */
using UnityEngine;
using System.Collections;

public class ConfigLoad : MonoBehaviour 
{
    public GUISkin skin;
    public Image2D background;
    public Image2D buttonEnglish;
    public Image2D buttonPortugues;
    public Image2D commanager;
    public Image2D zenderix;

    private SaveManager _saveManager;
    private bool haveConfig;
    private Rect rectBackground;
    private Rect rectLogoCommanager;
    private Rect rectLogoZenderix;
    private Rect rectButtonEnglish;
    private Rect rectButtonPortugues;
    /// <summary>
    /// Starts as define, the first enum member, so the language buttons show unless Start switches
    /// to logo.
    /// </summary>
    private startStateType state;
    /// <summary>
    /// Stays false for the first half second of processing, so the logo state briefly shows only
    /// the background.
    /// </summary>
    private bool showIn;

	void Awake()
    {
        _saveManager = GetComponent<SaveManager>();
        // Read in Awake so that Start, which runs later, can decide whether to skip the language
        // buttons.
        haveConfig = _saveManager.claimForConfig();

        TextureUtils.verifyResolution();

        rectBackground = new Rect(0f, 0f, Screen.width, Screen.height);
        TextureUtils.fixImage2D(buttonEnglish);
        TextureUtils.fixImage2D(buttonPortugues);
        TextureUtils.fixImage2D(commanager);
        TextureUtils.fixImage2D(zenderix);

        // English button is centred horizontally with its bottom edge eH(10) above screen centre,
        // and the Portuguese button's top edge sits eH(10) below it, leaving a gap of eH(20).
        rectButtonEnglish = new Rect(Screen.width/2 - buttonEnglish.width/2, Screen.height / 2 - buttonEnglish.height - TextureUtils.eH(10), buttonEnglish.width, buttonEnglish.height);
        rectButtonPortugues = new Rect(Screen.width / 2 - buttonPortugues.width / 2, Screen.height / 2 + TextureUtils.eH(10), buttonPortugues.width, buttonPortugues.height);

        rectLogoCommanager = new Rect(Screen.width/2 - commanager.width/2, Screen.height/2 - commanager.height/2, commanager.width, commanager.height);
        rectLogoZenderix = new Rect(Screen.width / 2 - zenderix.width / 2, Screen.height - zenderix.height - TextureUtils.eH(20), zenderix.width, zenderix.height);
	}

    void Start() 
    {
        if (haveConfig == true)
        {
            state = startStateType.logo;
            StartProcess();
        }
    }
	
	void OnGUI () 
    {
        GUI.skin = skin;

        GUI.DrawTexture(rectBackground, background.texture, ScaleMode.ScaleAndCrop);

        switch (state)
        {
            case startStateType.define:
                GUI.DrawTexture(rectButtonEnglish, buttonEnglish.texture);
                GUI.DrawTexture(rectButtonPortugues, buttonPortugues.texture);
                // Textures are drawn first, then a content-less button over the same rect catches
                // the click.
                if (GUI.Button(rectButtonEnglish, GUIContent.none))
                {
                    MainGame.defaultLocale = "en_us";
                    state = startStateType.logo;
                    saveConfig();
                    StartProcess();
                    // Returning stops a second button from being handled in the same GUI pass.
                    return;
                }
                if (GUI.Button(rectButtonPortugues, GUIContent.none))
                {
                    MainGame.defaultLocale = "pt_br";
                    state = startStateType.logo;
                    saveConfig();
                    StartProcess();
                }
                break;
            case startStateType.logo:
                if (showIn) GUI.DrawTexture(rectLogoCommanager, commanager.texture);
                if (showIn) GUI.DrawTexture(rectLogoZenderix, zenderix.texture);
                break;
            case startStateType.loading:
                break;
        }
    }

    void saveConfig()
    {
        _saveManager.callSaveConfig();
    }

    private void StartProcess()
    {
        StartCoroutine("processing");
    }

    IEnumerator processing()
    {
        yield return new WaitForSeconds(0.5f);
        showIn = true;
        yield return new WaitForSeconds(3.5f);
        // Runs four seconds after StartProcess: 0.5 s before the logos appear plus 3.5 s of
        // display.
        Application.LoadLevel(2);
    }

    #region types

    private enum startStateType
    {
        define,
        logo,
        loading
    }

    #endregion
}
