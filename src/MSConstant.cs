/*
 * Plain bag of fixed item data plus the raw server JSON. MSCard.Init(MSCard) and
 * MSTrack.Init(MSTrack) share one instance by reference, so a setter affects every holder.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class MSConstant 
{
	public MSConstant()
	{

	}
	
	public JToken JSON { get; set; }
	
	public string Name { get; set; }
	
	public string UID { get; set; }
	
	public string ImageURL { get; set; }
	
	public string ThumbURL { get; set; }
	
	public int Grade { get; set; }

	public string Descript { get; set; }

	public int Order { get; set; }

	public bool IsCollect { get; set; }
}
