using System;

/// <summary>
/// A game-wide controller: registered in the Container by ControllerType, initialized once at start,
/// and enabled or disabled as the scenes of levels and menus load.
/// </summary>
public interface IController
{
    Type ControllerType { get; }
    void Initialize();
    void EnableController();
    void DisableController();
}
