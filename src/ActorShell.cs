using UnityEngine;

namespace QualeVel
{
	/// <summary>
	/// Stands for actor A wherever its shell object is put, usually as a bone of another skeleton:
	/// A is kept at the shell's position and goes when the shell goes.
	/// </summary>
	public class ActorShell : MonoBehaviour
	{
		public Actor A;

		void Update()
		{
			if (this.A != null && !this.A.bDestroyed)
			{
				this.A.WorldPosition = this.transform.position;
			}
		}

		void OnDestroy()
		{
			if (this.A != null && !this.A.bDestroyed)
			{
				this.A.Destroy();
			}
		}
	}
}
