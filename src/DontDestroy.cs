/*
 * Keeps the attached game object alive across scene loads, from its first Start call onward.
 */
using UnityEngine;

public class DontDestroy: MonoBehaviour{
	void Start(){
		DontDestroyOnLoad(this.gameObject);
	}
}
