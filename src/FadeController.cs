using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Covers the screen with a full-screen image while scenes change.
/// </summary>
public class FadeController : MonoBehaviour, IController
{
    [SerializeField] private Image _fadeImage;
    [SerializeField] private float _fadeDuration = .3f;

    public bool IsEnabled;

    public Type ControllerType => typeof(FadeController);

    public void Initialize() { }

    public void EnableController() { }

    public void DisableController() { }

    /// <summary>
    /// Covers the screen after the delay, then calls onFaded.
    /// </summary>
    public void EnableFade(float delay, Action onFaded)
    {
        IsEnabled = true;
        _fadeImage.gameObject.SetActive(true);
        Observable.Timer(TimeSpan.FromSeconds(delay)).Subscribe(x =>
            _fadeImage.DOColor(Color.black, _fadeDuration).OnComplete(onFaded));
    }

    public void DisableFade()
    {
        _fadeImage.DOColor(Color.clear, _fadeDuration).OnComplete(() =>
        {
            _fadeImage.gameObject.SetActive(false);
            IsEnabled = false;
        });
    }
}
