/*
 * Animates a bone's GameObject for Life seconds and then gets rid of it. Awake picks a random
 * launch direction and spin speed. The first Update records the starting life and shifts the bone
 * and its children. Each frame then either spins and shrinks the bone in place ("Doorway") or
 * throws it along a falling arc while it shrinks and spins. When Life reaches zero, a Spriter bone
 * is released and only this component is destroyed, while any other bone destroys itself through
 * Bone.Destroy.
 */
using System;
using UnityEngine;

namespace QualeVel
{
    public class Murderboat : MonoBehaviour
    {
        private Bone _B;

        public Bone B
        {
            get
            {
                return _B;
            }

            set
            {
                _B = value;

                // The flag is only ever raised here; assigning a non-Spriter bone later leaves it
                // unchanged.
                if (_B is SpriterAnimationBone)
                {
                    bSpriter = true;
                }
            }
        }

        public bool bSpriter;

        public float Rotspeed = 1f;

        /// <summary>
        /// Seconds left; Update subtracts Time.deltaTime each frame.
        /// </summary>
        public float Life = 1f;
        /// <summary>
        /// Zero marks "not started"; the first Update copies Life into it, so Life must be set
        /// before then.
        /// </summary>
        public float InitialLife;
        public Vector3 Direction;

        public void Awake()
        {
            // Horizontal speed and upward speed are drawn from these bounds by Rules.Random, so
            // the arc in Update always starts rising.
            Direction = new Vector3(Rules.Random(-590, 590), Rules.Random(590, 620), 0);
            Rotspeed = Rules.Random(1330, 1390);
        }

        public Vector3 RotateVector = new Vector3();

        public String Murderstyle = "Typical";

        public void Update()
        {            
            if (InitialLife == 0)
            {
                InitialLife = Life;

                B.BoneObject.transform.position += new Vector3(0, 24, 0);

                foreach (Transform V in B.BoneObject.transform)
                {
                    V.transform.localPosition += new Vector3(0, -32, 0);
                }

                if (Murderstyle == "Doorway")
                {
                    // Halves the spin more than twice over, e.g. 1360 becomes 544.
                    Rotspeed = Rotspeed / 2.5f;
                }
            }

            Life -= Time.deltaTime;

            if (Murderstyle == "Doorway")
            {
                // The spin ramps up as life runs out: with Life at half of InitialLife, it turns
                // at half of Rotspeed; at the start it barely turns.
                B.BoneObject.transform.Rotate(new Vector3(0, 0, 1), Rotspeed * (1f - (Life / InitialLife)) * Time.deltaTime, Space.Self);
                            
                if (InitialLife != 0)
                {
                    // Scale equals the fraction of life left, e.g. 0.25 of InitialLife gives a
                    // quarter-size bone.
                    B.BoneObject.transform.localScale = new Vector3(Life / InitialLife, Life / InitialLife, 1);
                }
            }
            else
            {
                // Constant downward acceleration of 1200 per second squared; a start speed of 600
                // upward peaks after 0.5 seconds.
                Direction += new Vector3(0, -1200 * Time.deltaTime, 0);
                B.BoneObject.transform.position += Direction * Time.deltaTime;

                if (InitialLife != 0)
                {
                    // Shrinks by 1/InitialLife per second, so a bone starting at scale 1 reaches 0
                    // as Life does (InitialLife 2 loses 0.5 per second).
                    B.BoneObject.transform.localScale -= new Vector3(1f / InitialLife * Time.deltaTime, 1f / InitialLife * Time.deltaTime, 0);
                }
            }

            if (Life <= 0)
            {
                B.BoneObject.transform.rotation = Quaternion.identity;

                if (B is SpriterAnimationBone)
                {
                    (B as SpriterAnimationBone).Release();
                    // Removes only this component; the released bone's GameObject stays.
                    Destroy(this);
                }
                else
                {
                    B.Destroy();
                }
            }
            else
            {
                if (bSpriter && InitialLife != 0)
                {
                    // Alpha follows the remaining fraction, clamped so it stays within 0 to 1.
                    var c = (B as SpriterAnimationBone).ColorRemap;
                    (B as SpriterAnimationBone).ColorRemap = new Color(c.r, c.g, c.b, Mathf.Clamp( Life / InitialLife, 0f, 1f));
                }

				// Rotate Bone

				B.BoneObject.transform.Rotate ( new Vector3 (0, 0, Rotspeed * Time.deltaTime), Space.Self);

				
				if (bSpriter)
                {                    
                    (B as SpriterAnimationBone).UpdateColor();
                }
            }
           

        }
    }
}
