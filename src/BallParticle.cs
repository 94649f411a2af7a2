/*
 * Keeps a particle system on the ball's position every frame and ties its emission rate to
 * GameSpeed.
 */
using UnityEngine;

public class BallParticle : MonoBehaviour
{

    public GlobalVariables globalVariables;

    public Transform ballTransform;

    private ParticleSystem ballParticle;
    private Transform particleTransform;

    void Start ()
    {
        ballParticle = GetComponent<ParticleSystem>();
        particleTransform = GetComponent<Transform>();
	}
	
	void Update ()
    {
        var emi = ballParticle.emission;
        // The rate is per second, so a GameSpeed of 20 emits about 20 particles each second.
        emi.rateOverTime = globalVariables.GameSpeed;

        FollowBall();
    }

    public void FollowBall()
    {
        particleTransform.position = ballTransform.position;
    }
}
