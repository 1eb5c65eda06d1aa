/*
 * Moves a tappable sprite each frame by Velocity scaled by the manager's decelerate factor,
 * bouncing it between the side bounds and removing it once it passes the top. Taps are dispatched
 * on ColorTag to manager methods. White and rainbow sprites carry an endurance shown by three
 * barrier objects: each tap strips one level, and a tap at zero destroys the sprite with a
 * height-based rating label. TandemFly hands position to an iTween zigzag whose two completion
 * callbacks call each other until the manager reports isFinish. Start must find the manager before
 * Update runs; TandemFly looks it up itself if Start has not run yet.
 */
using UnityEngine;

public class BtfSprite : MonoBehaviour {


	public Vector2 Velocity = Vector2.zero;
	Vector2 min;
	Vector2 max;
	public string ColorTag;
	public bool IsKey;
	public bool IsStop;
	int endurance;
	MissionPlaySceneManager mng;

	public GameObject Barrier1;
	public GameObject Barrier2;
	public GameObject Barrier3;

	bool isTandemFly;
	/// <summary>
	/// Vertical target for tandem tweens; it starts at the bottom bound and grows by one step per
	/// leg.
	/// </summary>
	float ty = -5.3f;

	public GameObject ParticleTapEffect;
	public GameObject ParticleArrow;
	public GameObject CrashParticle;
	public GameObject StrikeParticle;
	public GameObject BurnOutParticle;
	float dur;
	public GameObject ParticleNegativeEffect;
	public GameObject RateExcellentLabel;
	public GameObject RateGreatLabel;
	public GameObject RateCoolLabel;

	// Use this for initialization
	void Start () {
		mng = FindObjectOfType<MissionPlaySceneManager>();

		// Only the x range and the top y are checked in Update.
		min = new Vector2(-2.8f, -5.3f);
		max = new Vector2(2.8f, 5.3f);
		

	}

	// Update is called once per frame
	void Update () {
		if( IsStop) return; 
		// Velocity is a per-frame step, not scaled by Time.deltaTime. For example, Velocity.y 0.02
		// with decelerate 0.5 moves 0.01 per frame.
		float x = transform.position.x + (Velocity.x * (float)mng.decelerate );
		float y = transform.position.y + (Velocity.y * (float)mng.decelerate );

		// The direction flips, but the out-of-range position is still written this frame, so the
		// sprite can sit just outside for one frame before heading back. Purple sprites keep their
		// x direction.
		if (min.x > x || max.x < x) {
			if( ColorTag != "CCCS_PURPLE"){
				Velocity.x = Velocity.x * -1.0f;
			}
		}
		
		// Only the top edge removes a sprite; white ones are handed to the manager instead of
		// being destroyed here.
		if (max.y < y) {
			if(ColorTag == "CCCS_WHITE"){
				mng.BtfEscape(gameObject);
			}else{
				Destroy(gameObject);
			}
		}

		// During tandem flight iTween owns the position, but x and y are still computed from the
		// current transform, so the top-exit check keeps working.
		if( !isTandemFly)transform.position = new Vector2(x, y);
		
	}
	
	/// <summary>
	/// Endurance 3, 2 or 1 shows the matching barrier; any other value shows none. Barriers already
	/// active are not hidden.
	/// </summary>
	public void SetEndurance(int _endurance){
		endurance = _endurance;

		if(endurance == 3){
			Barrier3.SetActive(true);
		}else if( endurance == 2 ){
			Barrier2.SetActive(true);
		}else if( endurance == 1){
			Barrier1.SetActive(true);
		} 
	}
	
