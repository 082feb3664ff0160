/*
 * Makes a clickable UI element open a quest. On start it fetches the Party, GameEventHandler and
 * SelectionManager components from the Godject object and logs any that are missing. A click sets
 * normal game speed, marks the left button as handled and has the quest manager show the quest at
 * questNumber.
 */
using UnityEngine;

public class NewQuest : MonoBehaviour {
    GameObject partyGO;
    Party party;
    public GameObject target;
    public GameEventHandler GEHandler;
    public UILabel label;
    GameObject QuestBox, QuestLabel;
    SelectionManager selectionManager;
    int numberAttacking;
    public float EndTextTime = 2f;
    float TextTime = 0.0f; //how long have I been recording
    [HideInInspector]
    public int questNumber;
    UITableExtended resizeTable;


    // Use this for initialization
    void Start () {
        partyGO = GameObject.Find("Godject");
        party = partyGO.GetComponent<Party>();
        if (!party)
        {
            Debug.Log("Party not found in " + gameObject.name);
        }
        GEHandler = partyGO.GetComponent<GameEventHandler>();
        if (!GEHandler)
        {
            Debug.Log("GEHandler not found in " + gameObject.name);
        }

        selectionManager = partyGO.GetComponent<SelectionManager>();
        if (!selectionManager)
        {
            Debug.Log("selectionManager not found in " + gameObject.name);
        }
    }

    void OnClick()
    {
        // Sets time back to normal speed, so the click always resumes play at rate 1.
        Time.timeScale = 1;
        GameEventHandler.GE.LeftButtonHandled = true; //prevent player from attacking


        Debug.Log("questNumber = " + questNumber);
      
        QuestManager.qm.ShowQuest(questNumber);
    }
}
