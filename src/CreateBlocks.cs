/*
 * Builds each level as a chain of floor blocks, each one lower and farther along z than the last.
 * Obstacles sit on alternating sides of each block. Obstacle and gap lengths are drawn by weight
 * from cumulative tables that Start builds before the first CreateLevel call. The last block
 * becomes a longer finish floor, and the finish Z, particles and fireworks are placed there.
 * RunFinishedNewLevel resets the ball and rebuilds for the level stored in playerData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreateBlocks : MonoBehaviour
{
    public Transform ballTransform;
    public ThemeManager themeManager;
    public GlobalVariables globalVariables;
    public BallController ballController;
    Vector3 ballPosition;
    [HideInInspector]
    public List<BlockGroup> blockGroups;

    /// <summary>
    /// Base term of the level's obstacle budget in CalcLevelObstacle.
    /// </summary>
    public int minObstacleCountLevel;
    public float blockGroupsWidthInterval;
    public float blockGroupsHeightInterval;
    public float obstacleWidth;
    public float obstacleHeight;
    public float blockHeight;
    public float blockWidth;
    /// <summary>
    /// Chance of an extra gap before the first obstacle of a group, and separately after its last
    /// one.
    /// </summary>
    public float blockFirstSpaceProbability;

    /// <summary>
    /// Weight per obstacle length, where the index is the length in block units; weights {0,3,1}
    /// make length 1 three times as likely as length 2 and never pick length 0.
    /// </summary>
    public int[] obstacleChances;
    /// <summary>
    /// Weight per gap length in block units, indexed the same way as obstacleChances.
    /// </summary>
    public int[] obstacleSpaceChances;

    /// <summary>
    /// Running sums of the weights; weights {2,5,3} give {2,7,10}, and the last entry is the draw
    /// range.
    /// </summary>
    int[] cumulativeObstacleChances;
    int[] cumulativeSpaceChances;

    int totalObstacleChance;
    int totalSpaceChance;
    public GameObject floorGO;

    public GameObject finishFloorGO;

    public GameObject trapGO;

    public Transform finishParticleTransform;
    public ParticleSystem finishParticleSystem;
    public FireworksParent fireworksParent;

    public float finishFlagLength;

    private GameObject finishBlockGO;
    // Start is called before the first frame update
    void Start()
    {
        cumulativeObstacleChances = new int[obstacleChances.Length];
        
        // totalObstacleChance starts at the field default of 0 and is only summed here, so the
        // tables are built once per component.
        for (int i = 0; i < obstacleChances.Length; i++)
        {
            totalObstacleChance += obstacleChances[i];
            cumulativeObstacleChances[i] = totalObstacleChance;
        }

        cumulativeSpaceChances = new int[obstacleSpaceChances.Length];
        for (int i = 0; i < obstacleSpaceChances.Length; i++)
        {
            totalSpaceChance += obstacleSpaceChances[i];
            cumulativeSpaceChances[i] = totalSpaceChance;
        }

        // Runs in Start, after every Awake, so GlobalVariables has already loaded playerData.
        CreateLevel(globalVariables.playerData.currentLevel);
        
    }

    void CreateLevel(int level)
    {
        ClearLevel();

        // Candidate obstacle counts per group, chosen by level.
        int[] minMaxObstacleBlockCanCarry = CalcMinMaxObstacleBlockCanCarry(level);
        // Total obstacles for the level; groups are added until this budget is used up.
        int totalObstacleCanBePlaced = CalcLevelObstacle(level);
        // Every level starts from this fixed point, and later groups are offset from it.
        Vector3 currentBlockGroupStartPos = new Vector3(0, 6.75f, 0);
        // Index -1 adds the obstacle-free start platform before any obstacle groups. Groups are
        // added until the budget is spent, so the group count depends on the random draws.
        for (int i = -1; totalObstacleCanBePlaced > 0; i++)
        {
            if(i == -1)
            {
                blockGroups.Add(CreateEmptyBlockGroup(30 /*Empty first block*/, currentBlockGroupStartPos));
            } 
            else
            {
                // Picks one entry uniformly, so repeated entries weight the choice; {2,2,3} gives
                // 2 two thirds of the time.
                int obstacleCount = minMaxObstacleBlockCanCarry[UnityEngine.Random.Range(0, minMaxObstacleBlockCanCarry.Length)];
                blockGroups.Add(CreateBlockGroup(obstacleCount, currentBlockGroupStartPos));
                // The last group may overshoot, which ends the loop; a budget of 5 with draws 2,
                // 2, 3 goes 5, 3, 1, -2 and makes three obstacle groups.
                totalObstacleCanBePlaced -= obstacleCount;
            }
            // The next group starts blockGroupsHeightInterval lower and one gap past the end of
            // the block just made, measured from that block's z length. x never changes.
            currentBlockGroupStartPos = new Vector3(currentBlockGroupStartPos.x, currentBlockGroupStartPos.y - blockGroupsHeightInterval, currentBlockGroupStartPos.z + blockGroups[blockGroups.Count - 1].blockGO.GetComponent<Transform>().localScale.z + blockGroupsWidthInterval);
        }
        // Relies on at least one group, which is the case whenever the budget is positive on
        // entry.
        ModifyFinishBlock(blockGroups[blockGroups.Count - 1]);
        
    }

    /// <summary>
    /// Destroys each obstacle's GameObject and each group's floor, then starts a new list, so a
    /// rebuild leaves no scene objects from the previous level.
    /// </summary>
    void ClearLevel()
    {
        if (blockGroups != null)
        {
            for (int i = 0; i < blockGroups.Count; i++)
            {
                for (int j = 0; j < blockGroups[i].obstacles.Count; j++)
                {
                    Destroy(blockGroups[i].obstacles[j].gameObject);
                }
                Destroy(blockGroups[i].blockGO);
            }
            blockGroups = new List<BlockGroup>();
        } 
        else
        {
            blockGroups = new List<BlockGroup>();
        }
        
    }

    /// <summary>
    /// Swaps the level's last floor for the finish floor and moves the finish particles and
    /// fireworks to its end.
    /// </summary>
    void ModifyFinishBlock(BlockGroup blockGroup)
    {
        Transform blockTransform = blockGroup.blockGO.GetComponent<Transform>();
        Vector3 blockPos = blockTransform.position;
        Vector3 blockScale = blockTransform.localScale;
        // The far end of the last block: its centre z plus half its z length.
        globalVariables.runFinishZ = blockPos.z + blockScale.z / 2;

        // Centring the block half the flag length farther on, with the flag length added to its
        // scale, keeps the near edge in place. A block centred at 100 with length 20 then spans 90
        // to 110 + finishFlagLength.
        GameObject finishBlock = Instantiate(finishFloorGO, new Vector3(blockPos.x, blockPos.y, blockPos.z + finishFlagLength / 2), Quaternion.identity);
        finishBlock.GetComponent<Transform>().localScale = blockScale + new Vector3(0, 0, finishFlagLength);
        // The shader gets the finish Z directly.
        finishBlock.GetComponent<Renderer>().material.SetFloat("_FinishZ", globalVariables.runFinishZ);
        finishBlock.GetComponent<Renderer>().material.SetColor("_Color", themeManager.floorColor[themeManager.selectedColorIndex]);

        Destroy(blockGroup.blockGO);
        // The group now owns the finish block, so ClearLevel destroys it on the next rebuild.
        blockGroup.blockGO = finishBlock;

        // Height is the block's y plus its full y scale, and z is the finish line.
        finishParticleTransform.position = new Vector3(0, blockGroups[blockGroups.Count - 1].blockGO.GetComponent<Transform>().position.y + 
                                                           blockGroups[blockGroups.Count - 1].blockGO.GetComponent<Transform>().localScale.y, globalVariables.runFinishZ);
        fireworksParent.GetComponent<Transform>().position = finishParticleTransform.position;
        finishParticleSystem.Play();

        finishBlockGO = finishBlock;

        StartCoroutine(SetFinishColorNextFrame());
    }

    /// <summary>
    /// Resumes on a later frame and reapplies the floor colour. A ChangeTheme call made later in
    /// the same frame, as TriggerNextLevel does right after RunFinishedNewLevel, is then reflected
    /// on the finish block.
    /// </summary>
    IEnumerator SetFinishColorNextFrame()
    {
        
        yield return new WaitForSeconds(0f);
        finishBlockGO.GetComponent<Renderer>().material.SetColor("_Color", themeManager.floorColor[themeManager.selectedColorIndex]);

    }

    /// <summary>
    /// Makes an obstacle-free floor of length block units. Its world z length is length ×
    /// blockUnitDividedNormalUnit, centred half that past startPos; 30 units at a factor of 2 give
    /// length 60 centred 30 past the start.
    /// </summary>
    BlockGroup CreateEmptyBlockGroup(int length, Vector3 startPos)
    {
        BlockGroup blockGroup = new BlockGroup(length);
        GameObject blockGO = Instantiate(floorGO, new Vector3(startPos.x, startPos.y, length * globalVariables.blockUnitDividedNormalUnit / 2 + startPos.z), Quaternion.identity);
        Transform blockXF = blockGO.GetComponent<Transform>();
        blockXF.localScale = new Vector3(blockWidth, blockHeight, (float)length * globalVariables.blockUnitDividedNormalUnit);

        blockGroup.SetBlockObject(blockGO);
        blockGroup.CalcStartEndZ();

        blockGroup.obstacles = new List<Obstacle>();

        return blockGroup;
    }

    /// <summary>
    /// blockNegativeSpace is a cursor in block units along the new block. Each obstacle starts at
    /// the cursor, then the cursor moves past the obstacle and a drawn gap. The final cursor value
    /// sets the floor's length.
    /// </summary>
    BlockGroup CreateBlockGroup(int obstacleCount, Vector3 startPosition)
    {
        BlockGroup blockGroup = new BlockGroup(obstacleCount);
        bool rightAligned = Random.Range(0, 2) == 0;
        int blockNegativeSpace = 0;
        for (int i = 0; i < obstacleCount; i++)
        {
            // Flipped before each obstacle, so the random start picks the first side and each
            // later obstacle takes the other side.
            rightAligned = !rightAligned;
            if (i == 0)
            {
                if (Random.Range(0f, 1f) < blockFirstSpaceProbability)
                {
                    // Weighted draw: the first index whose running sum exceeds the random value is
                    // the gap length. With sums {2,7,10}, a draw of 6 gives a gap of 1.
                    int randIn = Random.Range(0, cumulativeSpaceChances[cumulativeSpaceChances.Length - 1]);
                    for (int j = 0; j < cumulativeSpaceChances.Length; j++)
                    {
                        if (randIn < cumulativeSpaceChances[j])
                        {
                            blockNegativeSpace += j;
                            break;
                        }
                    }
                }
                
            }
            int obstacleLength = 0;
            // Same weighted draw for the obstacle's length; the draw is below the last sum, so the
            // loop always finds an index.
            int rand = Random.Range(0, cumulativeObstacleChances[cumulativeObstacleChances.Length - 1]);
            for (int j = 0; j < cumulativeObstacleChances.Length; j++)
            {
                if (rand < cumulativeObstacleChances[j])
                {
                    obstacleLength = j;
                    break;
                }
            }
            blockGroup.AddObstacle(CreateObstacle(obstacleLength, blockNegativeSpace, rightAligned, startPosition));
            blockNegativeSpace += obstacleLength;

            // After the last obstacle, the trailing gap is optional. Between obstacles a gap is
            // always drawn, and it can be 0 if index 0 has weight.
            if(i == obstacleCount -1)
            {
                if (Random.Range(0f, 1f) < blockFirstSpaceProbability)
                {
                    int randIn = Random.Range(0, cumulativeSpaceChances[cumulativeSpaceChances.Length - 1]);
                    for (int j = 0; j < cumulativeSpaceChances.Length; j++)
                    {
                        if (randIn < cumulativeSpaceChances[j])
                        {
                            blockNegativeSpace += j;
                            break;
                        }
                    }
                }
            } 
            else
            {
                
            int randSp = Random.Range(0, cumulativeSpaceChances[cumulativeSpaceChances.Length - 1]);
            for (int j = 0; j < cumulativeSpaceChances.Length; j++)
            {
                if (randSp < cumulativeSpaceChances[j])
                {
                    blockNegativeSpace += j;
                    break;
                }
            }
            }

            

        }
        // The floor spans from the group's start z to start + cursor × unit, centred halfway, at x
        // = 0.
        GameObject blockGO = Instantiate(floorGO, new Vector3(0, startPosition.y, startPosition.z + blockNegativeSpace * globalVariables.blockUnitDividedNormalUnit/2), Quaternion.identity);
        Transform blockXF = blockGO.GetComponent<Transform>();
        blockXF.localScale = new Vector3(blockWidth, blockHeight, (float)blockNegativeSpace * globalVariables.blockUnitDividedNormalUnit);

        blockGroup.SetBlockObject(blockGO);
        blockGroup.CalcStartEndZ();
        return blockGroup;
    }

    /// <summary>
    /// Places a trap on one side of the block, resting on its top face.
    /// </summary>
    Obstacle CreateObstacle(int length, int startIndex, bool rightAligned, Vector3 blockStartPosition)
    {
        Obstacle obstacle = new Obstacle(startIndex, length, rightAligned);
        // x is ±blockWidth/2/unit by side. y is the block centre plus half the block height plus
        // half the obstacle height. z centre is the group start + startIndex × unit + half the
        // obstacle's length. With startIndex 3, length 2 and unit 2, the obstacle spans 6 to 10,
        // centred at 8.
        GameObject go = Instantiate(trapGO, new Vector3(rightAligned ? blockWidth / 2 / globalVariables.blockUnitDividedNormalUnit : -blockWidth/ 2 / globalVariables.blockUnitDividedNormalUnit,
            obstacleHeight / 2 + blockHeight/2 + blockStartPosition.y,
            blockStartPosition.z + length * globalVariables.blockUnitDividedNormalUnit / 2 + startIndex * globalVariables.blockUnitDividedNormalUnit),
            Quaternion.identity);
        go.GetComponent<Transform>().localScale = new Vector3(obstacleWidth, obstacleHeight, (float)length * globalVariables.blockUnitDividedNormalUnit);
        obstacle.SetGameObject(go);

        return obstacle;
    }

    /// <summary>
    /// With minObstacleCountLevel 3, level 25 gives 5 + 3 + (int)1.75 = 9 obstacles.
    /// </summary>
    int CalcLevelObstacle(int level)
    {
        return (int)Mathf.Sqrt(level) + minObstacleCountLevel + (int)(level * 0.07);
    }

    /// <summary>
    /// Lists the counts a group may carry; repeated values make that count more likely in
    /// CreateLevel's uniform pick.
    /// </summary>
    int[] CalcMinMaxObstacleBlockCanCarry(int level)
    {
        if (level < 3)
        {
            return new int[] { 1, 2 };
        } 
        else if(level < 5)
        {
            return new int[] { 2 };
        }
        else if(level < 12)
        {
            return new int[] { 2, 2, 3 };
        }
        else if(level < 20)
        {
            return new int[] { 2, 3 };
        }
        else if(level < 50)
        {
            return new int[] { 2, 2, 3, 3, 4 };
        }
        else if(level < 100)
        {
            return new int[] { 2, 2, 3, 3, 3, 4, 4, 4 };
        }
        else if(level < 200)
        {
            return new int[] { 2, 3, 3, 4, 4 };
        }
        else if(level < 300)
        {
            return new int[] { 3, 4 };
        }
        return new int[] { 3, 4, 4 };
        
    }

    /// <summary>
    /// Reset blocks for next level. Destroys all blocks and create new ones
    /// </summary>
    public void RunFinishedNewLevel()
    {
        // Ball index 2 is reset to a 90° roll about z, and every other ball to no rotation.
        ballTransform.position = ballController.ballInitialPos;
        if (globalVariables.playerData.selectedBallIndex == 2)
        {
            ballTransform.rotation = Quaternion.Euler(0, 0, 90);
        } else
        {
            ballTransform.rotation = Quaternion.Euler(0, 0, 0);
        }
        
        // Reads currentLevel at call time, so after RunCompleted has incremented it, this builds
        // the next level.
        CreateLevel(globalVariables.playerData.currentLevel);
    }
}
