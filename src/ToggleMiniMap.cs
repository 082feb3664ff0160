/*
 * Shows and hides the minimap panel together with its camera.
 */
using UnityEngine;

public class ToggleMiniMap : MonoBehaviour {

    public GameObject MiniMap;
    public GameObject MiniMapCamera;

	// Use this for initialization
	void Start () {
        // The camera found by name at start replaces any inspector value; if none is found, only
        // the panel is toggled.
        MiniMapCamera = GameObject.Find("MinimapCamera");
	}

    public void ShowMiniMap()
    {
        if (MiniMapCamera)
        {
            MiniMapCamera.SetActive(true);
        }

        MiniMap.SetActive(true);
    }

    public void HideMiniMap()
    {
        MiniMap.SetActive(false);
        if (MiniMapCamera)
        {
            MiniMapCamera.SetActive(false);
        }
    }
}
