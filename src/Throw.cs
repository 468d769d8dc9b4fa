/*
 * Animates a thrown sprite toward an actor, or toward a cell when no actor is set, in three timed
 * stages. There is a 0.15 second flight, a 0.25 second hold and a 0.25 second fade, after which
 * the object is destroyed. Each frame recomputes the target and an approach side that sets an
 * offset and a rotation.
 */
using UnityEngine;

namespace QualeVel
{
    class Throw : MonoBehaviour
    {
        public int Stage = 0;
        public float Life = 0.15f;
        public float CurrentLife = 0;
        public Vector3 P1;
        public Vector3 LastP2;
        public Actor P2;
        public Cell C2;

        public void Update()
        {
            CurrentLife += Time.deltaTime;
            if ((CurrentLife - Life) > 0)
            {
                Stage++;
                CurrentLife = 0;
                if (Stage == 1)
                {
                    Life = 0.25f;
                }
                if (Stage == 2)
                {
                    iTween.FadeTo(gameObject, 0, 0.25f);
                    Life = 0.25f;
                }
            }
            if (Stage > 2)
            {
                Destroy(gameObject);
                return;
            }
            

            // A live actor target is tracked each frame, and once it dies LastP2 keeps its last
            // position; with no actor, C2 must be set.
            if (P2 != null && !P2.Dead)
            {
                LastP2 = P2.WorldPosition + new Vector3(0, 0, -500);
            }
            if (P2 == null)
            {
                LastP2 = C2.Center + new Vector3(0, 0, -500);
            }
            Vector3 Pos = new Vector3(0, 0, 0);
            // The side is picked from x first and only falls to y when x is equal. A thrower right
            // of the target gets offset (64, 16) and a 90 degree turn.
            if (P1.x > LastP2.x)
            {
                Pos = new Vector3(64, 16, 0);
                gameObject.transform.rotation = Quaternion.Euler(0, 0, 90);
            }
            else if (P1.x < LastP2.x)
            {
                Pos = new Vector3(-64, 16, 0);
                gameObject.transform.rotation = Quaternion.Euler(0, 0, 270);
            }
            else if (P1.y > LastP2.y)
            {
                Pos = new Vector3(0, 64, 0);
                gameObject.transform.rotation = Quaternion.Euler(0, 0, 180);
            }
            else
            {
                Pos = new Vector3(0, -64, 0);
                gameObject.transform.rotation = Quaternion.identity;
            }
            if (Stage == 0)
            {
                gameObject.transform.position = Vector3.Lerp(P1 + Pos, LastP2 + Pos, CurrentLife / Life);
            }
            else
            {
                // Vector3.Lerp clamps t to 1, so after the flight the sprite sits on the target
                // point.
                gameObject.transform.position = Vector3.Lerp(P1 + Pos, LastP2 + Pos, 100);
            }
        }
    }
}
