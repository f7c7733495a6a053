using UnityEngine;

public class TestRoundSpawn : MonoBehaviour
{
    public GameObject Prefab;
    public Transform Server1;
    public Transform Server2;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        // Gets the direction from Server1 to Server2 in radians, then converts it to degrees.
        var angle = Mathf.Atan2(Server2.position.y - Server1.position.y, Server2.position.x - Server1.position.x);
        var degrees = Mathf.Rad2Deg * angle;
        for (int i = 0; i < 1000; i++)
        {
            // Random.Range with ints excludes 315, so offsets run from 45 to 314 degrees around
            // the reversed direction. This leaves a 90-degree gap facing Server1.
            var randomAngle = (Random.Range(45, 315) + degrees - 180) * Mathf.Deg2Rad;
            var pos = new Vector3(Server2.position.x + Mathf.Cos(randomAngle) * 10, Server2.position.y + Mathf.Sin(randomAngle) * 10);
            Instantiate(Prefab, pos, Quaternion.identity);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
