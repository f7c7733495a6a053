using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts a level when its scene loads, counts its captured servers, ends it with a win or a loss and
/// keeps the list of completed levels.
/// </summary>
public class LevelController : MonoBehaviour, IController
{
    public bool IsTestingVersion;
    public bool IsLaserConstant;
    public bool IsTutorialInProgress;
    public bool IsLevelActive;
    public LevelData CurrentLevelData;
    public CompletedLevelsList CompletedLevels;

    public event Action OnLevelStart;

    private LevelDataList _levels;
    private readonly Dictionary<int, int> _attempts = new Dictionary<int, int>();
    private int _capturedServers;

    [Serializable]
    public class CompletedLevelsList
    {
        public List<int> CompletedLevels = new List<int>();
    }

    public Type ControllerType => typeof(LevelController);

    public void Initialize()
    {
        CompletedLevels = JsonUtility.FromJson<CompletedLevelsList>(PlayerPrefs.GetString("Completed Levels", "{}"));
        _levels = Resources.Load<LevelDataList>("CasualLevels");
        SceneManager.sceneLoaded += (scene, mode) => OnSceneLoaded(scene.name);
    }

    /// <summary>
    /// A scene named in CasualLevels is a level: the controllers are enabled and the level starts.
    /// Any other scene disables them.
    /// </summary>
    private void OnSceneLoaded(string sceneName)
    {
        CurrentLevelData = _levels.LevelsData.Find(level => level.LevelName == sceneName);
        IsLevelActive = CurrentLevelData != null;
        foreach (var controller in Container.Controllers)
        {
            if (IsLevelActive) controller.EnableController();
            else controller.DisableController();
        }
        if (!IsLevelActive) return;

        _capturedServers = 0;
        _attempts[CurrentLevelData.LevelNumber] = _attempts.GetValueOrDefault(CurrentLevelData.LevelNumber) + 1;
        AnalyticsManager.LevelStarted(CurrentLevelData.LevelNumber);
        OnLevelStart?.Invoke();
        Container.Get<FadeController>().DisableFade();
    }

    public void OnServerCaptured()
    {
        _capturedServers++;
        if (_capturedServers >= CurrentLevelData.ServersToWin) OnLevelEnd(true);
    }

    /// <summary>
    /// Ends the level once: a win saves it among the completed levels; either way the menu comes back.
    /// </summary>
    public void OnLevelEnd(bool isSuccess)
    {
        if (!IsLevelActive) return;
        IsLevelActive = false;

        var levelNumber = CurrentLevelData.LevelNumber;
        if (isSuccess && !CompletedLevels.CompletedLevels.Contains(levelNumber))
        {
            CompletedLevels.CompletedLevels.Add(levelNumber);
            PlayerPrefs.SetString("Completed Levels", JsonUtility.ToJson(CompletedLevels));
        }
        AnalyticsManager.LevelFinished(levelNumber, _attempts[levelNumber], isSuccess);
        SceneLoader.LoadScene("Main Menu");
    }

    public void DisableAllMissiles()
    {
        foreach (var missile in Container.Get<PoolController>().GetPoolObjects<VirusMissile>())
        {
            missile.IsActive = false;
        }
    }

    public void EnableController() { }

    public void DisableController() { }
}
