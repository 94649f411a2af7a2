using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// This component has no behaviour; the leaderboard is handled in GameServices.
/// </summary>
public class LeaderBoardManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
