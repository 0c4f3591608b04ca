/*
 * Test helper that spawns the spear prefab at shootPoint and initializes its BossSpear to fly
 * toward target plus offset using gravity and angle. It can be triggered from an on-screen button
 * or the context menu.
 */
using UnityEngine;

public class SpearTester : MonoBehaviour
{
	public Transform shootPoint;
	public Transform target;

	public GameObject spear;

	public Vector3 offset;

	public bool enableDebug = false;
	public float moveSpeed;
	public float gravity = -40;
	public float angle = 30;

    private void OnGUI()
    {
        if (GUILayout.Button("Create Spear")) 
        {
            CreateSpear();
        }
    }

	[ContextMenu("Create Spear")]
	public void CreateSpear ()
	{
		GameObject go = GameObject.Instantiate (spear);
		BossSpear boss = go.GetComponent<BossSpear> ();
		go.transform.position = shootPoint.position;

		boss.Init (shootPoint.position, target.position + offset, gravity, angle, null,null);

		// Pausing the editor right after the spawn lets the spear's starting state be inspected.
		if (enableDebug) {
			Debug.Break ();
		}
	}


}
