/*
 * Records an obstacle's start and length in block units within its group, its side, and the trap
 * GameObject that ClearLevel destroys.
 */
using UnityEngine;

public class Obstacle
{
    public int startIndex;
    public int length;
    public bool rightAligned;
    public GameObject gameObject;

    public Obstacle(int startIndex, int length, bool rightAligned)
    {
        this.startIndex = startIndex;
        this.length = length;
        this.rightAligned = rightAligned;
    }

    public void SetGameObject(GameObject go)
    {
        gameObject = go;
    }
}
