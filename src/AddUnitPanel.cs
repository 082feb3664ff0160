using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on a unit's child "HUD". Start makes the unit's HUD panel from panelPrefab as a child of
/// this object (child), hands the unit's CombatStats the panel, its health bar, shield bar, units
/// label and floating text, and points the panel's buttons at this object: the buttons act on
/// target.transform.parent, the unit. The panel's children are found by name: "HealthBar"
/// (UISlider), "ShieldBar" (UISlider), "Units" (UILabel), "HUDText" (HUDText).
/// </summary>
public class AddUnitPanel : MonoBehaviour {

    public GameObject panelPrefab;
    [HideInInspector]
    public GameObject child; //the panel made from panelPrefab

    //a coroutine so CombatStats can rerun it with StartCoroutine when the panel has gone
    public IEnumerator Start()
    {
        CombatStats stats = transform.parent ? transform.parent.GetComponent<CombatStats>() : null;

        if (!panelPrefab)
        {
            Debug.Log("No HUD panel prefab on " + gameObject.name);
            yield break;
        }

        child = (GameObject)Instantiate(panelPrefab, transform.position, transform.rotation);
        child.name = panelPrefab.name;
        child.transform.parent = transform;
        child.transform.localPosition = Vector3.zero;

        foreach (TankIt button in child.GetComponentsInChildren<TankIt>())
        {
            button.target = gameObject;
        }
        foreach (Weaken button in child.GetComponentsInChildren<Weaken>())
        {
            button.target = gameObject;
        }
        foreach (Summon button in child.GetComponentsInChildren<Summon>())
        {
            button.target = gameObject;
        }
        foreach (Purge button in child.GetComponentsInChildren<Purge>())
        {
            button.target = gameObject;
        }
        foreach (Special button in child.GetComponentsInChildren<Special>())
        {
            button.target = gameObject;
        }
        foreach (NewQuest button in child.GetComponentsInChildren<NewQuest>())
        {
            button.target = gameObject;
        }

        if (stats)
        {
            stats.HUDPanel = child;

            Transform healthBar = child.transform.Find("HealthBar");
            if (healthBar)
            {
                UISlider slider = healthBar.GetComponent<UISlider>();
                // Bars of a panel that was destroyed are dropped first.
                stats.Healthbars.RemoveAll(bar => bar == null);
                stats.AddHealthBar(slider);
                slider.value = Mathf.Clamp(stats.Health / stats.MaxHealth, 0.0f, 1.0f);
            }

            Transform shieldBar = child.transform.Find("ShieldBar");
            if (shieldBar)
            {
                stats.ShieldBar = shieldBar;
                stats.SheildSlider = shieldBar.GetComponent<UISlider>();
                // Shown only while there is a shield, as ChangeShield does.
                float maxShield = stats.MaxHealth * stats.units * stats.MaxShield;
                stats.SheildSlider.value = maxShield > 0.0f ? stats.shield / maxShield : 0.0f;
                shieldBar.gameObject.SetActive(stats.shield > 0.0f);
            }

            Transform unitsLabel = child.transform.Find("Units");
            if (unitsLabel)
            {
                stats.UnitsLabel = unitsLabel.GetComponent<UILabel>();
                stats.UnitsLabel.text = stats.units.ToString();
            }

            Transform hudText = child.transform.Find("HUDText");
            if (hudText)
            {
                stats.ht = hudText.GetComponent<HUDText>();
            }
        }
    }
}
