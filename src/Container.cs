/*
 * Keeps one controller per ControllerType. Registering the same type again replaces the earlier
 * one, and Get throws KeyNotFoundException when none is registered.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the registered controllers by their ControllerType.
/// </summary>
public static class Container
{
    private static readonly Dictionary<Type, IController> _controllers = new Dictionary<Type, IController>();

    public static IEnumerable<IController> Controllers => _controllers.Values;

    public static void Register(IController controller)
    {
        _controllers[controller.ControllerType] = controller;
    }

    public static T Get<T>() where T : IController
    {
        return (T)_controllers[typeof(T)];
    }
}
