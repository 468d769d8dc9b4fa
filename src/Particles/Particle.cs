/*
 * Holds the state of one pooled particle: the sprite object it moves, its type and lifetime, and
 * data slots whose meaning depends on Type, filled by ParticleManager's Add methods and read in
 * its per-frame update.
 */
using System;
using UnityEngine;

namespace QualeVel.Particles {
    public class Particle {
        public GameObject Sprite;
        public exSprite xSprite;
        public ParticleType Type;

        public Vector3 Velocity = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Reads and writes the sprite's transform directly, so no separate position is stored.
        /// </summary>
        public Vector3 Position {
            get {
                return Sprite.transform.position;
            }
            set {
                Sprite.transform.position = value;
            }
        }

				public Vector3 vData1 = new Vector3(0f,0f,0f);
                public Vector3 vData2 = new Vector3(0f, 0f, 0f);
                public Vector3 vData3 = new Vector3(0f, 0f, 0f);

				public bool bAlive;
				
				public string TypeID;

        public float Lifespan;
        public float Life;

				public bool bData1;
				public float fData1;
				public float fData2;

				public string DeathSound;

				public string sData1;

				public object[] Targets;

    }
}
