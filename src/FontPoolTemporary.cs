using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// A pooled text that stays at Offset from actor A until its Life runs out, then goes back to
	/// TemporaryFontPool.
	/// </summary>
	public class FontPoolTemporary : MonoBehaviour
	{
		public Actor A;

		public Vector3 Offset;

		public float Life;

		void Update()
		{
			if (this.A != null && !this.A.bDestroyed)
			{
				this.transform.position = this.A.WorldPosition + this.Offset;
			}
			this.Life -= Time.deltaTime;
			if (this.Life <= 0f)
			{
				this.A = null;
				this.gameObject.SetActive(false);
			}
		}
	}
}
