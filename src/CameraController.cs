using System;
using UnityEngine;

public class CameraController : MonoBehaviour, IController
{
    [SerializeField] private Camera _camera;

    /// <summary>
    /// The mouse or touch position in world space.
    /// </summary>
    public Vector2 WorldMousePos => _camera.ScreenToWorldPoint(Input.mousePosition);

    public Type ControllerType => typeof(CameraController);

    public void Initialize() { }

    public void EnableController() { }

    public void DisableController() { }
}
