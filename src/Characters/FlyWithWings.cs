/*
 * A wing prop that attaches to a Spine character, follows its "wings" bone every frame, and drives
 * flapping through physics, animation, sound and particles. Setup parents the prop and finds the
 * bone, and Flap adds lift and effects. DropProp releases the prop as a free physics object and
 * stops the bone tracking.
 */
using UnityEngine;
using Characters;
using Spine;

namespace Characters
{
	public class FlyWithWings : MonoBehaviour, FlyBehavior
	{
		public AudioClip		m_soundFlap;

		[SerializeField]
		private GameObject		m_vfxPrefab;
		private ParticleSystem	m_vfx;

        private SkeletonAnimation m_skeletonAnimation;

		private Bone			m_boneWings;

        protected EquipmentAddVfx m_vfxControl;

		private void Update() {

			if(m_boneWings != null) {

				// Copies the bone's position into the local position each frame, but only after
				// Setup has found the bone and until DropProp clears it.
				transform.localPosition = new Vector2(m_boneWings.worldX, m_boneWings.worldY);
			}
		}

		public void Setup(Transform parent) {

			transform.SetParent(parent);
			transform.localScale = Vector3.one * 1.5f;
			transform.localPosition = Vector3.zero;

            m_skeletonAnimation = GetComponent<SkeletonAnimation>();

			SkeletonAnimation parentAnim = parent.GetComponent<SkeletonAnimation>();
			if(parentAnim != null) {

				// If the parent has no SkeletonAnimation, no bone is found and Update leaves the
				// prop at the local zero set above.
				m_boneWings = parentAnim.skeleton.FindBone("wings");
			}

            if (m_vfxControl == null)
            {
                m_vfxControl = GetComponent<EquipmentAddVfx>();
            }
            if (m_vfxControl)
            {
                m_vfxControl.PlayAttachVfx();
            }
		}

		public void Flap(GameObject gameObject, float flapForce) {

			var vel  = gameObject.GetComponent<Rigidbody2D>().velocity;
			// Clearing vertical speed before adding the force makes every flap give the same lift.
			vel.y	 = 0;
			gameObject.GetComponent<Rigidbody2D>().velocity = vel;
			gameObject.GetComponent<Rigidbody2D>().AddForce(Vector3.up * flapForce);
            m_skeletonAnimation.state.SetAnimation(0, "fly", false);

			GetComponent<AudioSource>().clip = m_soundFlap;
			GetComponent<AudioSource>().Play();

			// The first flap builds the particle effect from the prefab and relies on
			// play-on-awake to start it. Later flaps replay the kept instance.
			if(m_vfx == null) {

				GameObject go = (GameObject)Instantiate(m_vfxPrefab);
				if(go) {

					go.transform.SetParentE(transform);
					m_vfx = go.GetComponent<ParticleSystem>();
					if(m_vfx) {

						m_vfx.playOnAwake = true;
						m_vfx.transform.localPosition = Vector2.zero;
					}
				}
			}
			else {

				m_vfx.Play(true);
			}
            MissionManager.OnEvent(MissionEvent.TriggerSkill, 1);
		}

		public void DropProp() {

			Collider2D coll = GetComponent<Collider2D>();
			if(coll) {

				coll.enabled = true;
			}

			// A fresh Rigidbody2D lets the released prop fall under physics on its own.
			Rigidbody2D rb = gameObject.AddComponent<Rigidbody2D>();
			if(rb) {

				rb.interpolation = RigidbodyInterpolation2D.Interpolate;
			}

            RoomBase room = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as RoomBase;
            if (room)
            {
                transform.SetParentE(room.transform, true);
                room.RecycleBin(gameObject);
            }
            else
            {
                GameObject.Destroy(gameObject);
            }
            // Clearing the bone stops Update from snapping the dropped prop back onto the
            // character.
            m_boneWings = null;

            if (m_vfxControl)
            {
                m_vfxControl.PlayDetachVfx();
            }
		}
	}
}
