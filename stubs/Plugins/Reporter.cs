// Stand-in for the in-game log viewer asset that ReporterGUI draws, which is not here. Its window is drawn
// with the engine's GUI, which draws nothing here, so there is nothing for it to draw.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}
