/*
 * Moves a ball forward along z through a series of block groups, steers it sideways within a
 * clamped x range, and can shatter it into fragment rigidbodies. Each frame Update rolls and spins
 * the ball. When the ball reaches the current group's endZ, it either starts a jump to the next
 * group or, after the last group, reports the run complete. During a jump, jumpMove drops the ball
 * along a circular arc, and JumpFinish places it one height interval lower and advances to the
 * next group. The ball shares its progress through GlobalVariables: JumpingOtherGroup,
 * currentBlockIndex, GameSpeed and runFinished.
 */
using UnityEngine;
using System.Collections;

public class BallController : MonoBehaviour {

    public BallParent ballParent;
	public Transform ballTransform;
    public Transform ballFragmentsParentTransform;

    /// <summary>
    /// These three arrays run in parallel, so index i in each refers to the same child of
    /// ballFragmentsParentTransform; Awake fills them.
    /// </summary>
    private GameObject[] fragmentObjects;
    private Transform[] fragmentTransforms;
    private Rigidbody[] fragmentRigidbodies;

    [HideInInspector]
    public Vector3 ballInitialPos;

    public TrailRenderer ballTrailRenderer;

    public GlobalVariables globalVariables;
    public CreateBlocks createBlocks;
    public TrapViewer trapViewer;
    public CameraMovement cameraMovement;

    public bool roll = false;

    public float rotateSpeed;
    public float ballHeightAccBlocks;

    [HideInInspector]
    public float jumpingZ = 0f;
    [HideInInspector]
    public float jumpingStartY;
    public float jumpingChamberRadius;
    public float ballMaxPosX;
    public float ballMoveSpeedX;
    public float currentMoveDirectionX = 0f;

    public Material mat;


    void Awake ()
    {
        // All three arrays are sized to the fragment parent's child count, so there is one slot
        // per fragment child.
        fragmentObjects = new GameObject[ballFragmentsParentTransform.childCount];
        fragmentTransforms = new Transform[ballFragmentsParentTransform.childCount];
        fragmentRigidbodies = new Rigidbody[ballFragmentsParentTransform.childCount];

        for (var i = 0; i < ballFragmentsParentTransform.childCount; i++)
        {
            fragmentTransforms[i] = ballFragmentsParentTransform.GetChild(i);
            fragmentObjects[i] = fragmentTransforms[i].gameObject;
            fragmentRigidbodies[i] = fragmentTransforms[i].GetComponent<Rigidbody>();
        }
    }

    void Start ()
    {
        // Captured once, from wherever the scene placed the ball when Start runs.
        ballInitialPos = ballTransform.position;
    }

    void Update ()
    {
        // Nothing moves after the run finishes. XMove still runs while roll is false, so the ball
        // can be steered sideways before it starts rolling forward.
        if (!globalVariables.runFinished)
        {
            if (roll)
            {
                if (!globalVariables.JumpingOtherGroup)
                {
                    RollMove();
                    Rotate();
                    
                    // If another group follows, a jump starts. On the last group the run completes
                    // only once the ball is more than one unit past runFinishZ; with runFinishZ
                    // 100, that is any z above 101.
                    if (ballTransform.position.z >= createBlocks.blockGroups[globalVariables.currentBlockIndex].endZ)
                    {
                        if(globalVariables.currentBlockIndex + 1 < createBlocks.blockGroups.Count)
                        {
                            if (!globalVariables.runFinished)
                                JumpStart();
                        }
                        else if(ballTransform.position.z - 1 > globalVariables.runFinishZ)
                        {
                            globalVariables.RunCompleted();
                        }
                    }
                }
                else
                {
                    jumpMove();
                    Rotate();
                }
            }

            XMove();
            AdjustTrail();
        }
    }

    /// <summary>
    /// Flips the direction between 1 and -1. From the initial 0 the first call gives -1, because
    /// any value other than -1 becomes -1.
    /// </summary>
    public void XMoveStart()
    {
        if(currentMoveDirectionX == -1)
        {
            currentMoveDirectionX = 1;
        }
        else
        {
            currentMoveDirectionX = -1;
        }
    }

