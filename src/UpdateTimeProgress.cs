using UnityEngine;

public class UpdateTimeProgress : MonoBehaviour 
{
    UISlider slider;
	// Use this for initialization
	void Start () 
    {
        slider = gameObject.GetComponent<UISlider>();
        
	}
	
	// Update is called once per frame
	void Update () 
    {
        // NGUI slider values run 0 to 1, so a time scale above 1 shows as a full bar.
        slider.value = Time.timeScale;
	}
}
