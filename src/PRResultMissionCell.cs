/*
 * dTableViewCell subclass that overrides onClick and exposes SetCell taking a row index.
 */
using UnityEngine;
using UnityEngine.UI;


public class PRResultMissionCell : dTableViewCell {

	
	public PRResultMissionCell()
	{
	}
		
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	public void SetCell( int index ){
		
	}
	
	public override void onClick()
	{
		
	}
}
