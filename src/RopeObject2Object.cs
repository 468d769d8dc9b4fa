/*
 * Draws a four-point line from a point, or from a followed GameObject when GO1 is set, to an
 * actor's position raised by 16 units. The line is refreshed each frame and destroyed once Life
 * runs out after one second. P2 must be set before the first Update because every frame reads it.
 */
using System;
using UnityEngine;

namespace QualeVel
{
    class RopeObject2Object : MonoBehaviour
    {
        public LineRenderer R;
        public Vector3 P1;
        public Actor P2;
        public GameObject GO1;
        public float Life = 1.0f;
        public Color C = new Color(0.95f, 0.95f, 1.0f);
        public Color C2 = new Color(0.95f, 0.95f, 1.0f);

        /// <summary>
        /// Awake runs inside AddComponent, before callers can set fields, so colours and full alpha
        /// come from the field initialisers and are not updated as Life falls.
        /// </summary>
        public void Awake()
        {
            Debug.Log("Lightning Awake");
            R = gameObject.AddComponent<LineRenderer>();
            R.material = Resources.Load("RopeMaterial") as Material;
            R.SetWidth(4, 4);
            R.SetColors(new Color(C.r, C.g, C.b, Life), new Color(C2.r, C2.g, C2.b, Life));
            R.SetVertexCount(4);
        }

        public void Update()
        {
            Life -= Time.deltaTime;
            if (Life <= 0)
            {
                Destroy(gameObject);
            }
            else
            {
                if (GO1 != null)
                {
                    P1 = GO1.transform.position + new Vector3(0, 0, 0);
                }
                R.SetPosition(0, P1);
                R.SetPosition(1, Vector3.Lerp(P1, P2.WorldPosition + new Vector3(0, 16), 0.33f) + new Vector3(Rules.Random(0, 0), Rules.Random(0, 0), 0));
                R.SetPosition(2, Vector3.Lerp(P1, P2.WorldPosition + new Vector3(0, 16), 0.66f) + new Vector3(Rules.Random(0, 0), Rules.Random(0, 0), 0));
                R.SetPosition(3, P2.WorldPosition + new Vector3(0, 16));
            }
        }
    }
}
