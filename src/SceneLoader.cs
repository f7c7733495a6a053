using UnityEngine.SceneManagement;

/// <summary>
/// Обеспечивает загрузку сцен с использованием эффекта затемнения экрана.
/// </summary>
public static class SceneLoader
{
    /// <summary>
    /// Возвращает имя активной сцены.
    /// </summary>
    public static string GetActiveSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Загружает сцену по имени.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
        // Only this overload stops looping sounds before the fade. The others leave loops playing.
        Container.Get<AudioController>().StopAllLoopSounds();
        // The scene loads only in the fade's completion callback, so the screen is covered before
        // the switch.
        Container.Get<FadeController>().EnableFade(0, () =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }

    /// <summary>
    /// Загружает сцену по индексу сборки.
    /// </summary>
    public static void LoadScene(int sceneBuildIndex)
    {
        Container.Get<FadeController>().EnableFade(0, () =>
        {
            SceneManager.LoadScene(sceneBuildIndex);
        });
    }

    /// <summary>
    /// Загружает сцену по индексу сборки.
    /// </summary>
    public static void LoadSceneAsync(int sceneBuildIndex)
    {
        Container.Get<FadeController>().EnableFade(0, () =>
        {
            SceneManager.LoadScene(sceneBuildIndex);
        });
    }
    
    public static void LoadSceneAsync(string sceneName)
    {
        // This also uses the synchronous SceneManager.LoadScene after the fade.
        Container.Get<FadeController>().EnableFade(0, () =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }
}
