/*
 * A MonoBehaviour whose Start and Update methods do nothing.
 */
using UnityEngine;
using Valvirex.API;

public class DebugDumps : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}
}
