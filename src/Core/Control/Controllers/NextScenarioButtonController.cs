/*
 * Stores a single editable scenario ID that defaults to 1.
 */
using UnityEngine;

namespace Core.Control.Controllers
{
	public class NextScenarioButtonController : MonoBehaviour
	{
		public int NextScenarioID = 1;
	}
}
