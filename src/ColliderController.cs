/*
 * Forwards every trigger contact with an object tagged "Obstacle" to
 * globalVariables.BallHitTheTrap.
 */
using UnityEngine;

public class ColliderController : MonoBehaviour
{
    public GlobalVariables globalVariables;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Obstacle"))
            globalVariables.BallHitTheTrap();
    }
}
