/*
 * Keeps the camera at the offset it had from the ball at Start, with its starting rotation. It
 * updates in LateUpdate, after every Update, so it follows the ball's position for that frame.
 * Once the run finishes, the camera stays where it is.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{

    public GlobalVariables globalVariables;

    public Transform ballTransform;

    private Transform camTransform;
    private Vector3 initialDistanceFromBall;
    private Vector3 initialRotation;

    public float totalDestroyedMoveTime;
    private float destroyedMoveTime;

    void Start ()
    {
        camTransform = GetComponent<Transform>();
        // The offset is ball minus camera, so subtracting it from the ball's later position
        // restores the same relative placement.
        initialDistanceFromBall = ballTransform.position - camTransform.position;
        initialRotation = camTransform.rotation.eulerAngles;
    }
	
	void LateUpdate ()
    {
        if (!globalVariables.runFinished)
        {
            if (globalVariables.JumpingOtherGroup)
            {
                JumpCamMove();
            }
            else
            {
                NoJumpCamMove();
            }
        }
        else
        {
        }
    }

    void JumpCamMove()
    {
        camTransform.position = ballTransform.position - initialDistanceFromBall;

        camTransform.rotation = Quaternion.Euler(initialRotation);
    }

    void NoJumpCamMove()
    {
        camTransform.position = ballTransform.position - initialDistanceFromBall;

        camTransform.rotation = Quaternion.Euler(initialRotation);
    }

    void BallDestroyedMove()
    {

    }

    public void BallDestroyed()
    {
        // Resets the destroyed-move timer to its full duration.
        destroyedMoveTime = totalDestroyedMoveTime;
    }

    /// <summary>
    /// Places the camera at once, without waiting for the next LateUpdate.
    /// </summary>
    public void RunStarted()
    {
        NoJumpCamMove();
    }
}
