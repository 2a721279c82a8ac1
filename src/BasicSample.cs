/*
 * Feeds the inspector-set helpText and statusText into the SampleBase help and status display.
 */
using UnityEngine;
 
public class BasicSample : SampleBase {
	
	public string helpText = "Help text here";
	public string statusText = string.Empty;
	
	protected override string GetHelpText()
	{
		return helpText;
	}
	
	protected override void Start()
	{
		// Base setup runs before the status text is written.
		base.Start();
		
		UI.StatusText = statusText;
	}
}
