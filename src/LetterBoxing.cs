using UnityEngine;

/* place script on camera where you want the letterbox effect */

[RequireComponent(typeof(Camera))]
public class LetterBoxing : MonoBehaviour
{
    // the final aspect ratio we are looking for
    const float KEEP_ASPECT = 1.6f;

    /// <summary>
    /// Runs once, so resizing the window later keeps the old viewport.
    /// </summary>
    void Start()
    {
        float targetaspect = KEEP_ASPECT; // width:height ratio

        float windowaspect = (float)Screen.width / (float)Screen.height; // current window aspect ratio
        // 4:3 gives 1.333/1.6 = 0.833: the viewport is 0.833 high, with 0.083 bars top and bottom.
        float scaleheight = windowaspect / targetaspect; // current viewport height scale between 0.0 and 1.0

        Camera camera = GetComponent<Camera>();
        if (scaleheight < 1.0f) // add letterbox
        {
            Rect rect = camera.rect;
            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;
            camera.rect = rect;
        }
        else // add pillarbox
        {
            // 16:9 gives 1.778/1.6 = 1.111: width 0.9, with x at 0.05.
            float scalewidth = 1.0f / scaleheight;
            Rect rect = camera.rect;

            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            camera.rect = rect;
        }
    }
}
