/*
 * Each frame, pressing Space spawns a new copy of the assigned object; Awake and Start do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DevTestUtility : MonoBehaviour
{
    public GameObject obj;

    private void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
            Instantiate(obj);
    }
}
