using UnityEngine;

/// <summary>
/// Starts the game from the persistent root of the boot scene: registers and initializes every
/// controller below it, starts analytics and opens the main menu.
/// </summary>
public class GameInitializer : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        var controllers = GetComponentsInChildren<IController>();
        foreach (var controller in controllers) Container.Register(controller);
        foreach (var controller in controllers) controller.Initialize();

        FacebookManager.Init();
        SceneLoader.LoadScene("Main Menu");
    }
}
