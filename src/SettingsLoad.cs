/*
 * Fills the load panel's slot labels with save file times and turns the selected load toggle into
 * a file name for loading. Each time the panel is enabled, ProcessDirectory walks the persistent
 * data folder and ProcessFile writes each matching file's last write time into the label of the
 * same name. OnLoad and OnLoadFromTitlePage both ask GetLoadFile for the selected slot and act
 * only on a non-empty name.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

/// <summary>
/// Load panel. Whenever it is enabled, each load slot label shows the last write time of the save
/// file named as that label. A load uses the name of the selected toggle as the
/// file name.
/// </summary>
public class SettingsLoad : MonoBehaviour
{
    private SaveLoadManager saveLoadManager;
    public UILabel statusLabel;
    Party party;

    private void Start()
    {
        // The lookups run only when a SaveLoadManager object exists in the scene; otherwise both
        // fields stay null.
        GameObject saveLoadManagerGO = GameObject.Find("SaveLoadManager");
        if(saveLoadManagerGO)
        { 
            saveLoadManager = saveLoadManagerGO.GetComponent<SaveLoadManager>();

            GameObject partyGO = GameObject.Find("Godject");
            party = partyGO.GetComponent<Party>();
        }
    }

    public void OnLoadFromTitlePage()
    {
       MainMenu mm = GameObject.Find("Controller").GetComponent<MainMenu>();

        string filename = GetLoadFile();

        if (filename != string.Empty)
        {
            mm.OnLoadFromFile(filename);
        }
    }

    IEnumerator OnLoadLoadScene()
    {
        yield return new WaitForEndOfFrame();

        // The load coroutine is not yielded on, so the status below is set right after it starts
        // rather than after it ends.
        StartCoroutine(saveLoadManager.StartLoadScene());

        statusLabel.text = "Loaded";
    }

    /// <summary>
    /// Returns the name of the first selected toggle found. It returns an empty string when no
    /// toggle is selected, or when the selected toggle's child label (found under the toggle's own
    /// name) reads --Empty--. A selected toggle with no such child label still returns its name.
    /// </summary>
    public string GetLoadFile()
    {
        GameObject[] toggles = GameObject.FindGameObjectsWithTag("LoadGameToggle");
        foreach (GameObject g in toggles)
        {
            UIToggle t = g.GetComponent<UIToggle>();
            if (t && t.value == true)
            {
                Transform txtTransform = t.transform.Find(t.gameObject.name);
                if(txtTransform)
                {
                    UILabel label = txtTransform.gameObject.GetComponent<UILabel>();
                    if (label && label.text == "--Empty--")
                    {
                        statusLabel.text = "Nothing has been saved here!";
                        return string.Empty;
                    }
                }
                return t.gameObject.name;
            }
        }
        return string.Empty;
    }

    public void OnLoad()
    {
        string filename = GetLoadFile();

        if (filename != string.Empty)
        {
            statusLabel.text = "Loading... Please Wait...";
            // The chosen file name is stored on the shared SaveLoadManager.SLManager before the
            // load coroutine is started.
            SaveLoadManager.SLManager.sceneObjectFile = filename;
            StartCoroutine(OnLoadLoadScene());
        }
    }


    void OnEnable()
    {
        ProcessDirectory(Application.persistentDataPath);
    }

    /// <summary>
    /// Recurses through every subdirectory. Only the file name is compared, not its folder, so a
    /// same-named file in a subfolder is visited after the top-level files and overwrites the
    /// label.
    /// </summary>
    public static void ProcessDirectory(string targetDirectory)
    {
        string[] fileEntries = Directory.GetFiles(targetDirectory);

        foreach (string fileName in fileEntries)
        {
            DateTime dt = File.GetLastWriteTime(fileName);
            ProcessFile(fileName, dt);
        }

        string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);

        foreach (string subdirectory in subdirectoryEntries)
            ProcessDirectory(subdirectory);
    }

    public static void ProcessFile(string path, DateTime dt)
    {
        GameObject[] slotTexts = GameObject.FindGameObjectsWithTag("LoadSlot");
        foreach (GameObject g in slotTexts)
        {
            UILabel label = g.GetComponent<UILabel>();
            if (label)
            {
                // The file named as the label sets it. Labels with no match keep their text.
                if(Path.GetFileName(path) == label.gameObject.name)
                {
                    label.text = dt.ToString();
                }
            }
        }
    }
}
