/*
 * Moves the banner container down by bannerHeight when a banner is presented, and returns it to
 * the origin when the banner stops.
 */
using UnityEngine;

public class BannerAdsController : MonoBehaviour
{
    public float bannerHeight;
    public RectTransform bannerContainer;

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    void OnBannerStop()
    {
        bannerContainer.anchoredPosition = Vector3.zero;
    }

    void OnBannerPresented()
    {
        var position = Vector3.zero;
        position.y = - bannerHeight;

        bannerContainer.anchoredPosition = position;
    }
}
