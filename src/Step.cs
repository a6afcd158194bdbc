/*
 * Spawns one prefab picked at random from steps as a child of this object when it starts.
 */
using UnityEngine;

public class Step : MonoBehaviour
{
    [SerializeField] private GameObject[] steps;
    void Start() {
      // With integer arguments, Random.Range excludes the upper bound, so it picks only valid
      // indices.
      Instantiate(steps[Random.Range(0,steps.Length)],gameObject.transform);
    }

    void Update()
    {
    }
}
