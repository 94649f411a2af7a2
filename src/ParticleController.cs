using UnityEngine;

public class ParticleController : MonoBehaviour
{
    public ParticleSystem particleSystem;
    public GlobalVariables globalVariables;
    public Material particleMaterial;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        particleMaterial.SetFloat("_GameSpeed", globalVariables.GameSpeed);
    }
}
