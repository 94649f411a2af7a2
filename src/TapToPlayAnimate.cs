/*
 * Pulses the text in a triangle wave over transitionTime. Scale goes from 1 to maxScale and alpha
 * from minAlpha to 1, then both return.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapToPlayAnimate : MonoBehaviour
{
    public Vector3 maxScale;
    public float transitionTime;
    public float minAlpha;
    Text text;
    RectTransform textRect;
    Color initialColor;
    float currentTransitionProcess;

    void Awake()
    {
        text = GetComponent<Text>();
        textRect = GetComponent<RectTransform>();
        initialColor = text.color;
        currentTransitionProcess = 0;
    }

    // Update is called once per frame
    void Update()
    {
        currentTransitionProcess += Time.deltaTime;
        currentTransitionProcess %= transitionTime;
        // Rises from 0 to 1 over the first half of the cycle and falls back over the second. With
        // transitionTime 2, the value is 0.5 at 0.5 s, 1 at 1 s and 0.5 at 1.5 s.
        float currentProcessVal = currentTransitionProcess < transitionTime / 2 ? currentTransitionProcess * 2 / transitionTime
                                                                                : (transitionTime - currentTransitionProcess) * 2 / transitionTime;
        textRect.localScale = Vector3.Lerp(new Vector3(1, 1, 1), maxScale, currentProcessVal);
        float alpha = Mathf.Lerp(minAlpha, 1, currentProcessVal);
        initialColor.a = alpha;
        text.color = initialColor;
    }
}
