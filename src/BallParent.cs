/*
 * Shows or hides the ball by switching the Renderer on ballTransform, which is fetched with
 * GetComponent on every call.
 */
using UnityEngine;

public class BallParent : MonoBehaviour
{

    public Transform ballTransform;

    private BallType ballType;

    public void ActivateRenderers()
    {
        ballTransform.GetComponent<Renderer>().enabled = true;
    }

    public void DeactivateRenderers()
    {
        ballTransform.GetComponent<Renderer>().enabled = false;
    }

    public void ClearTrailRenderer()
    {

    }
}
