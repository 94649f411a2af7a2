using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Traps are hidden. A jump shows the traps of the group ahead for trapShowTime seconds; a crash
/// shows every trap of the level.
/// </summary>
public class TrapViewer : MonoBehaviour
{
    public GlobalVariables globalVariables;
    public CreateBlocks createBlocks;
    public float trapShowTime;

    public void JumpStarted()
    {
        List<Obstacle> obstacles = createBlocks.blockGroups[globalVariables.currentBlockIndex + 1].obstacles;
        SetTrapsVisible(obstacles, true);
        StartCoroutine(HideTraps(obstacles));
    }

    IEnumerator HideTraps(List<Obstacle> obstacles)
    {
        yield return new WaitForSeconds(trapShowTime);
        SetTrapsVisible(obstacles, false);
    }

    public void BallDestroyed()
    {
        // A pending hide is dropped so that every trap stays shown after the crash.
        StopAllCoroutines();
        for (int i = 0; i < createBlocks.blockGroups.Count; i++)
        {
            SetTrapsVisible(createBlocks.blockGroups[i].obstacles, true);
        }
    }

    void SetTrapsVisible(List<Obstacle> obstacles, bool visible)
    {
        for (int i = 0; i < obstacles.Count; i++)
        {
            obstacles[i].gameObject.GetComponent<Renderer>().enabled = visible;
        }
    }
}
