/*
 * On Awake, keeps one randomly chosen child active and deactivates the rest. Int Random.Range
 * excludes its upper bound, so the pick runs 0 to childCount-1; with no children nothing changes.
 */
using UnityEngine;

public class EnableRandomChild : MonoBehaviour
{
    void Awake()
    {
        int numberOfChildren = transform.childCount;
        int childToEnable = Random.Range(0, numberOfChildren);

        for(int i = 0; i < numberOfChildren; i++)
        {
            Transform child = transform.GetChild(i);
            GameObject childGameObject = child.gameObject;

            childGameObject.SetActive(i == childToEnable);
        }
    }
}
