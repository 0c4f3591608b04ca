/*
 * Places a shadow sprite on the surface directly below the object and tints it by height.
 * UpdateShadow casts one downward ray, up to maxDistance against layerMask. It runs on Start and
 * on each enable, not every frame, so the shadow does not follow later movement. With no hit, the
 * shadow object is deactivated.
 */
using UnityEngine;

public class StaticSpriteShadow : MonoBehaviour 
{
    public SpriteRenderer shadow;
    public Vector3 offset;
    public Color colorNear;
    public Color colorFar;
    public bool alphaOnly;
    public float maxDistance = 10.0f;
    public LayerMask layerMask = -1;
    public float spriteVisibleDistance = 50.0f;
    private RaycastHit hitInfo = new RaycastHit();

    void Start () 
    {
        UpdateShadow();
    }

    void OnEnable()
    {
        UpdateShadow();
    }

    void UpdateShadow()
    {
        bool hit = Physics.Raycast (transform.position, Vector3.down, out hitInfo, maxDistance, layerMask);

        if (hit)
        {
            Vector3 temp = transform.position + Vector3.down * hitInfo.distance;

            temp += offset;

            shadow.transform.position = temp;

            // A hit at 2.5 with maxDistance 10 gives step 0.25, a quarter of the way from
            // colorNear to colorFar.
            float step = Mathf.Clamp01(hitInfo.distance / maxDistance);

            // alphaOnly keeps the sprite's current RGB and blends only its alpha.
            if (alphaOnly)
            {
                Color temp2 = shadow.color;

                temp2.a = Mathf.Lerp(colorNear.a, colorFar.a, step);

                shadow.color = temp2;
            }
            else
            {
                Color temp2 = Color.Lerp(colorNear, colorFar, step);

                shadow.color = temp2;
            }

            if (!shadow.gameObject.activeSelf)
            {
                shadow.gameObject.SetActive(true);
            }
        }
        else
        {
            if (shadow.gameObject.activeSelf)
            {
                shadow.gameObject.SetActive(false);
            }
        }
    }
}
