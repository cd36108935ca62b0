/*
 * Shows a text as glyph sprites that fade in while the player stands in the trigger. Start turns
 * each non-space character into two hidden clones of _char: a glyph under child 0 and a dark
 * shadow under child 1. It then sizes the frame, draws a LineRenderer outline, and caches the
 * renderers. FixedUpdate reveals one glyph pair every 5th frame and raises alpha while the player
 * is reading. Once the player leaves, alpha falls until everything is hidden and the script idles.
 * applyParallax shifts the root, the glyphs and the frame by different amounts as the player
 * moves.
 */
using UnityEngine;

public class Hieroglyphe_script : MonoBehaviour {

    public GameObject _char;
    GameObject frame;
    Vector3 initPos;

    public Sprite[] sprites;
    SpriteRenderer[] sr;
    SpriteRenderer[] sr_black;

    Renderer socleTxtRenderer;

    int numberOfLine = 1;
    int lineLength = 5;
    float space = 0.9f;

    LineRenderer line;

    public string text;
    char[] textArr;

    int charToDisplay = 0;

    float alpha;

    float xPos;

    bool playerIsReading;

    bool wait;

    bool stop;

    float parallax_x;
    float parallax_z;

    Vector3 nativePos;

    Vector3 frameNativePos;

    void Start() {

        // When the parent is turned 180 degrees, the frame child is rotated to match.
        if (transform.parent.eulerAngles.y == 180)
            transform.parent.GetChild(1).transform.localRotation = Quaternion.Euler(45, 180, 0);

        line = GetComponent<LineRenderer>();
        line.useWorldSpace = false;
        line.widthMultiplier = 0.07f;

        frame = transform.parent.GetChild(1).gameObject;
        frame.GetComponent<SpriteRenderer>().material.SetColor("_Color", new Color(1, 1, 1, alpha));
        frame.GetComponent<SpriteRenderer>().sortingOrder = -2;

        socleTxtRenderer = transform.parent.GetChild(2).GetComponent<Renderer>();
        socleTxtRenderer.gameObject.name = "Socle_ToRead";
        socleTxtRenderer.material.SetColor("_EmissionColor", new Color(.1f, .1f, .1f));

        // Each non-space character becomes sprite index c - 'a', so 'a' is 0 and 'e' is 4.
        textArr = text.ToCharArray();

        // Subtracting Vector3.down moves the start point 7 units up.
        initPos = transform.position - Vector3.down * 7;

        // A new line starts every lineLength characters: 12 characters give 3 lines.
        for (int i = 0; i < textArr.Length; i++) {
            if (i % lineLength == 0 && i != 0)
                numberOfLine++;
        }

        // For 3 lines, spaceCovered is 8.1, so the frame is 5 + 2.7 + 7.29 = 14.99 wide and 2.15 *
        // 5 + 8.1 = 18.85 high.
        if (textArr.Length > lineLength) {
            float spaceCovered = space * 9;
            frame.transform.position = new Vector3(transform.position.x, initPos.y, initPos.z);
            frame.transform.localScale = new Vector3(lineLength + (3 * space) + spaceCovered * 0.9f, (1f * 2.15f) * (numberOfLine * 2 - 1) + spaceCovered, 1);

            // Raises the start by one unit per extra line and, through integer division, shifts it
            // 2 * 0.9 = 1.8 left.
            initPos -= (numberOfLine - 1) * Vector3.down;

            initPos -= ((lineLength / 2) * space) * Vector3.right;
        }

        else initPos -= (textArr.Length / 2) * Vector3.right;

        xPos = initPos.x;

        for (int i = 0; i < textArr.Length; i++) {

            // A wrap moves down 2 units and returns to xPos. A space falling at the start of a
            // line does not advance, so no line begins with a gap.
            bool wrapped = false;

            if (i % lineLength == 0 && i != 0) {
                initPos += Vector3.down * 2;
                initPos = new Vector3(xPos, initPos.y, initPos.z);
                wrapped = true;
            }
            if (textArr[i] != ' ') {
                createChar(textArr[i] - 'a');
                initPos += Vector3.right * space;
            } else
            if (!wrapped)
                initPos += Vector3.right * space;
        }

        // Builds a closed five-point rectangle in local space: x spans ±(1.8 + 1.8) = ±3.6, the
        // top is 1.8 above the first glyph, and the bottom is 1.8 below the last glyph.
        float padding = 2;

        float xMargin = space * padding;
        float yMargin = space * padding;

        line.SetPosition(0, new Vector3(-((lineLength / 2) * space) - xMargin, transform.GetChild(0).GetChild(0).localPosition.y + yMargin, 0));
        line.SetPosition(1, new Vector3(((lineLength / 2) * space) + xMargin, transform.GetChild(0).GetChild(0).localPosition.y + yMargin, 0));
        line.SetPosition(2, new Vector3(((lineLength / 2) * space) + xMargin, transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1).localPosition.y - yMargin, 0));
        line.SetPosition(3, new Vector3(-((lineLength / 2) * space) - xMargin, transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1).localPosition.y - yMargin, 0));
        line.SetPosition(4, new Vector3(-((lineLength / 2) * space) - xMargin, transform.GetChild(0).GetChild(0).localPosition.y + yMargin, 0));

        line.material.SetColor("_Color", new Color(1, 1, 1, 0));

        // Each createChar call adds one child under child 0 and one under child 1, so both arrays
        // have the same length.
        sr = new SpriteRenderer[transform.GetChild(0).childCount];
        sr_black = new SpriteRenderer[transform.GetChild(0).childCount];

        for (int i = 0; i < transform.GetChild(0).childCount; i++) {
            sr[i] = transform.GetChild(0).GetChild(i).GetComponent<SpriteRenderer>();
        }

        for (int i = 0; i < transform.GetChild(0).childCount; i++) {
            sr_black[i] = transform.GetChild(1).GetChild(i).GetComponent<SpriteRenderer>();
            // A sorting order of -1 puts the shadows behind the glyphs, and the frame at -2 sits
            // behind both.
            sr_black[i].sortingOrder = -1;
        }

        frameNativePos = frame.transform.position;
        nativePos = transform.position;
    }

    private void FixedUpdate() {

        // stop is set once a fade-out completes, and only OnTriggerEnter clears it.
        if (stop) return;

        if (playerIsReading) {

            // Time.frameCount counts rendered frames, while FixedUpdate can run zero or several
            // times per frame, so the reveal pace depends on both rates.
            if (Time.frameCount % 5 == 0)
                if (charToDisplay < transform.GetChild(0).childCount) {
                    if (charToDisplay < transform.GetChild(0).childCount) {
                        transform.GetChild(0).GetChild(charToDisplay).gameObject.SetActive(true);
                        transform.GetChild(1).GetChild(charToDisplay).gameObject.SetActive(true);
                    }
                    charToDisplay++;
                }

            // At a 0.02 s fixed step, 0.005 per step takes 4 s to go from 0 to 1.
            alpha += 0.005f;

            updateSpritesAlpha();

            applyParallax();
        }

        else
        if (!playerIsReading) {

            alpha -= 0.005f;

            if (alpha <= 0.001f) {
                if (alpha != 0) {
                    alpha = 0;
                    stop = true;
                    foreach (Transform t in transform.GetChild(0))
                        t.gameObject.SetActive(false);
                    foreach (Transform t in transform.GetChild(1))
                        t.gameObject.SetActive(false);
                    updateSpritesAlpha();
                    // Resetting the index makes the next reading reveal from the first glyph
                    // again.
                    charToDisplay = 0;
                }
            }
            else if (alpha > 0) {
                updateSpritesAlpha();
                applyParallax();
            }
        }

        // The clamp keeps the index at or below the last glyph.
        charToDisplay = Mathf.Clamp(charToDisplay, 0, transform.GetChild(0).childCount - 1);

        alpha = Mathf.Clamp(alpha, 0, 1);

    }

    void applyParallax() {

        // Once the player has crossed the screen, the parallax freezes until the next trigger
        // entry clears wait.
        if (sceneData.playerHasCrossedScreen)
            wait = true;

        if (wait) return;

        float range = 60;

        // The player's offset, clamped to ±60, maps onto ±0.5 on x and ±0.7 on z. An x offset of
        // 30 gives 1 * (90/120) - 0.5 = 0.25.
        parallax_x = (transform.position.x - sceneData.playerPos.x);
        parallax_x = Map(-0.5f, 0.5f, -range, range, parallax_x);

        parallax_z = (transform.position.z - sceneData.playerPos.z);
        parallax_z = Map(-0.7f, 0.7f, -range, range, parallax_z);

        // The root moves against the offset, the glyph child moves 1.25 times with it on x, and
        // the frame moves half against it, which separates the layers.
        transform.position = new Vector3(nativePos.x - parallax_x, nativePos.y, nativePos.z - parallax_z);

        transform.GetChild(0).position = new Vector3(nativePos.x + parallax_x * 1.25f, nativePos.y, nativePos.z + parallax_z);

        frame.transform.position = new Vector3(frameNativePos.x - parallax_x / 2, frameNativePos.y, frameNativePos.z + -(parallax_z / 2));
    }

    /// <summary>
    /// The 0.05 offset keeps glyphs and shadows invisible until alpha passes 0.05. The clamp keeps
    /// the pedestal faintly lit between 0.1 and 0.5, and the frame and outline follow at half
    /// strength.
    /// </summary>
    void updateSpritesAlpha() {

        foreach (SpriteRenderer s in sr)
            s.material.SetColor("_Color", new Color(1, 1, 1, alpha - 0.05f));

        foreach (SpriteRenderer s in sr_black)
            s.material.SetColor("_Color", new Color(0, 0, 0, alpha - 0.05f));

        float emission = Mathf.Clamp(alpha, 0.1f, 0.5f);
        socleTxtRenderer.material.SetColor("_EmissionColor", new Color(emission, emission, emission));


        frame.GetComponent<SpriteRenderer>().material.SetColor("_Color", new Color(0, 0, 0, alpha / 2));
        line.material.SetColor("_Color", new Color(1, 1, 1, alpha / 2 - .025f));
    }

    void createChar(int i) {
        // The sprite is set on _char itself before each pair is cloned.
        _char.GetComponent<SpriteRenderer>().sprite = sprites[i];

        // Glyphs go to layer 30 under child 0 and are named by sprite index; shadows go to layer
        // 29 under child 1. Both start inactive until FixedUpdate reveals them.
        GameObject g = Instantiate(_char, initPos, Quaternion.Euler(45, 0, 0));
        g.name = i.ToString();
        g.layer = 30;
        g.transform.parent = transform.GetChild(0);
        g.SetActive(false);

        GameObject l = Instantiate(_char, initPos, Quaternion.Euler(45, 0, 0));
        l.layer = 29;
        l.transform.parent = transform.GetChild(1);
        l.SetActive(false);
        // This half-alpha black is replaced by the first updateSpritesAlpha call.
        l.GetComponent<SpriteRenderer>().material.SetColor("_Color", new Color(0, 0, 0, .5f));
    }

    private void OnTriggerEnter(Collider c) {
        if (c.gameObject.name == "Player") {
            // Entering re-arms the script by clearing stop and unfreezing the parallax.
            stop = false;
            playerIsReading = true;
            wait = false;
        }
    }

    private void OnTriggerExit(Collider c) {
        if (c.gameObject.name == "Player") {
            playerIsReading = false;
        }
    }

    /// <summary>
    /// Same clamp-then-map as elsewhere: the value is limited to [from2, to2] and the result lies
    /// in [from, to].
    /// </summary>
    float Map(float from, float to, float from2, float to2, float value) {
        if (value <= from2) return from;

        if (value >= to2) return to;

        return (to - from) * ((value - from2) / (to2 - from2)) + from;
    }
}
