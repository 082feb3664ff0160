/*
 * Looks up the Party component on the scene object named Godject at start, logging this object's
 * name when none is found.
 */
using UnityEngine;

public class CreateEnemyUI : MonoBehaviour {
    Party party;
    // Use this for initialization
    void Start () {
        GameObject godject = GameObject.Find("Godject");
        if (godject)
        {
            party = godject.GetComponent<Party>();
        }
        if (!party)
        {
            Debug.Log("Could Not find party in " + gameObject.name + " in CreateEnemyUi.cs");
        }
    }
}
