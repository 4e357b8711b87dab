/*
 * Adds track-only fixed fields to MSConstant; MSTrack.Init fills them from server JSON.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class MSConstTrack : MSConstant
{
	public MSConstTrack()
	{
		
	}
	public MS.Difficulty Difficulty { get; set; }
	public int 			 Stamina	{ get; set; }
	public MS.CatalogGroup Group { get; set; }
}
