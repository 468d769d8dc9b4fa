using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Destroys its object Duration seconds after it was added.
	/// </summary>
	public class Temporary : MonoBehaviour
	{
		public float Duration;

		/// <summary>
		/// The object goes Life seconds after Delay.
		/// </summary>
		public static void Add(GameObject Object, float Life, float Delay)
		{
			Object.AddComponent<Temporary>().Duration = Life + Delay;
		}

		void Update()
		{
			this.Duration -= Time.deltaTime;
			if (this.Duration <= 0f)
			{
				Object.Destroy(this.gameObject);
			}
		}
	}
}
