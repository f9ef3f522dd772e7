/*
 * Holds the loot-box view's scene objects and puts them back into their starting state for the
 * next opening. resetView first hides every object tagged LootBoxView, then re-activates the
 * chest, rays, background, button and confetti, restores their positions, sprite and colour, and
 * calls reset on the chest, particle and last-reward components.
 */
using UnityEngine;

public class LootBoxViewController : MonoBehaviour {
    public GameObject chest;
    public GameObject rays;
    public GameObject background;
    public GameObject button;
    public GameObject confetti;
    public GameObject ParticlesLeft;
    public GameObject ParticlesMiddle;
    public GameObject ParticlesRight;
    public GameObject LastReward;

    public Sprite chest_closed;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
    }

    public void resetView() {
        // FindGameObjectsWithTag returns only active objects, so this has to run while the view is
        // still active; MapTheme calls it before hiding the view.
        GameObject[] items = GameObject.FindGameObjectsWithTag("LootBoxView");

        Debug.Log("Lenght: " + items.Length);

        for (int i = 0; i < items.Length; i++) {
            items[i].SetActive(false);
        }

        chest.SetActive(true);
        chest.GetComponent<SpriteRenderer>().sprite = chest_closed;
        chest.transform.SetPositionAndRotation(new Vector3(-0.02f, -0.37f, 4.76f), chest.transform.rotation);
        chest.GetComponent<Chest>().reset();
        rays.SetActive(true);
        rays.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        background.SetActive(true);
        button.SetActive(true);
        // The button comes back active but at zero scale, so it stays invisible until something
        // scales it up.
        button.transform.localScale = new Vector3(0, 0, 0);
        confetti.SetActive(true);
        ParticlesLeft.transform.SetPositionAndRotation(new Vector3(0f, 0f, 0f), ParticlesLeft.transform.rotation);
        ParticlesLeft.GetComponent<RewardParticlesLeft>().reset();
        ParticlesMiddle.transform.SetPositionAndRotation(new Vector3(0f, 0f, 0f), ParticlesMiddle.transform.rotation);
        ParticlesMiddle.GetComponent<RewardParticlesMiddle>().reset();
        ParticlesRight.transform.SetPositionAndRotation(new Vector3(0f, 0f, 0f), ParticlesRight.transform.rotation);
        ParticlesRight.GetComponent<RewardParticlesRight>().reset();
        LastReward.GetComponent<LastReward>().reset();
    }
}
