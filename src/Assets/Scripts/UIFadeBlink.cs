using UnityEngine;
using UnityEngine.UI;

public class UIFadeBlink : MonoBehaviour {

	Image target;
	public float offset=1f;
	public float speed=1f;
	// Use this for initialization
	void Awake () {
		target=GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
		Color c=target.color;
		// Sine gives -1..1, so halving and adding .5 keeps alpha in 0..1; real time keeps it
		// blinking when timeScale is zero.
		c.a=(Mathf.Sin((Time.realtimeSinceStartup+offset)*speed)/2)+.5f;
		target.color=c;
	}
}
