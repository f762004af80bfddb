/*
 * Runs a swimming room with piranha hazards, a whale and coins. Holding dives and releasing
 * surfaces. LoadHazards starts a coroutine that spawns copies of the difficulty's hazard creator
 * from the start of the action zone to its end, spacing them by the width each copy reports. It
 * places the spawned children into three vertical lanes between marker transforms and the water
 * surface, then generates coins. It also sizes and tunes the whale from difficulty values.
 * DeathEffect chains a delayed bone effect and a death animation through Invoke, at most once per
 * room entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	public class PiranhaTank : RoomBase
	{
	    private const string ATTR_NAME_INTERVAL_SHIFT_MIN = "IntervalShiftMin";
	    private const string ATTR_NAME_INTERVAL_SHIFT_MAX = "IntervalShiftMax";
	    private const string ATTR_NAME_SHIFT_SPEED_MIN = "ShiftSpeedMin";
	    private const string ATTR_NAME_SHIFT_SPEED_MAX = "ShiftSpeedMax";
	    /// <summary>
	    /// Lane 0 runs from the bottom marker to the medium one, lane 1 from medium to top, and
	    /// lane 2 from top to the water height; all three are filled in LoadHazardsAsync.
	    /// </summary>
	    private MinMax[] lanes = new MinMax[3]; 
		private const int LANES_COUNT = 3;
		private float _tankHeight;
		private float _waterLevel;

		[SerializeField]
		Transform m_waterHeight;
		[SerializeField]
		Transform m_posLaneTop;
		[SerializeField]
		Transform m_posLaneMedium;
		[SerializeField]
		Transform m_posLaneBottom;
		[SerializeField]
		MinMax m_offsetX;		
		[SerializeField]
		float m_coinMarkerOffsetY;

		PolicyCreateHazardsWithCoins m_policyCreateHazards;
		[SerializeField]
		Ratio m_ratioLanes;

		[SerializeField]
		GameObject m_vfxBoned;

		Whale m_whale;
		/// <summary>
		/// Set by DeathEffect and cleared in OnEnterRoom, so the death sequence runs at most once
		/// per entry.
		/// </summary>
		bool m_isDead;
		[SerializeField]
        float m_delayVFX;
		[SerializeField]
        float m_delayBone;

		public override void OnEnterRoom()
		{
			base.OnEnterRoom();
			m_isDead = false;
		}

		public override void OnEnterRoomLoad ()
		{
			base.OnEnterRoomLoad ();

			// The static swim-blocking state is reset on every load, before OnHold and OnRelease
			// check ColliderNoSwim.CanSwim.
			ColliderNoSwim.Reset();

	        CharacterBase character = GameController.Instance().GetCharacter();
	        if (character)
	        {
	            // The coin effect applies only when the character has SkillCreateCoin;
	            // OnExitActionZone removes it again with LoseEffect.
	            SkillCreateCoin _skillcreatecoin = character.GetComponent<SkillCreateCoin>();
	            if (_skillcreatecoin != null)
	            {
                    CreateCoin _createCoin = GetComponentInChildren<CreateCoin>();
	                if (_createCoin != null)
	                {
                        _createCoin.TakeEffect();
	                }
	            }
	        }
		}

		public override void OnExitActionZone ()
		{
			base.OnExitActionZone ();

			// The whale is found by the child name "Whale" and sinks when the action zone is left.
			Transform _transformWhale = transform.FindChild("Whale");
            if (_transformWhale)
            {
                Whale _whale = _transformWhale.GetComponent<Whale>();
                if (_whale)
                {
                    _whale.Sink();
                }
            }
	        CharacterBase character = GameController.Instance().GetCharacter();
	        if (character)
	        {
                SkillCreateCoin _skillcreatecoin = character.GetComponent<SkillCreateCoin>();
                if (_skillcreatecoin != null)
                {
                    CreateCoin _createCoin = GetComponentInChildren<CreateCoin>();
                    if (_createCoin != null)
                    {
                        _createCoin.LoseEffect();
                    }
                }
	        }
	    }

		public override void OnHold (Vector3 position)
		{
			if( ColliderNoSwim.CanSwim() )
			{
				CharacterBase character = GameController.Instance().GetCharacter();
				if(character && character.GetState() == CharacterBase.eCharacterState.STATE_SWIMMING ) 
				{
					// SwimDive is called on every hold event, but BeginHold only runs when a dive
					// starts.
					if (character.IsSwimDiving == false)
					{
						BeginHold();
					}

					character.SwimDive();
				}			
			}
		}

		public override void OnRelease (Vector3 position)
		{
            if (ColliderNoSwim.CanSwim())
			{
				CharacterBase character = GameController.Instance().GetCharacter();
				if(character && character.GetState() == CharacterBase.eCharacterState.STATE_SWIMMING ) 
				{
					// EndTeach runs only if a dive was actually in progress.
					if (character.IsSwimDiving == true)
					{
						EndTeach();
					}
					
					character.StopSwimDive();
				}
			}
		}

		protected override void LoadHazards(Difficulty difficulty)
		{
			// The coroutine spreads hazard spawning over several frames, while the whale is
			// configured right away in this same call.
			StartCoroutine(LoadHazardsAsync());

			if(m_whale == null)
			{
				Transform _transformWhale = transform.FindChild("Whale");
				if( _transformWhale != null )
					m_whale = _transformWhale.GetComponent<Whale>();
			}

			if(m_whale != null)
			{
				// The whale's scale comes from ScaleX and ScaleY, with z set to 0.
				Vector3 _whaleScal = new Vector3(m_difficulty.ValueFloat("ScaleX"), m_difficulty.ValueFloat("ScaleY"), 0f);
				m_whale.SetLevelValues(
					_whaleScal, 
					new MinMax(m_difficulty.ValueFloat(ATTR_NAME_INTERVAL_SHIFT_MIN), m_difficulty.ValueFloat(ATTR_NAME_INTERVAL_SHIFT_MAX)),
					new MinMax(m_difficulty.ValueFloat(ATTR_NAME_SHIFT_SPEED_MIN), m_difficulty.ValueFloat(ATTR_NAME_SHIFT_SPEED_MAX)),
					m_difficultyCurveData.Difficulty
				);
			}
		}

		IEnumerator LoadHazardsAsync()
		{
			// Lane bounds are read from the marker positions at load time, with the lower marker
			// as min.
			lanes[0] = new MinMax(m_posLaneBottom.position.y, m_posLaneMedium.position.y); 
			lanes[1] = new MinMax(m_posLaneMedium.position.y, m_posLaneTop.position.y);
			lanes[2] = new MinMax(m_posLaneTop.position.y, m_waterHeight.position.y);

			// policy
			m_policyCreateHazards = gameObject.GetComponent<PolicyCreateHazardsWithCoins>();
			if(m_policyCreateHazards)
			{
				m_policyCreateHazards.Init(m_colliderActionZoneEnd.position.x, Direction.RIGHT);
			}

			Vector3 posSpawnHazard = m_difficulty.HazardCreater.transform.position;
			// Spawning starts at the x of the action-zone entry and keeps the hazard creator's y
			// and z.
			posSpawnHazard.x = m_colliderActionZoneIn.position.x;

			// Each pass clones the creator, registers it for cleanup, places it, and advances x by
			// the width CreateHazards returns. For example, with a start of 0, an end of 30 and
			// widths of 8, 9, 10 and 10, copies spawn at x 0, 8, 17 and 27, and the loop stops at
			// 37.
			while (posSpawnHazard.x < m_colliderActionZoneEnd.position.x)
			{
				var hazardSpawn = GameObject.Instantiate(m_difficulty.HazardCreater) as GameObject;
				m_hazardGameObjects.Add (hazardSpawn);
				hazardSpawn.SetActive(true);
				hazardSpawn.transform.SetParent(transform);
				hazardSpawn.transform.position = posSpawnHazard;
				posSpawnHazard.x += CreateHazards(hazardSpawn.GetComponent<HazardCreater>(), m_difficulty.Distance.RandomBetween());

				yield return new WaitForSeconds(0.1f);
			}
			// Coins are generated only after every hazard has been placed.
			GenerateCoins ();
		}

		float CreateHazards(HazardCreater creater, float distanceNextX)
		{
			// Without a policy or child list, the drawn distance itself is the step to the next
			// spawn.
			float offsetX = distanceNextX;

			Transform[] children = null;
			if(m_policyCreateHazards != null)
			{
				offsetX = m_policyCreateHazards.CreateHazards(creater, distanceNextX, out children);
			}

			if(children == null)
			{
				return offsetX;
			}
			else if(children.Length == 1)
			{
				Vector3 position = children[0].position;
				
				// A single coin marker is only raised by m_coinMarkerOffsetY. Any other single
				// child gets a random height inside a lane picked by m_ratioLanes, with the index
				// clamped to 0–2.
				if(children[0].gameObject.CompareTag("CoinMarker"))
				{
					position.y += m_coinMarkerOffsetY;
				}
                else
				{
					position.y = lanes[Mathf.Clamp(m_ratioLanes.GetRandomIndex(), 0, LANES_COUNT - 1)].RandomBetween();
				}
                
                children[0].position = position;
                // This has no effect unless the child has a JellyFish component.
                SetJellyFishMoveRange(children[0].gameObject);
			}
			else if(children.Length > 1)
			{
				// With several children, each takes a different lane. Draws come from
				// m_ratioLanes.Duplicate(), and each chosen lane is removed from the remaining
				// list. For example, drawing 2 takes lane 2 and leaves [0, 1]; the next draw is
				// clamped to 0–1.
				List<int> indexLaneCollection = new List<int>();
				for(int i = 0; i < LANES_COUNT; i++)
				{
					indexLaneCollection.Add(i);
				}
				Ratio randomLane = m_ratioLanes.Duplicate();

				foreach( Transform item in children )
				{
					Vector3 position = item.position;
					
					int index = Mathf.Clamp(randomLane.GetRandomIndexAndDelete(), 0, indexLaneCollection.Count - 1);
					MinMax lane = lanes[indexLaneCollection[index]];
					indexLaneCollection.RemoveAt(index);
					position.y = lane.RandomBetween();
					position.x += m_offsetX.RandomBetween();
					item.position = position;
				}
			}

			return offsetX;
		}

		void SetJellyFishMoveRange(GameObject jellyFish)
		{
            if (jellyFish == null)
            {
                return;
            }

            JellyFish jeel = jellyFish.gameObject.GetComponent<JellyFish>();
            if (jeel)
            {
                // A jellyfish may move between the bottom lane marker and the water surface.
                jeel.SetMoveMinAndMax(m_posLaneBottom.position.y, m_waterHeight.position.y);
            }
		}

        public void DeathEffect() 
        {
            if (m_isDead)
            {
                return;
            }
            m_isDead = true;
			// PlayVFX runs after m_delayVFX and in turn schedules PlayBoneAni, so the bone
			// animation starts m_delayVFX + m_delayBone after death. For example, 0.2 + 0.5 gives
			// 0.7 s.
			Invoke("PlayVFX", m_delayVFX);
		}

        private void PlayVFX()
        {
            CharacterBase character = GameController.Instance().GetCharacter();
            if (character)
            {
                // The effect is centred on the character's renderer bounds and drawn on the Player
                // layer one step above the character. Without a renderer it uses the transform
                // position and sort order 100.
                GameObject vfx = TriggerToAddVFXR.CreateAndPlayVFX(m_vfxBoned, false, 3);
                if (vfx)
                {
                    int sortOrder = 100;
                    Renderer _renderer = character.GetComponent<Renderer>();
                    if (_renderer)
                    {
                        vfx.transform.position = _renderer.bounds.center;
                        sortOrder = _renderer.sortingOrder + 1;
                    }
                    else
                    {
                        vfx.transform.position = character.transform.position;
                    }

                    Renderer[] childRenderers = vfx.GetComponentsInChildren<Renderer>();
                    for (int i = 0; i < childRenderers.Length; i++)
                    {
                        childRenderers[i].sortingLayerName = "Player";
                        childRenderers[i].sortingOrder = sortOrder;

                    }
                }
            }
			// The animation is scheduled even when no character was found; PlayBoneAni checks for
			// the character again itself.
			Invoke("PlayBoneAni", m_delayBone);
        }

        private void PlayBoneAni()
        {
            CharacterBase character = GameController.Instance().GetCharacter();
            if (character)
            {
                character.SetAnimation("death_bone", false);
            }
        }
}
