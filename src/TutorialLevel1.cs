/*
 * Plays the level 1 tutorial as one coroutine. It marks the tutorial as running, waits for section
 * setup, then dims the scene beneath the server and arrows. Next it captures the listed cells and
 * fades back out. Finally it restores the server's sorting order and clears the flag before the
 * object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TutorialLevel1 : MonoBehaviour
{
    public SpriteRenderer Fade;
    public ServerCell Server;
    public List<BaseCell> CaptureCellsArray;
    public GameObject LeftArrow;
    public GameObject RightArrow;
    public GameObject ServerArrow;

    // Use this for initialization
    IEnumerator Start()
    {
        
        Container.Get<LevelController>().IsTutorialInProgress = true;
        
        yield return new WaitUntil(() => !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress);
        yield return new WaitForSeconds(0.25f);

        // Order 10 keeps these sprites above the fade, which is set to 5, while the scene darkens.
        Server.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 10;
        LeftArrow.GetComponent<SpriteRenderer>().sortingOrder = 10;
        RightArrow.GetComponent<SpriteRenderer>().sortingOrder = 10;
        Fade.sortingOrder = 5;
        
        Fade.DOColor(new Color(0, 0, 0, 0.5f), 0.45f);
        LeftArrow.transform.DOMove(new Vector3(-2.4f, 0.45f, 0), 0.45f);
        RightArrow.transform.DOMove(new Vector3(2.4f, 0.45f, 0), 0.45f);

        // This wait includes the 0.45 s tweens, so the arrows rest in place for about one second.
        yield return new WaitForSeconds(1.45f);

        LeftArrow.transform.DOMove(new Vector3(-6f, 0.45f, 0), 0.3f);
        RightArrow.transform.DOMove(new Vector3(6f, 0.45f, 0), 0.3f);
        ServerArrow.transform.DOMove(new Vector3(-1.2f, 3.85f, 0), 0.3f);

        foreach (var cell in CaptureCellsArray)
        {
            cell.OnCapture();
            // Captures one cell per frame, so the captures play out as a visible sequence.
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        Fade.DOColor(Color.clear, 0.45f);
        ServerArrow.GetComponent<SpriteRenderer>().DOColor(Color.clear, 0.45f);

        yield return new WaitForSeconds(0.45f);

        Server.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 0;
        Container.Get<LevelController>().IsTutorialInProgress = false;
        
        Destroy(gameObject);
    }
}