	void OnMouseDown(){
		
		// Taps are ignored while smog is active or the sprite is stopped.
		if(mng.isSmog || IsStop)return;

		if( ColorTag == "CCCS_WHITE" || ColorTag == "CCCS_RAINBOW")
		{
			// At zero endurance the tap destroys the sprite. The rating depends on height: above
			// 2.7 is Excellent, above 1 is Great, above -2 is Cool, and lower gets no label. For
			// example, y = 1.5 gives Great.
			if( endurance <= 0){
				mng.DestroyButterfly(gameObject);
				

				GameObject ef = Instantiate(ParticleTapEffect, this.transform.position, this.transform.rotation)as GameObject;
				ef.GetComponent<ParticleTapEffectController>().SetColor(ColorTag);

				GameObject label = null;
				
				if( 2.7f < transform.position.y){
					label = RateExcellentLabel;
				}else if( 1f < transform.position.y){
					label = RateGreatLabel;
				}else if( -2f < transform.position.y){
					label = RateCoolLabel;
				}

				if( label != null ){
					GameObject ob = Instantiate(label,transform.position ,transform.rotation)as GameObject;
					Destroy(ob, 2.0f);
				}

				GameObject arrow = Instantiate (ParticleArrow, this.transform.position, this.transform.rotation)as GameObject;
				arrow.GetComponent<ParticleArrow>().SetColor(ColorTag);
				
			}else{
				if( MissionPlaySceneManager.EquipSelected == 4){ // ウォーク選択時の挙動
					// Dropping straight to 0 sends the code into the break branch below.
					endurance = 0;
					Debug.Log ("ウォークの効果");
				}else{
					// For example, endurance 3 becomes 2, which swaps Barrier3 for Barrier2.
					endurance--;
				}
				
				if( endurance == 1 ){ // ハガネ = 残耐久力：1
					MusicManager.playOneShot("Sounds/SE/SE_M08");
					Barrier2.SetActive(false);
					Barrier1.SetActive(true);
					
					GameObject effect = Instantiate(StrikeParticle, this.transform.position, this.transform.rotation)as GameObject;
					Destroy(effect, 2.1f);
				}else if( endurance == 2 ){ // ステンレス = 残耐久力：2
					MusicManager.playOneShot("Sounds/SE/SE_M08");
					Barrier3.SetActive(false);
					Barrier2.SetActive(true);
					
					GameObject effect = Instantiate(StrikeParticle, this.transform.position, this.transform.rotation)as GameObject;
					Destroy(effect, 2.1f);
				}else{ // 破壊
					// Breaking leaves the sprite alive at endurance 0, so the next tap destroys
					// it.
					MusicManager.playOneShot("Sounds/SE/SE_M09");
					// Equipment 4 can break a shield of 2 or 3 at once, so every barrier goes.
					Barrier1.SetActive(false);
					Barrier2.SetActive(false);
					Barrier3.SetActive(false);
					GameObject effect = Instantiate(CrashParticle, this.transform.position, this.transform.rotation)as GameObject;
					Destroy(effect, 2.1f);
				}
			}		
			
			
			
		}else if(ColorTag == "CCCS_PURPLE")
		{
			mng.NegativeEffect(gameObject);
			GameObject effect = Instantiate(ParticleNegativeEffect, this.transform.position, this.transform.rotation)as GameObject;
			Destroy(effect, 2.0f);

		}else if(ColorTag == "CCCS_RED")
		{
			mng.AllDestroy(gameObject);
		}
		else if(ColorTag == "CCCS_YELLOW")
		{
			mng.DecelerationTime(gameObject);

		}else if(ColorTag == "CCCS_GREEN")
		{

			mng.AdditionExtensionEffect(gameObject);
			
			GameObject arrow = Instantiate (ParticleArrow, this.transform.position, this.transform.rotation)as GameObject;
			arrow.GetComponent<ParticleArrow>().SetColor(ColorTag);

			GameObject ef = Instantiate(ParticleTapEffect, this.transform.position, this.transform.rotation)as GameObject;
			ef.GetComponent<ParticleTapEffectController>().SetColor(ColorTag);
		}
	}

	/// <summary>
	/// A moth starts 0.3 lower and heads to x = 1 first; a butterfly heads to x = -1 first. Each
	/// leg lasts _dur seconds.
	/// </summary>
	public void TandemFly(bool isMoth, float _dur){
		dur = _dur;
		isTandemFly = true;
		
		if( mng == null) mng = FindObjectOfType<MissionPlaySceneManager>();
		
		if( isMoth){
			ty -= 0.3f;
			moth1();
		}else{
			btf1();
		}
	}

	public void moth1(){
		// A leg that starts after the manager finishes schedules no further tween, which ends the
		// chain.
		if(mng.isFinish)return;
		
		// The step per leg is Velocity.y × decelerate × 20. For example, 0.02 × 1 × 20 rises 0.4.
		ty += (Velocity.y * (float)mng.decelerate * 20.0f );
		
		// oncomplete names moth2, so moth1 and moth2 alternate, swinging between x = 1 and x = -1.
		iTween.MoveTo(gameObject, iTween.Hash("x",1f,"y",ty,"time",dur,"easetype",iTween.EaseType.easeInOutSine, "oncomplete","moth2","oncompletetarget",this.gameObject));
	}
	
	public void moth2(){
		if(mng.isFinish)return;
		
		ty += (Velocity.y * (float)mng.decelerate * 20.0f );
		iTween.MoveTo(gameObject, iTween.Hash("x",-1f,"y",ty,"time",dur,"easetype",iTween.EaseType.easeInOutSine, "oncomplete","moth1","oncompletetarget",this.gameObject));
		
	}
	
	public void btf1(){
		if(mng.isFinish)return;
		
		ty += (Velocity.y * (float)mng.decelerate * 20.0f );
		// btf1 and btf2 alternate in the same way as the moth pair, mirrored in x.
		iTween.MoveTo(gameObject,iTween.Hash("x",-1f,"y",ty,"time",dur,"easetype",iTween.EaseType.easeInOutSine, "oncomplete","btf2","oncompletetarget",this.gameObject));
	}
	
	public void btf2(){
		if(mng.isFinish)return;
		
		ty += (Velocity.y * (float)mng.decelerate * 20.0f );
		iTween.MoveTo(gameObject, iTween.Hash("x",1f,"y",ty,"time",dur,"easetype",iTween.EaseType.easeInOutSine, "oncomplete","btf1","oncompletetarget",this.gameObject));
	}


}
