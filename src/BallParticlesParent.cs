/*
 * Switches on child particle objects one at a time as GameSpeed rises, picking each at random from
 * those still inactive, and turns them all off again when the ball hits a trap. Start records
 * every child twice: in particlesGO as the full set, and in nonActivatedParticles as the pool
 * still available. Update activates at most one object per frame until the count reaches the cap
 * for the current speed. BallHitTrap restores the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallParticlesParent : MonoBehaviour {

    public List<GameObject> particlesGO;
    public GlobalVariables globalVariables;

    private List<GameObject> nonActivatedParticles;

    private int activatedParticleCount;

	void Start ()
    {
        Transform trans = GetComponent<Transform>();
        particlesGO = new List<GameObject>();
        nonActivatedParticles = new List<GameObject>();

        for (var i = 0; i < trans.childCount; i++)
        {
            particlesGO.Add(trans.GetChild(i).gameObject);
            nonActivatedParticles.Add(trans.GetChild(i).gameObject);
        }

        activatedParticleCount = 0;
	}
	
	void Update ()
    {
        // The cap rises by one for each five speed units from 15 up to 40. At GameSpeed 27 the
        // first branch that can pass is the one for 25 with a cap of 3, so three objects switch on
        // over three frames and then nothing more.
        if (globalVariables.GameSpeed >= 40 && activatedParticleCount < 6)
        {
            // Random.Range with int arguments excludes the upper bound, so the index is valid. The
            // pool must hold at least as many children as the cap reached, or indexing the emptied
            // list throws.
            int index = Random.Range(0, nonActivatedParticles.Count);
            nonActivatedParticles[index].SetActive(true);
            // Removing the chosen object keeps it from being picked twice.
            nonActivatedParticles.RemoveAt(index);
            activatedParticleCount++;
        }
        else if (globalVariables.GameSpeed >= 35 && activatedParticleCount < 5)
        {
            int index = Random.Range(0, nonActivatedParticles.Count);
            nonActivatedParticles[index].SetActive(true);
            nonActivatedParticles.RemoveAt(index);
            activatedParticleCount++;
        }
        else if (globalVariables.GameSpeed >= 30 && activatedParticleCount < 4)
        {
            int index = Random.Range(0, nonActivatedParticles.Count);
            nonActivatedParticles[index].SetActive(true);
            nonActivatedParticles.RemoveAt(index);
            activatedParticleCount++;
        }
        else if (globalVariables.GameSpeed >= 25 && activatedParticleCount < 3)
        {
            int index = Random.Range(0, nonActivatedParticles.Count);
            nonActivatedParticles[index].SetActive(true);
            nonActivatedParticles.RemoveAt(index);
            activatedParticleCount++;
        }
        else if (globalVariables.GameSpeed >= 20 && activatedParticleCount < 2)
        {
            int index = Random.Range(0, nonActivatedParticles.Count);
            nonActivatedParticles[index].SetActive(true);
            nonActivatedParticles.RemoveAt(index);
            activatedParticleCount++;
        }
        else if (globalVariables.GameSpeed >= 15 && activatedParticleCount < 1)
        {
            int index = Random.Range(0, nonActivatedParticles.Count);
            nonActivatedParticles[index].SetActive(true);
            nonActivatedParticles.RemoveAt(index);
            activatedParticleCount++;
        }
    }

    public void BallHitTrap()
    {
        // Clearing first keeps the rebuilt pool from holding duplicates of objects that were never
        // activated.
        nonActivatedParticles.Clear();

        for (int i = 0; i < particlesGO.Count; i++)
        {
            particlesGO[i].SetActive(false);
            nonActivatedParticles.Add(particlesGO[i]);
            activatedParticleCount = 0;
        }
    }
}
