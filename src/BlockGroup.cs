/*
 * Describes one group of blocks: its length, position, obstacles and scene object, plus the z span
 * the ball controller uses to decide when to jump.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockGroup {

    public int groupLength;

    public Vector3 position;
    
    public List<Obstacle> obstacles;

    public GameObject blockGO;

    public float startZ;
    public float endZ;

    public BlockGroup(int groupLength)
    {
        this.groupLength = groupLength;
    }

    public void AddObstacle(Obstacle obstacle)
    {
        if(obstacles == null)
        {
            obstacles = new List<Obstacle>();
        }

        obstacles.Add(obstacle);
    }

    public void SetBlockObject(GameObject gameObject)
    {
        this.blockGO = gameObject;
    }

    /// <summary>
    /// Needs SetBlockObject first. The span is the object's z centre minus and plus half its local
    /// z scale, so z 50 with scale 20 gives 40 to 60.
    /// </summary>
    public void CalcStartEndZ()
    {
        Transform trans = blockGO.GetComponent<Transform>();
        startZ = trans.position.z - trans.localScale.z / 2;
        endZ = trans.position.z + trans.localScale.z / 2;
    }
}
