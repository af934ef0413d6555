/*
 * Spawns every character and prop in a match and keeps them replenished. After the map loads,
 * InitializeAfterMapLoad collects spawn points by type, spawns this client's character, spawns
 * props and starts two repeating coroutines. Props are scene objects created only by the master
 * client. Each slot has a room custom property that holds -1 while its prop exists and the Photon
 * time at which it was used up, so a prop reappears once more than its respawn period has passed.
 * The master also adds or removes AI characters so that players plus AI total four.
 */
using System;
using ExitGames.Client.Photon;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class SpawnController : MonoBehaviour
{
	[SerializeField]
	private string 					characterPrefabName = "Character";
	/// <summary>
	/// Filled only by InitializeAfterMapLoad; player and AI spawns and respawns all pick a random
	/// entry from it.
	/// </summary>
	private List<Transform> 		characterPositions 	= new List<Transform> ();

	/// <summary>
	/// Random offset in 0..99 set when the AI coroutine starts; it shifts which hero ID each AI ID
	/// receives.
	/// </summary>
	private int 					aiCharacterSeed;
	[SerializeField]
	private List<string> 			aiCharacterHeroIDs 	= new List<string>();

	[SerializeField]
	private string					explosiveBoxPrefabName = "Explosion Cube";
	private List<Transform>			explosiveBoxPositions = new List<Transform>();
	/// <summary>
	/// Seconds a used slot must stay empty, compared against Photon time differences; since the
	/// check runs every second, the real wait can be up to one period longer.
	/// </summary>
	[SerializeField]
	private double 					explosiveBoxRespawnPeriod = 3; //sec

	[SerializeField]
	private string					randomItemBoxPrefabName = "Random Item Cube";
	private List<Transform>			randomItemBoxesPositions = new List<Transform>();
	[SerializeField]
	private List<string>			itemTypesForRandomItemBox = new List<string>();
	[SerializeField]
	private double 					randomItemBoxRespawnPeriod = 3; //sec
	/// <summary>
	/// Cap on random item boxes alive at once; -1 removes the cap.
	/// </summary>
	[SerializeField]
	private int						maxNumberRandomItemBox = 2;

	[SerializeField]
	private string					medicalKitPrefabName = "Medical Kit";
	private List<Transform>			medicalKitPositions = new List<Transform>();
	[SerializeField]
	private double 					medicalKitRespawnPeriod = 3; //sec

	private TimeController 			timeController;
	private TeamController 			teamController;

	private void Awake()
	{
		timeController		= FindObjectOfType<TimeController> ();
		teamController = FindObjectOfType<TeamController> ();
	}

	public void InitializeAfterMapLoad()
	{
		foreach (SpawnPoint sp in FindObjectsOfType<SpawnPoint>())
		{
			if (sp.type == SpawnPoint.SpawnPointType.CHARACTER)
			{
				this.characterPositions.Add(sp.transform);
			}
			else if (sp.type == SpawnPoint.SpawnPointType.EXPLOSIVE_BOX_SPAWN)
			{
				this.explosiveBoxPositions.Add(sp.transform);
			}
			else if (sp.type == SpawnPoint.SpawnPointType.MEDICAL_BOX_SPAWN)
			{
				this.medicalKitPositions.Add(sp.transform);
			}
			else if (sp.type == SpawnPoint.SpawnPointType.RANDOM_BOX_SPAWN)
			{
				this.randomItemBoxesPositions.Add(sp.transform);
			}
		}

		// The local character is spawned on every client; the prop spawners below return at once
		// unless this client is master.
		SpawnCharacter ();

		SpawnExplosiveBoxes ();

		SpawnRandomItemBoxes ();

		SpawnMedicalKits ();

		StartCoroutine (CheckRespawnableProps (1.0f));

		StartCoroutine (CheckRespawnableAICharacters (5.0f));

		ScoreExtensions.SetElo (PhotonNetwork.player, 0, ServerNetworkManager.Instance.Elo);
	}

	/// <summary>
	/// Runs on every client forever; because each spawner checks master status itself, a client
	/// that becomes master takes over spawning without restarting anything.
	/// </summary>
	private IEnumerator CheckRespawnableProps(float period)
	{
		while (true)
		{
			yield return new WaitForSeconds (period);
			this.SpawnExplosiveBoxes ();
			this.SpawnRandomItemBoxes ();
			this.SpawnMedicalKits ();
		}
	}

	private IEnumerator CheckRespawnableAICharacters(float period)
	{
		aiCharacterSeed = UnityEngine.Random.Range (0, 100);

		while (true)
		{
			yield return new WaitForSeconds (period);

			// AI management runs only on the master and is paused while the match is ending.
			if (PhotonNetwork.isMasterClient == false)
			{
				continue;
			}

			if (this.timeController.timerMode == TimeController.TimerModeType.ENDING)
			{
				continue;
			}

			//Ensure 4 characters exist.
			int requiredNumber = 4 - PhotonNetwork.playerList.Length;

			// Counts every non-player character in the scene. Example: 1 player gives
			// requiredNumber 3; with AI 1 alive, currentNumber is 1 and AI 2 is spawned this tick.
			int currentNumber = 0;
			bool isAI1Exist = false;
			bool isAI2Exist = false;
            bool isAI3Exist = false;

			foreach (CharacterState characterState in FindObjectsOfType<CharacterState>())
			{
				if (characterState.characterID != 0)
				{
					currentNumber++;
				}
				if (characterState.characterID == 1)
				{
					isAI1Exist = true;
				}
				if (characterState.characterID == 2)
				{
					isAI2Exist = true;
				}
                if (characterState.characterID == 3)
                {
                    isAI3Exist = true;
                }
            }	

			// At most one AI is added per tick, lowest free ID first, so filling three AI slots
			// takes three ticks of 5 seconds.
			if (isAI1Exist == false && currentNumber < requiredNumber)
			{
				SpawnAICharacter (1);
				currentNumber++;
			}
			else if (isAI2Exist == false && currentNumber < requiredNumber)
			{
				SpawnAICharacter (2);
				currentNumber++;
			}
            else if (isAI3Exist == false && currentNumber < requiredNumber)
            {
                SpawnAICharacter(3);
                currentNumber++;
            }

			// Removes AI while there are more than required, for example when a player joins: 2
			// players and 3 AI give requiredNumber 2, so one AI is destroyed. With more than 4
			// players requiredNumber is negative and all AI go.
			foreach (CharacterState characterState in FindObjectsOfType<CharacterState>())
			{
				if (characterState.characterID != 0 && requiredNumber < currentNumber)
				{
					// Marked before the destroy and before AssignTeam so that the team rebuild
					// leaves this character out.
					characterState.GetComponent<CharacterTeam> ().ShouldNotAssignedToAnyTeam = true;
					PhotonNetwork.Destroy (characterState.GetComponent<PhotonView> ());
					Debug.Log ("SpawnController.CheckRespawnableAICharacters: Need to assign team. AI character leaves.");
					this.teamController.AssignTeam ();
					// Mines whose owner character ID and owner player match the removed AI are
					// destroyed with it.
					foreach (Mine mine in FindObjectsOfType<Mine>())
					{
						if (characterState.characterID == mine.OwnerCharacterID && characterState.OwnerPhotonPlayer == mine.OwnerPlayer)
						{
							PhotonNetwork.Destroy (mine.GetComponent<PhotonView> ());
						}
					}
					currentNumber--;
				}
			}
		}
	}
		
	/// <summary>
	/// A slot is filled when its key has never been set or its wait has run out, and no Explosive
	/// with that identifier exists yet.
	/// </summary>
	private void SpawnExplosiveBoxes()
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}
			
		for (int identifier = 0; identifier < explosiveBoxPositions.Count; identifier++)
		{
			string propertyKey = "explosive_box_" + identifier.ToString ();

			// Example: a box used up at Photon time 100.0 with period 3 is respawned by the check
			// at 103.5, which sees 3.5 > 3; a stored -1 yields -1 and never passes.
			if (PhotonNetwork.room.CustomProperties.ContainsKey (propertyKey) == false 
				|| CalcTimePassed((double)PhotonNetwork.room.CustomProperties[propertyKey]) > explosiveBoxRespawnPeriod)
			{
				bool isInstantiateRequired = true;
				Explosive[] explosives = FindObjectsOfType<Explosive> ();
				foreach (Explosive explosive in explosives)
				{
					if (explosive.Identifier == identifier)
					{
						isInstantiateRequired = false;
					}
				}

				if (isInstantiateRequired == false)
				{
					continue;
				}
					
                // The slot is marked -1 before instantiating; LetExplosiveBoxWaitForRespawn writes
                // a timestamp only while it reads -1.
                PhotonNetwork.room.SetCustomProperties (new Hashtable () { { propertyKey, -1d } } );

				PhotonNetwork.InstantiateSceneObject (explosiveBoxPrefabName,
					this.explosiveBoxPositions[identifier].position,
				    Quaternion.Euler (0, 0, 0),
				    0,
				    new object[]{ identifier } );
			}
		}
	}

	private void SpawnRandomItemBoxes()
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}

		for (int identifier = 0; identifier < randomItemBoxesPositions.Count; identifier++)
		{
			string propertyKey = "random_box_" + identifier.ToString ();

			if (PhotonNetwork.room.CustomProperties.ContainsKey (propertyKey) == false 
				|| CalcTimePassed((double)PhotonNetwork.room.CustomProperties[propertyKey]) > randomItemBoxRespawnPeriod)
			{
				RandomItem[] randomItems = FindObjectsOfType<RandomItem> ();

				// The cap counts all live boxes, so with more slots than the cap some slots stay
				// empty until another box is used.
				if (randomItems.Length >= maxNumberRandomItemBox && maxNumberRandomItemBox != -1)
				{
					continue;
				}

				bool isInstantiateRequired = true;

				foreach (RandomItem randomItem in randomItems)
				{
					if (randomItem.Identifier == identifier)
					{
						isInstantiateRequired = false;
					}
				}

				if (isInstantiateRequired == false)
				{
					continue;
				}

				// Random.Range with ints excludes the upper bound, so each listed item type is
				// equally likely; the choice travels as instantiation data.
				string itemToInsert = itemTypesForRandomItemBox [UnityEngine.Random.Range (0, itemTypesForRandomItemBox.Count)];

                PhotonNetwork.room.SetCustomProperties (new Hashtable () { { propertyKey, -1d } } );

				PhotonNetwork.InstantiateSceneObject (randomItemBoxPrefabName, 
					this.randomItemBoxesPositions[identifier].position, 
					Quaternion.Euler (0, 0, 0), 
					0, 
					new object[]{ identifier, itemToInsert });
			}
		}
	}

	private void SpawnMedicalKits()
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}

		for (int identifier = 0; identifier < medicalKitPositions.Count; identifier++)
		{
			string propertyKey = "medical_kit_" + identifier.ToString ();

			if (PhotonNetwork.room.CustomProperties.ContainsKey (propertyKey) == false 
				|| CalcTimePassed((double)PhotonNetwork.room.CustomProperties[propertyKey]) > medicalKitRespawnPeriod)
			{
				bool isInstantiateRequired = true;

				MedicalKit[] medicalKits = FindObjectsOfType<MedicalKit> ();

				foreach (MedicalKit kit in medicalKits)
				{
					if (kit.Identifier == identifier)
					{
						isInstantiateRequired = false;
					}
				}

				if (isInstantiateRequired == false)
				{
					continue;
				}

                PhotonNetwork.room.SetCustomProperties (new Hashtable () { { propertyKey, -1d } } );
					
				PhotonNetwork.InstantiateSceneObject (medicalKitPrefabName, 
					this.medicalKitPositions[identifier].position, 
					Quaternion.Euler (0, 0, 0), 
					0, 
					new object[]{ identifier });
			}
		}
	}

	/// <summary>
	/// Called by PropController on the master after a prop is destroyed. It writes the current
	/// Photon time only when CalcTimePassed returns -1, that is while the slot is marked occupied
	/// or Photon time is not yet available.
	/// </summary>
	public void LetExplosiveBoxWaitForRespawn(int identifier)
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}			

		string propertyKey = "explosive_box_" + identifier.ToString ();
		if (PhotonNetwork.room.CustomProperties.ContainsKey (propertyKey)
		    && CalcTimePassed ((double)PhotonNetwork.room.CustomProperties [propertyKey]) == -1)
		{
			PhotonNetwork.room.SetCustomProperties (new Hashtable () { { propertyKey, PhotonNetwork.time } } );
		}
	}
		
	public void LetRandomItemBoxWaitForRespawn(int identifier)
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}

		string propertyKey = "random_box_" + identifier.ToString ();
		if (PhotonNetwork.room.CustomProperties.ContainsKey (propertyKey) 
		    && CalcTimePassed ((double)PhotonNetwork.room.CustomProperties [propertyKey]) == -1)
		{
            PhotonNetwork.room.SetCustomProperties (new Hashtable () { { propertyKey, PhotonNetwork.time } } );
		}
	}

	public void LetMedicalKitWaitForRespawn(int identifier)
	{
		if (PhotonNetwork.isMasterClient == false)
		{
			return;
		}

		string propertyKey = "medical_kit_" + identifier.ToString ();
		if (PhotonNetwork.room.CustomProperties.ContainsKey (propertyKey)
		    && CalcTimePassed ((double)PhotonNetwork.room.CustomProperties [propertyKey]) == -1)
		{
            PhotonNetwork.room.SetCustomProperties (new Hashtable () { { propertyKey, PhotonNetwork.time } } );
		}
	}

	/// <summary>
	/// Returns seconds since timeToCheck, or -1 when Photon time is unavailable or the value is the
	/// -1 occupied marker; spawners depend on -1 never exceeding a respawn period.
	/// </summary>
	private double CalcTimePassed(double timeToCheck)
	{
		if (this.timeController.IsPhotonTimeAvail == false)
		{
			return -1;
		}
			
		if (timeToCheck == -1)
		{
			return -1;
		}		

		double passedTime = PhotonNetwork.time - timeToCheck;

        return passedTime;
	}
		
	private void SpawnCharacter()
	{
		Vector3 pos = characterPositions[UnityEngine.Random.Range (0, characterPositions.Count)].position;
		// The last instantiation value is 0 here and the AI ID in SpawnAICharacter, matching the
		// characterID 0 used elsewhere for a player's own character.
		GameObject character = PhotonNetwork.Instantiate (characterPrefabName, pos, Quaternion.identity, 0, new object[] { PlayerInfoManager.Instance.GetPhotonCharacterSkin(), PlayerInfoManager.Instance.GetPhotonCharacterStat(), 0 });
		// Score values are kept on the local player under key 0 for its own character.
		ScoreExtensions.SetKillCount (PhotonNetwork.player, 0, 0);
		ScoreExtensions.SetDieCount (PhotonNetwork.player, 0, 0);
		ScoreExtensions.SetAssistCount (PhotonNetwork.player, 0, 0);
		ScoreExtensions.SetScore (PhotonNetwork.player, 0, 0);

        ResetCharacter(character.transform, pos);
	}

	private void SpawnAICharacter(int id)
	{
		Vector3 pos = this.characterPositions[UnityEngine.Random.Range (0, this.characterPositions.Count)].position;
		// Example: seed 42, AI ID 2 and 5 hero IDs give (42 + 2) % 5 = 4.
		int heroIndex = (aiCharacterSeed + id) % aiCharacterHeroIDs.Count;
        GameObject character = PhotonNetwork.Instantiate(this.characterPrefabName, pos, Quaternion.identity, 0, new object[] { new Dictionary<string, string>() { { "skinName", aiCharacterHeroIDs[heroIndex] } }, new Dictionary<string, int>(), id });
        // AI scores are stored on the master's player under the AI's ID, next to key 0 for the
        // master's own character.
        ScoreExtensions.SetKillCount (PhotonNetwork.player, id, 0);
		ScoreExtensions.SetDieCount (PhotonNetwork.player, id, 0);
		ScoreExtensions.SetAssistCount (PhotonNetwork.player, id, 0);
		ScoreExtensions.SetScore (PhotonNetwork.player, id, 0);

        ResetCharacter(character.transform, pos);
	}

	public void RespawnCharacter(Transform characterTransform)
	{
		Vector3 pos = this.characterPositions[UnityEngine.Random.Range (0, this.characterPositions.Count)].position;
        ResetCharacter(characterTransform, pos);
	}

    /// <summary>
    /// Health and movement are reset on every spawn; only a character with ID 0 becomes the camera
    /// and audio listener target.
    /// </summary>
    void ResetCharacter(Transform characterTransform, Vector3 spawnPosition)
    {
        characterTransform.GetComponent<CharacterHealth>().Reset();
        characterTransform.GetComponent<CharacterMovement>().Reset(spawnPosition);
        if (characterTransform.GetComponent<CharacterState>().characterID == 0)
            FindObjectOfType<FollowTargetForCamera>().target = characterTransform;
        if (characterTransform.GetComponent<CharacterState>().characterID == 0)
            FindObjectOfType<FollowTargetForAudioListener>().target = characterTransform;
    }
}
