/*
 * Menu entry whose action quits the running application without deactivating itself.
 */
using UnityEngine;

public class ExitMenuItem : MenuItem
{
	
	public override void PerformAction ()
	{
		Application.Quit();
	}
}
