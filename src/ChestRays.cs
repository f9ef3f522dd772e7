using UnityEngine;

public class ChestRays : MonoBehaviour {
    public float rotationsPerMinute = 10.0f;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Degrees per second is rotationsPerMinute * 360 / 60, hence the factor 6; at 10 rpm that
        // is 60 degrees a second.
        transform.Rotate(0, 0, 6.0f * rotationsPerMinute * Time.deltaTime);
    }
}
