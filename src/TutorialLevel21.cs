/*
 * Plays the level 21 tutorial. It raises every sprite of the rocket launcher, points an arrow at
 * it, then calls OnCapture on its cell group and fades out. The in-progress flag stays set until
 * the fade-out tween completes, at which point the object destroys itself.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class TutorialLevel21 : MonoBehaviour
{
    public SpriteRenderer Fade;
    public GameObject Arrow;
    public GameObject RocketLauncher;
    public BaseCellGroup RockerLauncherGroup;
    
    // Use this for initialization
    IEnumerator Start()
    {
        Container.Get<LevelController>().IsTutorialInProgress = true;
        
        yield return new WaitUntil(() => !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress);
        
        yield return new WaitForSeconds(0.25f);

        // Raises every child renderer, because the launcher is drawn from several sprites.
        var renderers = RocketLauncher.GetComponentsInChildren<SpriteRenderer>();
        foreach (var render in renderers)
        {
            render.sortingOrder = 10;
        }
        
        Fade.DOColor(new Color(0, 0, 0, 0.5f), 0.45f);
        Arrow.transform.DOMove(new Vector3(1.4f, 2.4f, 0), 0.45f);

        yield return new WaitForSeconds(1.5f);

        RockerLauncherGroup.OnCapture();

        yield return new WaitForSeconds(1f);

        Arrow.GetComponent<SpriteRenderer>().DOColor(Color.clear, 0.45f);
        Fade.DOColor(Color.clear, 0.45f).OnComplete(() =>
        {
            Container.Get<LevelController>().IsTutorialInProgress = false;
            Destroy(gameObject);
        });
    }
}
