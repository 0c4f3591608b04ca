// SlicedMesh: a nine-sliced bar mesh over an enemy's head, filled from the left up to FillAmount.
using UnityEngine;

public class SlicedMesh : MonoBehaviour
{
    [SerializeField] private float fillAmount = 1f;

    /// <summary>
    /// The filled part, from 0 to 1.
    /// </summary>
    public float FillAmount
    {
        set { fillAmount = Mathf.Clamp01(value); }
    }
}
