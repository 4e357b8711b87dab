// Stands in for VacuumShaders' Curved World global controller: holds the road's bend size.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	public class CurvedWorld_GlobalController : MonoBehaviour
	{
		public float _V_CW_Y_Bend_Size_GLOBAL;
	}
}
