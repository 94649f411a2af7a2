/*
 * Runs the finish-line fireworks, which are this object's children. SetUpAgain hides each child
 * and moves it to a random spot in a ±5 local cube, then queues it. ActivateFireworks shows queued
 * children in random order, one per interval, until none remain. Ticking startFire in the
 * inspector starts one run and clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireworksParent : MonoBehaviour
{
    Transform parentTransform;
    List<GameObject> fireWorks;
    List<GameObject> nonActivatedFireWorks;

    public float fireorkActivationInterval;

    public bool startFire;

    // Start is called before the first frame update
    void Start()
    {
        parentTransform = GetComponent<Transform>();
        fireWorks = new List<GameObject>();
        nonActivatedFireWorks = new List<GameObject>();
        for (int i = 0; i < parentTransform.childCount; i++)
        {
            fireWorks.Add(parentTransform.GetChild(i).gameObject);
        }
        SetUpAgain();
    }

    private void Update()
    {
        if (startFire)
        {
            StartCoroutine(ActivateFireworks());
            startFire = false;
        }
    }

    public void GoToFinishLine(Vector3 finishPos)
    {
        parentTransform.position = finishPos;
    }

    public void RunCompleted()
    {
        StartCoroutine(ActivateFireworks());
    }

    IEnumerator ActivateFireworks()
    {
        while(nonActivatedFireWorks.Count > 0)
        {
            // Removing the shown child from the queue means each child is shown at most once per
            // setup.
            int randIndex = Random.Range(0, nonActivatedFireWorks.Count);
            nonActivatedFireWorks[randIndex].SetActive(true);
            nonActivatedFireWorks.RemoveAt(randIndex);
            yield return new WaitForSeconds(fireorkActivationInterval);
        }
    }

    public void SetUpAgain()
    {
        // Rebuilds the queue from the full child list, so it can be called again after a run.
        nonActivatedFireWorks.Clear();
        for (int i = 0; i < fireWorks.Count; i++)
        {
            nonActivatedFireWorks.Add(fireWorks[i]);
            nonActivatedFireWorks[i].SetActive(false);
            nonActivatedFireWorks[i].GetComponent<Transform>().localPosition = new Vector3(
                    Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-5f, 5f)
                );
        }
    }


}
