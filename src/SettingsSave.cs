/*
 * Writes the current scene to the save slot picked by a toggle and keeps each save slot label
 * showing its file's last write time. OnSave refuses while the player is in combat, stores the
 * selected toggle's name as SaveLoadManager.SLManager.sceneObjectFile, then runs SaveScene.
 * SaveScene waits for the save coroutine to finish before reporting Saved and rescanning the
 * folder through OnEnable, so the slot just written shows its new time.
 */
using UnityEngine;
using System.Collections;

public class SettingsSave : MonoBehaviour
{
    private SaveLoadManager saveLoadManager;
    public UILabel statusLabel;
    Party party;

	void Start ()
    {
        saveLoadManager = GameObject.Find("SaveLoadManager").GetComponent<SaveLoadManager>();

        GameObject partyGO = GameObject.Find("Godject");
        party = partyGO.GetComponent<Party>();
	}

    IEnumerator SaveScene()
    {

        // The save starts two frames after the Saving status text is set.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        yield return StartCoroutine(saveLoadManager.StartSaveScene());

        statusLabel.text = "Saved";

        OnEnable();
    }

    public void OnSave()
    {
        ThirdPersonControllercs tpc = party.thePlayer.GetComponent<ThirdPersonControllercs>();

        if(tpc.GetInCombat())
        {
            statusLabel.text = "Cannot save while in combat!";
            return;
        }

        statusLabel.text = "Saving... Please Wait...";
        GameObject[] toggles = GameObject.FindGameObjectsWithTag("SaveGameToggle");
        // If several toggles are selected, the last one visited wins; if none is, sceneObjectFile
        // keeps whatever value it already had.
        foreach (GameObject g in toggles)
        {
            UIToggle t = g.GetComponent<UIToggle>();

            if(t && t.value==true)
            {
                SaveLoadManager.SLManager.sceneObjectFile = t.gameObject.name;
            }
        }

        StartCoroutine(SaveScene());
    }


    void OnEnable()
    {
        ProcessDirectory(Application.persistentDataPath);
    }

    /// <summary>
    /// Same recursive walk as the load panel: each file's last write time goes to the SaveSlot
    /// label of the same name.
    /// </summary>
    public static void ProcessDirectory(string targetDirectory)
    {
        string[] fileEntries = System.IO.Directory.GetFiles(targetDirectory);

        foreach (string fileName in fileEntries)
        {
            System.DateTime dt = System.IO.File.GetLastWriteTime(fileName);
            ProcessFile(fileName,dt);
        }

        string[] subdirectoryEntries = System.IO.Directory.GetDirectories(targetDirectory);

        foreach (string subdirectory in subdirectoryEntries)
            ProcessDirectory(subdirectory);
    }

    public static void ProcessFile(string path, System.DateTime dt)
    {
        // Same file name matching as the load panel, but on labels tagged SaveSlot.
        GameObject[] slotTexts = GameObject.FindGameObjectsWithTag("SaveSlot");
        foreach(GameObject g in slotTexts)
        {
            UILabel label = g.GetComponent<UILabel>();
            if(label)
            {
                if(System.IO.Path.GetFileName(path) == label.gameObject.name)
                {
                    label.text = dt.ToString();
                }
            }
        }
    }
}
