/*
 * Drives the main menu. On Start it builds one button per level from the LevelDataList resource,
 * marks completed levels and locks those past the next playable one. It then wires up Escape and
 * finally removes the scene fade. Level buttons load their scene through SceneLoader. The public
 * Switch methods save each audio choice to PlayerPrefs, push it to AudioController and swap the
 * on/off images, while InitializeSettings copies the current audio state into the UI at start.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuView : MonoBehaviour
{
    [Header("Panels")]
    [SerializeField] private GameObject _panelMain;
    [SerializeField] private GameObject _panelLevels;
    [SerializeField] private GameObject _panelSettings;

    [Header("Panel Levels")]
    [SerializeField] private Button _button;
    [SerializeField] private ScrollRect _scrollRect;
    private const int DefaultUnlockedLevelsCount = 1;
    [SerializeField] private Sprite _passedLevel;
    [SerializeField] private Sprite _lockedLevel;

    [Header("Panel Settings")]
    [SerializeField] private Toggle _soundsToggle;
    [SerializeField] private Toggle _musicToggle;
    [SerializeField] private GameObject _soundsOnImage;
    [SerializeField] private GameObject _soundsOffImage;
    [SerializeField] private GameObject _musicOnImage;
    [SerializeField] private GameObject _musicOffImage;

    private void Start()
    {
        Container.Get<LevelController>().DisableAllMissiles();

        InitializeSettings();

        var levelList = Resources.Load<LevelDataList>("CasualLevels");
        int levelIndex = 0;
        // The unlock limit uses the number of completed levels, not the highest level number
        // completed.
        var maxLevel = Container.Get<LevelController>().CompletedLevels.CompletedLevels.Count;

        foreach (var level in levelList.LevelsData)
        {
            // The dev scene gets no button and does not advance levelIndex.
            if(level.LevelName == "_Dev Scene") continue;
            levelIndex++;
            var newLevel = Instantiate(_button, _scrollRect.content);
            newLevel.GetComponentInChildren<Text>().text = level.LevelNumber.ToString();
            newLevel.onClick.AddListener(() =>
            {
                // Clicks are ignored while a fade is running, so a second click during a
                // transition does nothing.
                if(Container.Get<FadeController>().IsEnabled) return;
                PlayButtonUISound();
                SceneLoader.LoadScene(level.LevelName);
            });
            // Completion is matched by LevelNumber, while the locking below uses the button's
            // position in the list.
            if (Container.Get<LevelController>().CompletedLevels.CompletedLevels.Contains(level.LevelNumber))
            {
                newLevel.GetComponent<Image>().sprite = _passedLevel;
                newLevel.GetComponentInChildren<Text>().color = Color.black;
            }
            newLevel.gameObject.SetActive(true);
            // Testing builds skip the lock, leaving every level playable.
            if(Container.Get<LevelController>().IsTestingVersion) continue;
            // With 3 completed levels, the first 4 buttons stay playable and the 5th onward are
            // locked with their number hidden.
            if (levelIndex > maxLevel + 1)
            {
                newLevel.interactable = false;
                newLevel.GetComponent<Image>().sprite = _lockedLevel;
                newLevel.GetComponentInChildren<Text>().text = "";
            }
        }
        
        // Escape on the main panel quits the app; on any other panel it returns to the main panel
        // and scrolls the level list back to the top.
        this.UpdateAsObservable()
            .Where(x => Input.GetKeyDown(KeyCode.Escape))
            .Subscribe(x =>
            {
                if (_panelMain.activeSelf)
                {
                    Application.Quit();
                }
                else
                {
                    _panelMain.SetActive(true);
                    _panelLevels.SetActive(false);
                    _panelSettings.SetActive(false);
                    _scrollRect.normalizedPosition = Vector2.up;
                }
            });
        
        // Runs last, so the menu is fully built before the fade is removed.
        Container.Get<FadeController>().DisableFade();
    }

    private void InitializeSettings()
    {
        // Only reflects AudioController's current flags in the UI; nothing is saved here.
        if (Container.Get<AudioController>().IsSoundsOn)
        {
            _soundsToggle.isOn = true;
            _soundsOnImage.SetActive(true);
            _soundsOffImage.SetActive(false);
        }
        else
        {
            _soundsToggle.isOn = false;
            _soundsOnImage.SetActive(false);
            _soundsOffImage.SetActive(true);
        }
        
        if (Container.Get<AudioController>().IsMusicOn)
        {
            _musicToggle.isOn = true;
            _musicOnImage.SetActive(true);
            _musicOffImage.SetActive(false);
        }
        else
        {
            _musicToggle.isOn = false;
            _musicOnImage.SetActive(false);
            _musicOffImage.SetActive(true);
        }
    }

    public void SwitchSoundsSettings(bool isOn)
    {
        // Stored as 1 or 0 under this key; the toggle text turns gray when the option is off.
        PlayerPrefs.SetInt("Sounds Settings", isOn ? 1 : 0);
        Container.Get<AudioController>().IsSoundsOn = isOn;
        _soundsToggle.GetComponentInChildren<Text>().color = isOn ? Color.black : Color.gray;
        
        _soundsOnImage.SetActive(isOn);
        _soundsOffImage.SetActive(!isOn);
    }

    public void SwitchMusicSettings(bool isOn)
    {
        PlayerPrefs.SetInt("Music Settings", isOn ? 1 : 0);
        
        Container.Get<AudioController>().IsMusicOn = isOn;
        _musicToggle.GetComponentInChildren<Text>().color = isOn ? Color.black : Color.gray;
        
        _musicOnImage.SetActive(isOn);
        _musicOffImage.SetActive(!isOn);

        // Unlike sounds, the music setting takes effect at once by starting or stopping the main
        // theme loop.
        if (isOn) Container.Get<AudioController>().PlayLoopSound(SoundName.MainTheme);
        else Container.Get<AudioController>().StopLoopSound(SoundName.MainTheme);
    }

    public void PlayButtonUISound()
    {
        Container.Get<AudioController>().PlaySound(SoundName.ButtonUI);
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://studio.example/privacy-policy/");
    }

    public void Exit()
    {
        PlayButtonUISound();
        Application.Quit();
    }
}
