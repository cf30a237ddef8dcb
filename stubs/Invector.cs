// Stand-in for the Invector player controller: only the player's motor, with its health.
using UnityEngine;

namespace Invector
{
	public class vThirdPersonMotor : MonoBehaviour
	{
		public float currentHealth = 100;
	}
}