    /// <summary>
    /// Sideways speed scales with GameSpeed, and x is clamped to plus or minus ballMaxPosX. With
    /// GameSpeed 20, ballMoveSpeedX 0.5 and a 0.02 s frame, the step is 0.2, so at x 2.9 with a
    /// limit of 3 the ball snaps to 3. A direction of 0 moves nothing.
    /// </summary>
    void XMove()
    {
        if(currentMoveDirectionX == 1)
        {
            var movement = globalVariables.GameSpeed * ballMoveSpeedX * Time.deltaTime;
            if(movement + ballTransform.position.x < ballMaxPosX)
            {
                ballTransform.position += new Vector3(movement, 0, 0);
            }
            else
            {
                ballTransform.position = new Vector3(ballMaxPosX, ballTransform.position.y, ballTransform.position.z);
            }
        }
        else if(currentMoveDirectionX == -1)
        {
            var movement = -globalVariables.GameSpeed * ballMoveSpeedX * Time.deltaTime;
            if (movement + ballTransform.position.x > -ballMaxPosX)
            {
                ballTransform.position += new Vector3(movement, 0, 0);
            }
            else
            {
                ballTransform.position = new Vector3(-ballMaxPosX, ballTransform.position.y, ballTransform.position.z);
            }
        }
    }

    void JumpStart()
    {
        // jumpingZ counts the distance travelled since the jump began, and jumpingStartY anchors
        // the top of the arc.
        jumpingZ = 0;
        jumpingStartY = ballTransform.position.y;
        globalVariables.JumpingOtherGroup = true;

        trapViewer.JumpStarted();
    }

    void JumpFinish()
    {
        // The landing height is set to the start height minus blockGroupsHeightInterval instead of
        // the arc's last height, so each landing is exactly one interval lower.
        ballTransform.position = new Vector3(ballTransform.position.x, jumpingStartY - createBlocks.blockGroupsHeightInterval, ballTransform.position.z);

        globalVariables.JumpingOtherGroup = false;
        // Once the flag is cleared, the next Update checks the new group's endZ.
        globalVariables.currentBlockIndex++;
    }

    void RollMove()
    {
        ballTransform.position += new Vector3(0, 0, globalVariables.GameSpeed * Time.deltaTime);
    }

    void jumpMove()
    {
        float movement = Time.deltaTime * globalVariables.GameSpeed;
        jumpingZ += movement;

        float heightReduce;
        // The drop follows a circle of radius r: r minus the square root of r squared minus
        // jumpingZ squared. With r 5 and jumpingZ 3 the drop is 5 minus 4, which is 1. Once
        // jumpingZ exceeds r the value under the root goes negative, and the drop is taken as 0.
        float heightReduceSquared = jumpingChamberRadius * jumpingChamberRadius - jumpingZ * jumpingZ;
        if (heightReduceSquared >= 0)
        {
            heightReduce = jumpingChamberRadius - Mathf.Sqrt(heightReduceSquared);
        }
        else
        {
            heightReduce = 0;
        }

        ballTransform.position = new Vector3(ballTransform.position.x, jumpingStartY - heightReduce, ballTransform.position.z + movement);

        // The jump ends at the next group's startZ. Index currentBlockIndex + 1 exists because
        // JumpStart only runs when another group follows.
        if(ballTransform.position.z >= createBlocks.blockGroups[globalVariables.currentBlockIndex + 1].startZ)
        {
            JumpFinish();
        }
    }

    void Rotate()
    {
        // The spin is about the world x axis, at a rate proportional to GameSpeed.
        ballTransform.Rotate(new Vector3(globalVariables.GameSpeed * rotateSpeed * Time.deltaTime, 0, 0), Space.World);
    }

    void AdjustTrail()
    {
        
    }

    /// <summary>
    /// Places the fragment parent at the ball and activates every fragment at a random local offset
    /// of up to 1.5 on each axis. Each fragment gets a velocity of 0 to 2.5 on x and z and 0 to 10
    /// on y after the factor of 5. The whole ball is then hidden and the camera and trap viewer are
    /// told.
    /// </summary>
    public void DestroyBall()
    {
        StartCoroutine(ClearTrailNextFrame());

        ballFragmentsParentTransform.position = ballTransform.position;

        for (int i = 0; i < fragmentObjects.Length; i++)
        {
            fragmentObjects[i].SetActive(true);
            fragmentTransforms[i].localPosition = new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f));
            fragmentRigidbodies[i].velocity = new Vector3(Random.Range(0f, 0.5f), Random.Range(0f, 2f), Random.Range(0f, 0.5f)) * 5;
        }

        ballParent.DeactivateRenderers();

        cameraMovement.BallDestroyed();
        trapViewer.BallDestroyed();
    }

    /// <summary>
    /// Hides all fragments again, undoing the activation done in DestroyBall.
    /// </summary>
    public void DeactivateFragments()
    {
        for (var i = 0; i < fragmentObjects.Length; i++)
        {
            fragmentObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// The yield defers the trail clear past the frame in which the ball was destroyed.
    /// </summary>
    IEnumerator ClearTrailNextFrame()
    {
        yield return new WaitForSeconds(0);

        ballParent.ClearTrailRenderer();
    }
}
