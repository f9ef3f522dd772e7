/*
 * Spins the object each frame by rotationPerSecond degrees scaled by frame time, about its local
 * axes.
 */
using UnityEngine;

public class RotationTweener : MonoBehaviour {

    [SerializeField]
    private Vector3 rotationPerSecond;

    private void Update() {
        transform.localRotation = transform.localRotation * Quaternion.Euler(rotationPerSecond * Time.deltaTime);
    }

}
