/*
 * Plays the level 11 tutorial. After section setup it raises the sorting order of the listed cells
 * and the firewall connection, then points arrows at them for 2.5 s before fading out. The
 * in-progress flag is cleared, and the object destroyed, only when the fade-out tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TutorialLevel11 : MonoBehaviour
{
    public SpriteRenderer Fade;
    public GameObject ArrowSpecialCell;
    public GameObject ArrowFirewallCells;
    public List<BaseCell> Cells;
    
    // Use this for initialization
    IEnumerator Start()
    {
        Container.Get<LevelController>().IsTutorialInProgress = true;
        
        yield return new WaitUntil(() => !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress);
        
        yield return new WaitForSeconds(0.25f);

        foreach (var cell in Cells)
        {
            cell._spriteRenderer.sortingOrder = 10;
        }

        // Finds the spawned connection by its clone name and places it at order 9, one below the
        // cells. An object with that name must exist in the scene.
        GameObject.Find("Firewall Connection(Clone)").GetComponent<SpriteRenderer>().sortingOrder = 9;

        Fade.DOColor(new Color(0, 0, 0, 0.5f), 0.45f);
        ArrowSpecialCell.transform.DOMove(new Vector3(-0.97f, 1.05f, 0), 0.45f);
        ArrowFirewallCells.transform.DOMove(new Vector3(1.3f, -1.2f, 0), 0.45f);
        
        yield return new WaitForSeconds(2.5f);

        ArrowSpecialCell.GetComponent<SpriteRenderer>().DOColor(Color.clear, 0.45f);
        ArrowFirewallCells.GetComponent<SpriteRenderer>().DOColor(Color.clear, 0.45f);
        
        Fade.DOColor(Color.clear, 0.45f).OnComplete(() =>
        {
            Container.Get<LevelController>().IsTutorialInProgress = false;
            Destroy(gameObject);
        });
    }
}
