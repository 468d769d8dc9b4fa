/*
 * Runs a fixed pool of sprite particles. Init builds the pool under one scene root, each Add
 * method claims a slot through GetParticle and fills its data fields for one ParticleType, and
 * Update advances every live slot below nParticlePtr each frame. Init must run first, because
 * Update, Clear and every slot-claiming Add method go through the static Instance. A particle ends
 * when its lifetime runs out or, for some types, when it reaches its target, and ReleaseParticle
 * then hides it, pays any reward keyed by its sprite name, queues item data and plays its death
 * sound. Clear releases everything with no rewards or sounds.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace QualeVel.Particles {
    public class ParticleManager {		
        /// <summary>
        /// Root object that parents every pooled sprite; the Particles property creates it on first
        /// use.
        /// </summary>
        private static GameObject _Particles;
				
        private static GameObject Particles {
            get {
                // Unity's == null is also true for a destroyed object, so a destroyed root is
                // rebuilt at the origin.
                if (_Particles == null) {
                    _Particles = new GameObject("[Particles]");
                    _Particles.transform.position = new Vector3(0f, 0f, 0f);

                }
                return _Particles;

            }

        }
		
        static ParticleManager Instance;
		
        /// <summary>
        /// Fixed-size pool: slots are reused, never added, and bAlive marks the ones in use.
        /// </summary>
        Particle[] ParticlePool;
        /// <summary>
        /// One past the highest slot that may be live; _Update and Clear scan only below it.
        /// GetParticle raises it and ReleaseParticle lowers it past trailing dead slots.
        /// </summary>
        int nParticlePtr = 0;
        int PoolSize = 0;

        /// <summary>
        /// Each slot gets its own copy of the sprite manager's prefab, parented under the root and
        /// named _particleN, with its exSprite component cached in xSprite.
        /// </summary>
        public static void Init(int nPoolSize) {
            Instance = new ParticleManager();
            Instance.ParticlePool = new Particle[nPoolSize];
            for (int i = 0; i < nPoolSize; i++) {
                Instance.ParticlePool[i] = new Particle();
                Instance.ParticlePool[i].Sprite = UnityEngine.Object.Instantiate(SpriteManager.Instance.SpritePrefab) as GameObject;
                Instance.ParticlePool[i].Sprite.transform.parent = Particles.transform;
                Instance.ParticlePool[i].xSprite = Instance.ParticlePool[i].Sprite.GetComponent<exSprite>();
                Instance.ParticlePool[i].Sprite.name = "_particle" + i;

            }
            Instance.PoolSize = nPoolSize;

        }

        public static void Release() {
            if (Instance != null) {
                for (int i = 0; i < Instance.PoolSize; i++) {
                    UnityEngine.Object.Destroy(Instance.ParticlePool[i].Sprite);

                }
            }
        }

        /// <summary>
        /// Hands out the first dead slot, raising the pointer when that slot is the one at it.
        /// With every slot live, the first is released (with its reward) and handed out again.
        /// </summary>
        Particle GetParticle() {
            int i = 0;
            // Scans only below the pointer; if every slot there is live, i ends on the pointer
            // itself, the next slot past the used range.
            while (i < nParticlePtr && ParticlePool[i].bAlive) {
                i++;

            }
            // Example: pool of 3, all live, pointer 3. i reaches 3, slot 0 is released, the
            // pointer stays 3 because slot 2 is live, and the retry returns slot 0.
            if (i == PoolSize) {
                ReleaseParticle(ParticlePool[0]);
                return GetParticle();

            }
            // A slot reused below the pointer leaves it unchanged.
            nParticlePtr = Math.Max(nParticlePtr, i + 1);

            return ParticlePool[i];

        }

		public static void Update() {
			Instance._Update();
			
		}

        void ReleaseParticle(Particle Particle, bool bEffects = true) {
						// Resets rotation, visibility, tint and scale so the next Add method using
						// this slot starts from defaults.
						Particle.bAlive = false;
						Particle.Sprite.transform.rotation = Quaternion.identity;
						Particle.Sprite.renderer.enabled = false;
						Particle.xSprite.color = new Color(1f,1f,1f,1f);
						Particle.xSprite.scale = new Vector3(1f,1f,1f);

						// Example: pointer 5, slot 3 already dead, slot 4 released now; the
						// pointer falls to 3 if slot 2 is live.
						while ((nParticlePtr > 0) && ParticlePool[nParticlePtr - 1].bAlive != true) {
								nParticlePtr--;

						}

						// If it should not process effects, it was probably blown up or something
						if (!bEffects) {
								// The strings are cleared here too, so a later reuse of the slot
								// cannot pay this particle's reward or play its sound.
								Particle.TypeID = null;
								Particle.sData1 = null;
								Particle.DeathSound = null;
								return;
						}

						// Rewards match the exact atlas,sprite name the particle was created with;
						// each call is wrapped in try so a failure is logged and the release still
						// finishes.
						if (Particle.TypeID == "AdventureUIAtlas1,stamina_star_drop") {
								try {
										AdventureController.Controller.Stamina += 1;
								}
								catch (Exception e) {
										UnityEngine.Debug.LogError (e.ToString ());
								}

						} else if (Particle.TypeID == "AdventureUIAtlas1,BigStar") {
								try {
										AdventureController.Controller.GrantXP (5);
								}
								catch (Exception e) {
										UnityEngine.Debug.LogError (e.ToString ());
								}

						} else if (Particle.TypeID == "TownUIAtlas1,icon_coin") {
								try {
										// Add 1 point of gold.
										Rules.AddResource ("Gold", 1);
								}
								catch (Exception e) {
										UnityEngine.Debug.LogError (e.ToString ());
								}
						}

						Particle.TypeID = null;

						// sData1 holds ExtraData from AddSpliner; strings starting with Equipment:
						// or Consumable: are queued whole on the adventure controller's item
						// queue.
						if (!String.IsNullOrEmpty(Particle.sData1)) {
								try {
										if (Particle.sData1.StartsWith("Equipment:")) {
												AdventureController.Controller.ItemQueue.Enqueue(Particle.sData1);

										}
										if (Particle.sData1.StartsWith("Consumable:")) {
												AdventureController.Controller.ItemQueue.Enqueue(Particle.sData1);
												
										}
								}
								catch (Exception e) {
										UnityEngine.Debug.LogError (e.ToString ());
								}

				Particle.sData1 = null;
				
			}
			

						// Play a one-off death sound.
						if (Particle.DeathSound != null && Particle.DeathSound != String.Empty && Particle.DeathSound != "!silent") {
								try {
										GameController.CurrentController.Player.PlayOneoffSound(Particle.DeathSound);
								}
								catch (Exception e) {
										UnityEngine.Debug.LogError (e.ToString ());
								}
						// Cleared only after a sound was tried; every Add method sets DeathSound
						// again when it reuses the slot.
						Particle.DeathSound = null;
			}			
			
		}
		
		
		// Adds a freespliner between targets.
		public static void AddFreeSpliner(string Sprite, float Scale,  GameObject Source, GameObject Target, float InitialTime, float Time, string DeathSound, Color C) {
						Particle p = Instance.GetParticle();
						SpriteManager.Instance.SetSprite(p.Sprite, Sprite);
						p.Sprite.GetComponent<exSprite>().ppfScale = new Vector2(Scale,Scale);
						
						// Subtracting a negative z moves both ends 500 units toward +z.
						Vector3 Start = Source.transform.position - new Vector3(0,0,-500);
						Vector3 Dest = Target.transform.position - new Vector3(0, 0, -500);

						p.Sprite.transform.position = Start;
						p.TypeID = Sprite;
						// Life starts at InitialTime, so the sprite starts part way along the
						// path. Example: InitialTime 0.2 and Time 1 start it 20% along, leaving
						// 0.8 seconds of travel.
						p.Life = InitialTime;
						// The update reads Targets[1] every frame, so the path end follows the
						// target as it moves.
						p.Targets = new object[2];
						p.Targets[0] = Source;
						p.Targets[1] = Target;

						// The atlas name fixes the base scale: FarmerAbilityAtlas 0.4,
						// BaseItemAtlas1 0.5, anything else 1; each slot-claiming Add method
						// repeats this check.
						if (Sprite.Contains("FarmerAbilityAtlas")) {
								p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.4f, 0.4f);
						} else if (Sprite.Contains("BaseItemAtlas1")) {
								p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.5f, 0.5f);
						} else {
								p.Sprite.GetComponent<exSprite>().scale = new Vector2(1f, 1f);
						}

						p.Sprite.GetComponent<exSprite>().color = C;
						p.Lifespan = Time;
						p.vData1 = Start;
						// Middle control point: the midpoint plus a random offset between -64 and
						// 64 in x and -64 and 32 in y, so each curve bows differently.
						p.vData2 = ((Start + Dest) / 2) + new Vector3(Rules.Random(-64, 64), Rules.Random(-64, 32), 0);
						p.vData3 = Dest;

						// The update divides Life by fData1 for path progress; Lifespan has the
						// same value, so progress reaches 1 at expiry.
						p.fData1 = Time;
												
						p.bAlive = true;
						p.Type = ParticleType.FreeSpliner;
						p.Sprite.renderer.enabled = true;
						p.DeathSound = DeathSound;
						
		}

		// Adds a projectile thrown at an angle.
		public static void AddProjectile(string Sprite, Vector3 Position, float Angle, float Velocity, Vector3 Gravity,
		                                   float Time, float Rotation = 0f, float Scale = 1f) {

			// Converts degrees to a direction. Example: Angle 90 and Velocity 100 give a velocity
			// of about (0, 100, 0).
			double angX = (System.Math.PI * Angle) / 180;
			float x = (float)System.Math.Cos(angX);
			float y = (float)System.Math.Sin(angX);
			
			AddProjectile(Sprite, new Color(1f,1f,1f,1f), Position, new Vector3(x * Velocity, y * Velocity, 0), Gravity,Time, Rotation, 0f, Scale);
			
		}
		
		
		// Thrown with gravity set to zero, for spinning pill/gem effects.
		public static void AddProjectile(string Sprite, Color color, Vector3 Position, float Angle, float Velocity, 
		                                 Vector3 BaseVelocity, Vector3 Gravity, float Time, float Rotation = 0f, float AntiGravity = 0f, float ZRotation = 0f, float Scale = 1f) {

			double angX = (System.Math.PI * Angle) / 180;
			float x = (float)System.Math.Cos(angX);
			float y = (float)System.Math.Sin(angX);
			

			// With AntiGravity set, Gravity is ignored and replaced by a pull of that size
			// opposite to the start velocity. Rotation Z and Scale are dropped in this branch,
			// forced to 0 and 1.
			if (AntiGravity != 0) {
				Vector3 Vel = BaseVelocity + new Vector3(x * Velocity, y * Velocity, 0);
				
				// Example: start velocity (10,0) and AntiGravity 5 give g = (-5,0), which slows
				// the particle and then reverses it.
				Vector3 g = new Vector3(-Vel.x, -Vel.y, 0).normalized * AntiGravity;

                AddProjectile(Sprite, color, Position, Vel, g, Time, Rotation, 0, 1f);

            } else {
				AddProjectile(Sprite, color, Position, BaseVelocity + new Vector3(x * Velocity, y * Velocity, 0), Gravity,Time, Rotation, ZRotation, Scale);
			}
		}


		public static void AddResourceFloater(string Resource, int Amount, Vector3 Position) {

		}
		
		public static void AddProjectile(string Sprite, Color color, Vector3 Position, Vector3 Velocity, Vector3 Gravity,
		                                 float Time, float Rotation = 0f, float ZRotation = 0f, float Scale = 1f) {
			// Every field the projectile update reads is set here, because the slot may still hold
			// values from an earlier particle.
			Particle p = Instance.GetParticle();
			
			SpriteManager.Instance.SetSprite(p.Sprite, Sprite);


			// Fades alpha to zero over the lifetime plus 0.01 seconds.
			LeanTween.alpha (p.Sprite, 0f, Time + 0.01f);
			p.Sprite.GetComponent<exSprite>().color = color;
			p.Sprite.transform.position = Position;
			p.Sprite.GetComponent<exSprite>().ppfScale = new Vector2(Scale,Scale);
			p.TypeID = Sprite;
			p.Life = 0;

			if (Sprite.Contains("FarmerAbilityAtlas")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.4f, 0.4f);
			} else if (Sprite.Contains("BaseItemAtlas1")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.5f, 0.5f);
			} else {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(1f, 1f);
			}

			p.Lifespan = Time;
			p.Velocity = Velocity;
			// vData1 is the gravity added to Velocity each frame; fData1 is the spin rate, where 0
			// means no rotation.
			p.vData1 = Gravity;
			p.fData1 = Rotation;
			p.fData2 = ZRotation;
			p.bAlive = true;
			p.Type = ParticleType.Projectile;
			p.Sprite.renderer.enabled = true;
			p.DeathSound = null;
		}
		
		
		// Adds a spliner.
		public static void AddSpliner(string Sprite, Vector3 Position, Vector3 Destination, float Time, string DeathSound, [Optional, DefaultParameterValue(0f)] float Scale, [Optional, DefaultParameterValue(null)] string ExtraData, [Optional] Color C, bool bVary = true ) {
			
			// An omitted C arrives as (0,0,0,0) and becomes white, so fully transparent black
			// cannot be requested.
			if (C == default(Color)) {
				C = Color.white;
			}
			
			Particle p = Instance.GetParticle();
			SpriteManager.Instance.SetSprite(p.Sprite, Sprite);
			p.Sprite.GetComponent<exSprite>().ppfScale = new Vector2(1f,1f);
			p.Sprite.GetComponent<exSprite>().color = C;
			p.sData1 = ExtraData;
			p.Sprite.transform.position = Position;
			p.TypeID = Sprite;
			p.Life = 0;

			if (Sprite.Contains("FarmerAbilityAtlas")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.4f, 0.4f);
			} else if (Sprite.Contains("BaseItemAtlas1")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.5f, 0.5f);
			} else {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(1f, 1f);
			}

			// Scale 0 keeps the atlas-based scale; any other value replaces it.
			if (Scale != 0) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(Scale, Scale);
			}

			p.Lifespan = Time;
			p.vData1 = Position;
			p.vData3 = Destination;
			
			if (bVary) {
				p.vData2 = Position + new Vector3(((96 / Time) + Rules.Random(-32,32)), ((96 / Time) + Rules.Random(-32,32)), 0);
				
			} else {
				p.vData2 =  ((p.vData1 + p.vData3) / 2) + new Vector3(Rules.Random(-64, 64), Rules.Random(-64, 64), 0);
			}
			
			p.fData1 = Time;
			
			
			// Launch at an upward angle between 20 and 160 degrees, speed 700 to 1700. The Spliner
			// update reads vData3 as this velocity, so Destination is not kept.
			Vector2 LaunchVelocity = GetUnitOncircle(Rules.Random(20,160), Rules.Random(700,1700));
			p.vData3 = new Vector3(LaunchVelocity.x, LaunchVelocity.y, 0);


			p.bAlive = true;
			p.Type = ParticleType.Spliner;
			p.Sprite.renderer.enabled = true;
			p.DeathSound = DeathSound;
			
			// The final lifetime is a random 0.5 to 1 second in place of Time; the update divides
			// Life by it for the flight fraction t.
			p.Lifespan = Rules.Random(50,100) /  100f;
			// vData2 restarts at the spawn point and becomes the moving origin that the launch
			// velocity carries each frame.
			p.vData2 = p.vData1;
		}
        /// <summary>
        /// Polar to Cartesian. Example: 90 degrees and radius 1000 give about (0, 1000).
        /// </summary>
        static Vector2 GetUnitOncircle(float angleDegrees, float radius) {
            float angleRadians;
            float x;
            float y;
            angleRadians = angleDegrees * Mathf.PI / 180f;
            x = radius * Mathf.Cos(angleRadians);
            y = radius * Mathf.Sin(angleRadians);



            return new Vector2(x, y);
        }

		
		// Just like AddSpliner but with a different easing algorithm
		public static void AddSplinerUnhinged(string Sprite, Vector3 Position, Vector3 Destination, float Time, string DeathSound, float Scale = 0f ) {
			
			
			Particle p = Instance.GetParticle();
			SpriteManager.Instance.SetSprite(p.Sprite, Sprite);
			p.Sprite.GetComponent<exSprite>().ppfScale = new Vector2(1f,1f);
			p.Sprite.GetComponent<exSprite>().color = new Color(1f,1f,1f,1f);
			p.Sprite.transform.position = Position;
			p.TypeID = Sprite;
			p.Life = 0;

			if (Sprite.Contains("FarmerAbilityAtlas")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.4f, 0.4f);
			} else if (Sprite.Contains("BaseItemAtlas1")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.5f, 0.5f);
			} else {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(1f, 1f);
			}

			if (Scale != 0) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(Scale, Scale);
			}

			p.Lifespan = Time;
			p.vData1 = Position;
			// Control point at the midpoint, shifted randomly up to 300 either way in x only,
			// giving a sideways swing.
			p.vData2 = ((Position + Destination) / 2) + new Vector3(Rules.Random(-300,300), 0, 0);
			p.vData3 = Destination;

			p.fData1 = Time;
			
			
			p.bAlive = true;
			p.Type = ParticleType.SplinerUnhinged;
			p.Sprite.renderer.enabled = true;
			p.DeathSound = DeathSound;
			
			
		}
		
		
		
		
		public static void AddGraviton(string Sprite, float Life, Vector3 Position, float angAngle, int angVariance,
		                                Vector3 Destination, float InitialVelocity, float Gravity, string DeathSound, Color C) {
			
			
			Particle p = Instance.GetParticle();
			SpriteManager.Instance.SetSprite(p.Sprite, Sprite);
			p.Sprite.GetComponent<exSprite>().ppfScale = new Vector2(1f,1f);
			p.Sprite.transform.position = Position;
			p.TypeID = Sprite;

			if (Sprite.Contains("FarmerAbilityAtlas")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.4f, 0.4f);
			} else if (Sprite.Contains("BaseItemAtlas1")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.5f, 0.5f);
			} else {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(1f, 1f);
			}

			p.Sprite.GetComponent<exSprite>().color = C;
			
			// Integer division halves the variance. Example: angVariance 5 gives a jitter between
			// -2 and 2 degrees.
			if (angVariance != 0) {
				angAngle += Rules.Random (-(angVariance / 2), (angVariance / 2));
			}

			
			double angX = (System.Math.PI * angAngle) / 180;
			float x = (float)System.Math.Cos(angX);
			float y = (float)System.Math.Sin(angX);
			

			p.vData2 = Position + new Vector3(128, 128, 0);


			p.Life = 0;
			p.Lifespan = Life;
			// Velocity starts at InitialVelocity along the angle; fData2 is the pull toward the
			// destination held in vData1.
			p.Velocity = new Vector3(x, y, 0) * InitialVelocity;
			p.vData1 = Destination;
			
			
			p.fData2 = Gravity;

			p.bAlive = true;
			p.Type = ParticleType.Graviton;
			p.Sprite.renderer.enabled = true;
			p.DeathSound = DeathSound;
			
			
		}
		
		
		
		public static void AddGore(string Sprite, float Life, Vector3 Position, float angAngle, int angVariance,
		                                Vector3 Destination, float InitialVelocity, float Gravity, string DeathSound, Color C) {
			
			
			Particle p = Instance.GetParticle();
			SpriteManager.Instance.SetSprite(p.Sprite, Sprite);
			p.Sprite.GetComponent<exSprite>().ppfScale = new Vector2(1f,1f);
			p.Sprite.transform.position = Position;
			p.TypeID = Sprite;

			if (Sprite.Contains("FarmerAbilityAtlas")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.4f, 0.4f);
			} else if (Sprite.Contains("BaseItemAtlas1")) {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(0.5f, 0.5f);
			} else {
				p.Sprite.GetComponent<exSprite>().scale = new Vector2(1f, 1f);
			}

			p.Sprite.GetComponent<exSprite>().color = C;

			// Random size 0.25 to 1, replacing the ppfScale of 1 set above.
			float RandomScale = Rules.Random (25, 100) / 100f;
			p.Sprite.GetComponent<exSprite>().ppfScale = new Vector2(RandomScale,RandomScale);
			
			if (angVariance != 0) {
				angAngle += Rules.Random (-(angVariance / 2), (angVariance / 2));
			}
			
			
			double angX = (System.Math.PI * angAngle) / 180;
			float x = (float)System.Math.Cos(angX);
			float y = (float)System.Math.Sin(angX);
			
			
			p.vData2 = Position + new Vector3(128, 128, 0);
			
			
			p.Life = 0;
			p.Lifespan = Life;
			p.Velocity = new Vector3(x, y, 0) * InitialVelocity;
			p.vData1 = Destination;
			
			p.bData1 = false;
			
			// fData1 is the ground height where the piece lands: start y shifted randomly up to 64
			// either way. bData1 marks landing.
			p.fData1 = Position.y + Rules.Random(-64,64);
			
			
			
			p.fData2 = Gravity;
			
			p.bAlive = true;
			p.Type = ParticleType.Gore;
			p.Sprite.renderer.enabled = true;
			p.DeathSound = DeathSound;
			
			
		}
		
		// Frankly, makes everything stop walking all jiggly like it had a coke.
		public float EasyInOutCirc(float t) {
			
			// Returns t unchanged, so path progress grows linearly with Life / fData1.
			return t;
		}
		
		public static void Clear() {
			
			// Releasing without effects gives no rewards, items or sounds; the pointer shrinks as
			// trailing slots free, so the loop can end early.
			for (int i = 0; i < Instance.nParticlePtr; i++) {
				
				if (Instance.ParticlePool[i].bAlive) {
					Instance.ReleaseParticle(Instance.ParticlePool[i], false);
				}
				
			}
			
			
		}
		
		void _Update() {
			
			// nParticlePtr is read on every pass, so releases inside the loop that lower it also
			// shorten the scan.
			for (int i = 0; i < nParticlePtr; i++) {
				if (ParticlePool[i].bAlive) {
				
					ParticlePool[i].Life += Time.deltaTime;
					
					// Expiry is checked first, so a particle is not moved on the frame it is
					// released.
					if (ParticlePool[i].Life >= ParticlePool[i].Lifespan) {
						ReleaseParticle(ParticlePool[i]);

					}				

					// Handles updates for the particle type "projectile".
					else if (ParticlePool[i].Type == ParticleType.Projectile) {
						// Position advances with the old velocity, then the gravity in vData1
						// updates the velocity.
						ParticlePool[i].Position += ParticlePool[i].Velocity * Time.deltaTime;
						ParticlePool[i].Velocity += ParticlePool[i].vData1 * Time.deltaTime;
						
						
						if (ParticlePool[i].fData1 != 0) {
							ParticlePool[i].Sprite.transform.RotateAroundLocal(new Vector3(0, 0, 1), (ParticlePool[i].fData1 / 180) * Time.deltaTime);
						}
					}

					// Handles updates for the particle type "AddFreeSpliner".
					else if (ParticlePool[i].Type == ParticleType.FreeSpliner) {
						// Four-point path from start through two control points to the target's
						// current position, plus 500 in z.
						Vector3 PathPoint = iTween.PointOnPath(
												                new Vector3[] {
						                        ParticlePool[i].vData1,
						                        ParticlePool[i].vData2,
						                        ParticlePool[i].vData2 + new Vector3(-32,32,0),
						                        ((GameObject)(ParticlePool[i].Targets[1])).transform.position + new Vector3(0,0, -500)
					                },EasyInOutCirc(ParticlePool[i].Life / ParticlePool[i].fData1) 
							                );
						
						ParticlePool[i].Position = new Vector3(PathPoint.x, PathPoint.y, 1);
					}
					
					// Handles updates for the particle type "spliner".
					// These are used when monsters die.
					else if (ParticlePool[i].Type == ParticleType.Spliner) {
						Particle P = ParticlePool[i];
						float t = (P.Life / P.Lifespan);
						
						// Gravity of 200 units per second squared bends the launch velocity, which
						// carries the origin vData2 along an arc.
						ParticlePool[i].vData3 += new Vector3(0, -200, 0) * Time.deltaTime;
						ParticlePool[i].vData2 += ParticlePool[i].vData3 * Time.deltaTime;
						
						// Moves a fraction t of the way from the moving origin to the player, so
						// the pull toward the player grows with t. Example: t 0.5 puts it halfway.
						ParticlePool[i].Position = Vector3.MoveTowards(P.vData2, AdventureController.Controller.Player.pPhysics.Position, Vector3.Distance(P.vData2, AdventureController.Controller.Player.pPhysics.Position) * t);
						
						// Scale stays 1 until t reaches 0.5, then shrinks: t 0.9 gives 0.44 and t
						// 1 gives 0.25.
						float f = Mathf.Clamp(1.25f - (t * t), 0,1);
						
						P.xSprite.scale = new Vector2(f,f);
						P.xSprite.Commit();
						
						
						// Coming within 16 units of the player releases it early, with its reward.
						if (Vector3.Distance(ParticlePool[i].Position, AdventureController.Controller.Player.pPhysics.Position) < 16) {
							ReleaseParticle(ParticlePool[i]);
						}
						
						
					} 

					// Handles updates for the particle type "splinerInhinged".
					else if (ParticlePool[i].Type == ParticleType.SplinerUnhinged) {
						// Three-point path: start, control point, destination.
						Vector3 Position = iTween.PointOnPath(
							new Vector3[] {
							ParticlePool[i].vData1,
							ParticlePool[i].vData2,
							ParticlePool[i].vData3
						}, EasyInOutCirc(ParticlePool[i].Life / ParticlePool[i].fData1));
						
						ParticlePool[i].Position = new Vector3(Position.x, Position.y, 1);
						
						

					}

					// Handles updates for the particle type "graviton".
					else if (ParticlePool[i].Type == ParticleType.Graviton) {


						// Arriving within 32 units of the destination releases it with its reward
						// and sound.
						if (Vector3.Distance(ParticlePool[i].Position, ParticlePool[i].vData1 ) <= 32) {
							ReleaseParticle(ParticlePool[i]);
						} else {
							ParticlePool[i].Position += ParticlePool[i].Velocity * Time.deltaTime;
							
							// Drag of 40 units per second squared against the motion, then a pull
							// of fData2 toward vData1. Example: speed 100 with no pull drops to
							// about 60 after one second.
							ParticlePool[i].Velocity -= ParticlePool[i].Velocity.normalized * 40 * Time.deltaTime;
							
							ParticlePool[i].Velocity += (ParticlePool[i].vData1 - ParticlePool[i].Position).normalized * ParticlePool[i].fData2 * Time.deltaTime;
						}
						
						
					}

					// Handles updates for the particle type "gore".
					else if (ParticlePool[i].Type == ParticleType.Gore) {
						
						
						// Until landing it moves like a graviton but has no arrival check.
						if (ParticlePool[i].bData1 != true) {
							ParticlePool[i].Position += ParticlePool[i].Velocity * Time.deltaTime;
							
							ParticlePool[i].Velocity -= ParticlePool[i].Velocity.normalized * 40 * Time.deltaTime;
							
							ParticlePool[i].Velocity += (ParticlePool[i].vData1 - ParticlePool[i].Position).normalized * ParticlePool[i].fData2 * Time.deltaTime;
							
							// Lands only while falling and at or below the ground height; it then
							// stops moving, shifts 500 in z and stretches 1.8 times wider.
							if (ParticlePool[i].Velocity.y <= 0) {
								
								if (ParticlePool[i].Position.y <= ParticlePool[i].fData1) {
									ParticlePool[i].bData1 = true;
									ParticlePool[i].Position += new Vector3(0,0,500);
									ParticlePool[i].xSprite.ppfScale = new Vector2(ParticlePool[i].xSprite.ppfScale.x * 1.8f, ParticlePool[i].xSprite.ppfScale.y);
								}
							}

						}
						// In the last second alpha follows the remaining life. Example: Lifespan 3
						// and Life 2.4 give alpha 0.6.
						if (ParticlePool[i].Lifespan - ParticlePool[i].Life <= 1) {
							ParticlePool[i].xSprite.color = new UnityEngine.Color(
								ParticlePool[i].xSprite.color.r,
								ParticlePool[i].xSprite.color.g,
								ParticlePool[i].xSprite.color.b,
								Mathf.Clamp(ParticlePool[i].Lifespan - ParticlePool[i].Life, 0, 1));
						}
						
						
					}
					
				}
			}
			
			
		}
		
				
	}
}
