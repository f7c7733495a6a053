using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sets up the sections of a level as it starts: each cell group spawns its connections, one group a
/// frame, and the player cannot act until all are done.
/// </summary>
public class SectionInitializeController : MonoBehaviour, IController
{
    public bool IsSectionInitializeInProgress;

    public Type ControllerType => typeof(SectionInitializeController);

    public void Initialize()
    {
        Container.Get<LevelController>().OnLevelStart += () => StartCoroutine(InitializeSections());
    }

    public void EnableController() { }

    public void DisableController() { }

    private IEnumerator InitializeSections()
    {
        IsSectionInitializeInProgress = true;
        foreach (var group in FindObjectsOfType<BaseCellGroup>())
        {
            group.SpawnConnections();
            yield return null;
        }
        IsSectionInitializeInProgress = false;
    }
}
