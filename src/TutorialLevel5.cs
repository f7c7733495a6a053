/*
 * Plays the level 5 tutorial. It raises the mirror, points an arrow at it, calls OnCapture on
 * MirrorRotateGroup after 1.5 s, then fades out. The flag is cleared and the object destroyed when
 * the fade-out finishes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class TutorialLevel5 : MonoBehaviour
{
    public SpriteRenderer Fade;
    public GameObject Arrow;
    public GameObject Mirror;
    public BaseCellGroup MirrorRotateGroup;
    
    // Use this for initialization
    IEnumerator Start()
    {
        Container.Get<LevelController>().IsTutorialInProgress = true;
        
        yield return new WaitUntil(() => !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress);
        
        yield return new WaitForSeconds(0.25f);
        
        // The mirror is drawn by a SpriteShapeRenderer, so its sorting order is set on that
        // component rather than on a SpriteRenderer.
        Mirror.GetComponent<UnityEngine.Experimental.U2D.SpriteShapeRenderer>().sortingOrder = 10;
        
        Fade.DOColor(new Color(0, 0, 0, 0.5f), 0.45f);
        Arrow.transform.DOMove(new Vector3(1.5f, 2.5f, 0), 0.45f);
        
        yield return new WaitForSeconds(1.5f);

        MirrorRotateGroup.OnCapture();

        yield return new WaitForSeconds(1f);

        Arrow.GetComponent<SpriteRenderer>().DOColor(Color.clear, 0.45f);
        Fade.DOColor(Color.clear, 0.45f).OnComplete(() =>
        {
            Container.Get<LevelController>().IsTutorialInProgress = false;
            Destroy(gameObject);
        });
    }
}
