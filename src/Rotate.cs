using UnityEngine;

public class Rotate : MonoBehaviour
{
    private Vector3 angle;

    // Use this for initialization
    void Start()
    {
        angle = this.transform.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // This turns at 100 degrees per second, which is about 1.67 degrees per frame at 60 fps.
        angle.y += Time.deltaTime * 100;
        this.transform.eulerAngles = angle;
    }
}
