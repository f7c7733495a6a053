/*
 * Shows per-level tutorial stages, each a root object with ordered step objects shown one at a
 * time. Initialize loads the passed level numbers from PlayerPrefs and hooks level start. On each
 * load, the stage whose LevelNumber matches the level starts unless it was already passed.
 * ShowNextStep advances until it runs past the last step. FinishTutorialStage then hides
 * everything, resets the time scale to 1, and records and saves the level number so the stage is
 * not shown again. Pressing Escape during a stage finishes it early, which also counts as passed.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class TutorialController : MonoBehaviour, IController
{
    public List<TutorialStage> Stages;
    public bool IsTutorialInProgress;
    public Canvas TutorialCanvas;

    /// <summary>
    /// -1 means no step is shown yet, so ShowNextStep hides nothing on its first call.
    /// </summary>
    private int _currentStep = -1;

    [SerializeField]
    private GameObject _tutorialFade;
    private TutorialStage _currentStage;
    private PassedStagesList _passedStages;

    private int _destroyedCells = 0;

    /// <summary>
    /// StageObject stays visible for the whole stage, while Steps are shown one at a time in list
    /// order.
    /// </summary>
    [Serializable]
    public class TutorialStage
    {
        public GameObject StageObject;
        public int LevelNumber;

        public List<GameObject> Steps;
    }

    /// <summary>
    /// Shape of the JSON stored in PlayerPrefs under "Passed Stages List".
    /// </summary>
    private class PassedStagesList
    {
        public List<int> LevelNumbers;
    }

    /// <summary>
    /// Shows the current stage from its first step, unless it has been passed before.
    /// </summary>
    public void StartTutorialStage()
    {
        // Initialize must have run first, because _passedStages is loaded only there.
        if (_passedStages.LevelNumbers.Contains(_currentStage.LevelNumber)) return;
        IsTutorialInProgress = true;
        _tutorialFade.SetActive(true);
        _currentStage.StageObject.SetActive(true);
        _currentStage.Steps.ForEach(step => step.SetActive(false));
        _currentStep = -1;
        ShowNextStep();
    }

    /// <summary>
    /// A SpecialTutorialStage is assignable to TutorialStage, so it runs through the same
    /// skip-if-passed and step logic.
    /// </summary>
    public void StartTutorialStage(SpecialTutorialStage tutorialStage)
    {
        _currentStage = tutorialStage;
        StartTutorialStage();
    }

    public void ShowNextStep()
    {
        if (_currentStep != -1) _currentStage.Steps[_currentStep].SetActive(false);
        _currentStep++;
        // With 3 steps, the call after index 2 makes the index 3 and ends the stage instead of
        // indexing past the list.
        if (_currentStep >= _currentStage.Steps.Count)
        {
            FinishTutorialStage();
            return;
        }
        _currentStage.Steps[_currentStep].SetActive(true);

    }

    public void FinishTutorialStage()
    {
        Time.timeScale = 1f;

        _currentStage.StageObject.SetActive(false);
        IsTutorialInProgress = false;
        _tutorialFade.SetActive(false);
        // The check keeps the saved list free of duplicate level numbers when Escape or a repeat
        // finish reaches here.
        if (!_passedStages.LevelNumbers.Contains(_currentStage.LevelNumber))
        {
            _passedStages.LevelNumbers.Add(_currentStage.LevelNumber);

            //Save passed stages
            PlayerPrefs.SetString("Passed Stages List", JsonUtility.ToJson(_passedStages));
        }
    }

    public Type ControllerType => typeof(TutorialController);

    public void Initialize()
    {
        // The default JSON yields an empty list on first run, so Contains and Add work without a
        // null check.
        _passedStages = JsonUtility.FromJson<PassedStagesList>(PlayerPrefs.GetString("Passed Stages List", "{\"LevelNumbers\":[]}"));
        Container.Get<LevelController>().OnLevelStart += OnLevelLoad;

        //"Leaving" callback
        this.UpdateAsObservable().Where(x => Input.GetKeyDown(KeyCode.Escape) && IsTutorialInProgress).Subscribe(x => FinishTutorialStage());
    }

    public void OnLevelLoad()
    {
        _destroyedCells = 0;

        LevelController levelController = Container.Get<LevelController>();
        // Only levels whose name contains "Level" can show a tutorial.
        if (!levelController.CurrentLevelData.LevelName.Contains("Level"))
            return;

        _currentStage = Stages.Find(stage => stage.LevelNumber == levelController.CurrentLevelData.LevelNumber);
        if (_currentStage != null)
        {
            StartTutorialStage();
        }
    }

    public void EnableController() { }

    public void DisableController()
    {
        // Unlike FinishTutorialStage, this leaves the fade and time scale alone and does not
        // record the stage as passed, so it shows again on a later load of that level.
        if (!IsTutorialInProgress) return;
        _currentStage.StageObject.SetActive(false);
        IsTutorialInProgress = false;
    }
}
