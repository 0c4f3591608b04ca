/*
 * Forwards each OnGUI pass to the Reporter component fetched once from the same GameObject in
 * Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    Reporter reporter;

    // Use this for initialization
    void Awake()
    {
        reporter = this.gameObject.GetComponent<Reporter>();
    }

    void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}
