using System;

/// <summary>
/// A tutorial stage that is started by a call to TutorialController.StartTutorialStage rather than by
/// the number of the level that loads.
/// </summary>
[Serializable]
public class SpecialTutorialStage : TutorialController.TutorialStage
{
}
