/*
 * An enemy that flies forward every frame and stands still while the main bee is paused.
 * GameController.AddWasp spawns it and calls SetPhase, which overrides the speeds set in Awake and
 * selects a behaviour. Horizontal phases turn at the side edges, ping-pong ones bounce off every
 * edge, and chase phases steer toward the main bee. When it touches the player it flies toward the
 * camera, costs a life, schedules a respawn and destroys itself one second later.
 */
using UnityEngine;

public class Wasp : MonoBehaviour {

	bool bounce;

	bool chase;
	
	float speed;

	Vector3 relativePos;

	public float flyAwaySpeed = 8;

	public float normalSpeed = 3;
	public float chaseSpeed = 3;
	public float fasterChaseSpeed = 5;

	public float normalTurnSpeed = 100;
	public float fasterChaseTurnSpeed = 50;

	float turnSpeed = 100;

	float startTime;
    float journeyLength;
	Vector3 flyToPosition;

	bool flyAway;

	bool horizontalMovement;


	// Use this for initialization
	void Awake () {
		speed = normalSpeed;
		turnSpeed = normalTurnSpeed;
	}

	public void SetPhase ( WaspPhases phase ) {
		switch ( phase ) {
			case WaspPhases.HORIZONTAL_MOVEMENT : 
				horizontalMovement = true;
				break;
			case WaspPhases.HORIZONTAL_PINGPONG : 
				horizontalMovement = true;
				bounce = true;
				break;
			case WaspPhases.CHASE : 
				chase = true;
				speed = chaseSpeed;
				break;
			// Faster than CHASE but turning at half the rate, so it overshoots more.
			case WaspPhases.FASTER_CHASE : 
				chase = true;
				speed = fasterChaseSpeed;
				turnSpeed = fasterChaseTurnSpeed;
				break;
			default :
				horizontalMovement = true;
				break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if ( MainBee.Instance.CheckPause() ) {
			return ;
		}

		if ( flyAway ) {
			// fracJourney keeps rising while Lerp restarts from the current position, so the wasp
			// eases in quickly; with journeyLength 10 and flyAwaySpeed 8 it is 0.4 after half a
			// second.
			float distCovered = (Time.time - startTime) * flyAwaySpeed;
			float fracJourney = distCovered / journeyLength;
			transform.position = Vector3.Lerp (transform.position, flyToPosition, fracJourney);
			transform.LookAt(flyToPosition, Vector3.forward);
		}
		else {

			transform.position += transform.forward * Time.deltaTime * speed;

			Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);

			Vector3 flyTowards = transform.forward;

			if ( horizontalMovement ) {
				if ( screenPos.x > Screen.width || screenPos.x < 0 ) {

					flyTowards = new Vector3(-flyTowards.x, transform.position.y, transform.position.z);
					transform.LookAt(flyTowards, transform.up);

					if ( bounce ) {
						// After the first side-edge turn, a ping-pong wasp switches to the
						// reflecting branch below for the rest of its life.
						horizontalMovement = false;
					}
				}
			}
			else {
				if ( bounce ) {
					if ( screenPos.x > Screen.width || screenPos.x < 0 ) {
						flyTowards = Vector3.Reflect ( transform.forward, Vector3.right );
						transform.LookAt(flyTowards + transform.position, transform.up);
					}

					if ( screenPos.y > Screen.height || screenPos.y < 0 ) {
						flyTowards = Vector3.Reflect ( transform.forward, Vector3.up );
						transform.LookAt(flyTowards + transform.position, transform.up);
					}
				}
			}


			// Chasing wasps have no edge handling; they rely only on turning toward the main bee.
			if ( chase ){
				relativePos = MainBee.Instance.transform.position - transform.position;
				Quaternion newRelation = Quaternion.LookRotation(relativePos, transform.up);
				Quaternion nextRotation = Quaternion.RotateTowards(transform.rotation, newRelation, turnSpeed * Time.deltaTime);
            	transform.rotation = nextRotation;
			}
		}
	}

	void FlyAway( Vector3 flyTowards, float t = 1 ) {

		GameController.Instance.audioSource.PlayOneShot ( GameController.Instance.incorrectSFX, 0.7f );

		flyToPosition = flyTowards;
		flyAway = true;

		startTime = Time.time; 
        journeyLength = Vector3.Distance(transform.position, Camera.main.transform.position);

		// Destroyed t seconds later.
		Destroy ( gameObject, t );
	}

	private void OnTriggerEnter2D(Collider2D collision) {
		// Guards against a second hit, and a second lost life, during the second before
		// destruction.
		if ( !flyAway ) {
			if ( collision.tag == "Player" ) {
				FlyAway ( Camera.main.transform.position, 1 );
				GameController.Instance.RemoveLife();
				GameController.Instance.RespawnWasp();
			}
		}
	}
}
