using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's screen: the Virus's health bar, shown only in levels.
/// </summary>
public class LevelUIController : MonoBehaviour, IController
{
    [SerializeField] private Image _healthBar;

    public Type ControllerType => typeof(LevelUIController);

    public void Initialize() { }

    public void EnableController()
    {
        gameObject.SetActive(true);
    }

    public void DisableController()
    {
        gameObject.SetActive(false);
    }

    public void SetVirusHealth(float health)
    {
        _healthBar.fillAmount = health / Container.Get<Virus>().MaxHealth;
    }
}
