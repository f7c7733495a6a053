/*
 * Plays the level 3 tutorial in two phases. First it highlights the barrier cells and hands
 * control back to the player. Once any barrier has been hit by a laser, it disables the laser,
 * dims the scene again and calls OnCapture on MoveGroup before fading out and destroying itself.
 * Each barrier's TutorialHelper supplies the touch flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TutorialLevel3 : MonoBehaviour
{
    public SpriteRenderer Fade;
    public GameObject Arrow;
    public BaseCellGroup MoveGroup;
    public List<TutorialHelper> BarrierCellsArray;

    // Use this for initialization
    IEnumerator Start()
    {
        Container.Get<LevelController>().IsTutorialInProgress = true;
        
        yield return new WaitUntil(() => !Container.Get<SectionInitializeController>().IsSectionInitializeInProgress);
        
        yield return new WaitForSeconds(0.25f);

        foreach (var cell in BarrierCellsArray)
        {
            cell.GetComponent<SpriteRenderer>().sortingOrder = 10;
        }
        
        Fade.DOColor(new Color(0, 0, 0, 0.5f), 0.45f);
        Arrow.transform.DOMove(new Vector3(2.4f, -3.7f, 0), 0.45f);

        yield return new WaitForSeconds(1.75f);

        Fade.DOColor(Color.clear, 0.45f);
        Arrow.GetComponent<SpriteRenderer>().DOColor(Color.clear, 0.45f);
        
        // Cleared before the wait below so play resumes while the barriers are watched.
        Container.Get<LevelController>().IsTutorialInProgress = false;

        yield return new WaitUntil(() =>
        {
            // Find returns the first helper whose flag is set, or null while no barrier has been
            // touched.
            var touched = BarrierCellsArray.Find(cell =>
            {
                return cell.IsLaserTouched;
            });

            return touched != null;
        });

        yield return new WaitForSeconds(0.75f);

        Container.Get<Virus>().DisableLaser();

        // Set again so the second demonstration runs under the tutorial flag.
        Container.Get<LevelController>().IsTutorialInProgress = true;

        Fade.DOColor(new Color(0, 0, 0, 0.5f), 0.45f);
        
        MoveGroup.OnCapture();

        yield return new WaitForSeconds(1f);

        Fade.DOColor(Color.clear, 0.45f).OnComplete(() =>
        {
            Container.Get<LevelController>().IsTutorialInProgress = false;
            Destroy(gameObject);
        });
    }
}
