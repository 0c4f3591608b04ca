/*
 * Stress-tests sphere overlap queries. Each frame it runs callNumber radius-10 checks at its own
 * position, using either the allocating OverlapSphere or OverlapSphereNonAlloc into a shared
 * ten-slot buffer, and discards the results.
 */
using UnityEngine;

public class UnityAPITester : MonoBehaviour
{
    public int callNumber;                      // 调用次数
    public bool normalMode;                     // true动态数组 false静态数组

    static readonly Collider[] MemoryCached = new Collider[10];

    Camera mainCamera;
    // Use this for initialization
    void Start()
    {
        mainCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < callNumber; i++)
        {
            if (normalMode)
            {
                Collider[] col = Physics.OverlapSphere(transform.position, 10f);
            }
            else
            {
                int len = Physics.OverlapSphereNonAlloc(transform.position, 10f, MemoryCached);
            }
        }
    }

}
