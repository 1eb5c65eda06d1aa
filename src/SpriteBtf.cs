/*
 * Moves a tappable sprite each frame by Velocity times Decelerate, bouncing it off the screen
 * sides and destroying it once it passes the top edge; a tap hands the object to the scene's
 * MissionPlaySceneManager.
 */
using UnityEngine;

public class SpriteBtf : MonoBehaviour {

	public Vector2 Velocity = new Vector2();

	public string ColorTag;

	Vector2 min;
	Vector2 max;

	public float Decelerate = 1f;

	void Start () {
		min = (Vector2)Camera.main.ViewportToWorldPoint(new Vector2(0f, 0f));
		max = (Vector2)Camera.main.ViewportToWorldPoint(new Vector2(1f, 1f));
	}
	

	void Update () {
		float x = transform.position.x + Velocity.x * Decelerate;
		float y = transform.position.y + Velocity.y * Decelerate;
		// The 0.4 margin makes it bounce just inside the screen edge; PURPLE objects never reverse
		// and keep drifting sideways.
		if(min.x + 0.4f > x || max.x - 0.4f < x){
			if(ColorTag != "PURPLE"){
				Velocity.x = Velocity.x * -1f;
			}
		}
		if(max.y < y){
			Destroy(this.gameObject);
		}
		this.transform.position = new Vector2(x, y);
	}

	void OnMouseDown(){
		MissionPlaySceneManager mpsm = FindObjectOfType<MissionPlaySceneManager>();
		mpsm.DestroyButterfly(gameObject);
	}
}
