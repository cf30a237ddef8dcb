/*
 * An enemy that falls under its CharacterController, turns and walks toward the object tagged
 * Player while farther than 10 units, and sets a Punch animator flag by distance. Contact with the
 * player counts as a hit only while the shared PlayerPrefs key "PlayerHit" reads 1. Each hit sets
 * GetHit and schedules DisableGetHit, which counts hits toward DeadState and, on death, adds one
 * to the shared "EnemiesCount" key that the level controller polls.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour
{
	public GameObject Player;
	
	public float Distance;
	public float RotationDamping;
	public float Speed;
	
	
	public float maxShotSpawnOffset;

	public Transform shotSpawn;
	public GameObject shotPrefab;
	private float nextFire;
	
	public GameObject torpedoPrefab;
	public float fireRate;
	public Transform torpedoSpawns;
	
	private Animator MyAnimator;
	
	private Vector3 MoveVector;
	/// <summary>
	/// Number of counted hits that kills the enemy: with 3, the third DisableGetHit call sets
	/// IsDead.
	/// </summary>
	private int DeadState = 3;
	
	private int playerHits;
	private int DeadCount ;
	bool IsDead;
	
	CharacterController myController;
	
	void Start()
	{
		myController = GetComponent<CharacterController>();
		MyAnimator = GetComponent<Animator>();
		Player = GameObject.FindGameObjectWithTag("Player");
		
		Fire();
	}
	
	void Update()
	{
		if (IsDead) return;
		if(!IsDead)
		{
			MoveVector = Vector3.zero;
			if(myController.isGrounded)
			{
				// A small downward push while grounded keeps the controller pressed to the floor;
				// -12 acts as the falling speed in the air.
				MoveVector.y = -0.5f;
			}
			else
			{
				MoveVector.y = -12f;
			}
			
			myController.Move(MoveVector * Time.deltaTime);
			
			// Read every frame, so OnControllerColliderHit uses whatever value was last stored
			// under this key.
			playerHits = PlayerPrefs.GetInt("PlayerHit");
		
			Distance = Vector3.Distance(Player.transform.position, transform.position);
		
		// Net effect of both checks: at 9.5 Punch is set on and the enemy stays put; at 12 it
		// chases and Punch is turned back off; below 9 Punch keeps its previous value.
		if(Distance >= 9f && !IsDead)
		{
			MyAnimator.SetBool("Punch" , true);
		}
		
		if(Distance > 10f && !IsDead)
		{
			Chase();
			LookAtPlayer();
			
			MyAnimator.SetBool("Punch" , false);
		}
		}
		
	}
	
	void LookAtPlayer()
	{
		Quaternion rotation = Quaternion.LookRotation(Player.transform.position - transform.position);
		transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * RotationDamping);
	}
	
	void Fire()
	{
	}
	
	void Chase()
	{
		// Local-space move, so the enemy walks along the heading LookAtPlayer has been turning it
		// toward.
		transform.Translate(Vector3.forward * Time.deltaTime * Speed);
	}
	
	void OnControllerColliderHit (ControllerColliderHit other)
	{
     if (other.gameObject.tag == "Player" && playerHits == 1)
	 {
		 
		// Requiring GetHit to be off allows at most one counted hit per 0.1 s window.
		if(!IsDead && !MyAnimator.GetBool("GetHit"))
		{
		MyAnimator.SetBool("GetHit" , true);
		 
		Invoke("DisableGetHit" , 0.1f);
		}
	 
	 }
		
    }
	
	/// <summary>
	/// Runs 0.1 s after a hit. The third call reaches DeadState and the enemy dies; GetHit is then
	/// left on.
	/// </summary>
	void DisableGetHit()
	{
		DeadCount += 1;
		
		if(DeadCount >= DeadState)
		{
		 PlayerPrefs.SetInt("EnemiesCount" , PlayerPrefs.GetInt("EnemiesCount") + 1);
		 IsDead = true;
		 MyAnimator.SetBool("Dead" , true);
		}
		
		if(!IsDead)
		{
		MyAnimator.SetBool("GetHit" , false);
		}
		
	}
	
}
