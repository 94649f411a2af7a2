/*
 * Fades the image's alpha from maxALpha to minAlpha over transitionTime seconds, then loads scene
 * index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlnoLiaFadeOut : MonoBehaviour
{
    public Image fadingImage;
    public float maxALpha;
    public float minAlpha;
    public float transitionTime;
    float currentTransitionTime;
    Color imageColor;
    bool loadStart;
    // Start is called before the first frame update
    void Start()
    {
        currentTransitionTime = 0f;
        imageColor = fadingImage.color;
        loadStart = false;
    }

    // Update is called once per frame
    void Update()
    {
        currentTransitionTime += Time.deltaTime;
        float val = currentTransitionTime / transitionTime;
        // The value is clamped to 1 only on the first frame it reaches 1, so the scene load fires
        // on that frame; later frames give values above 1 and skip it.
        if (val >= 1f && !loadStart)
        {
            val = 1f;
            loadStart = true;
        }
        imageColor.a = Mathf.Lerp(maxALpha, minAlpha, val);
        fadingImage.color = imageColor;

        if(val == 1f && loadStart)
        {
            SceneManager.LoadScene(1);
        }
    }
}
