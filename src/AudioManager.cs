/*
 * Holds the scene's sound sources as named children and one randomly chosen background track.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	
	public static AudioManager Instance = null;
	public GameObject[] BGs;
	public AudioSource currtBG;
	
	void Awake()
	{
		Instance = this;
		if(BGs.Length>0)
		{
			// The integer Random.Range excludes its upper bound, so with 3 entries the index is 0,
			// 1 or 2.
			int rndNum = Random.Range(0,BGs.Length);
			BGs[rndNum].SetActiveRecursively(true);
			currtBG=BGs[rndNum].GetComponent<AudioSource>();
			
		}
	}
	
	public void PlaySound(string name)
	{
		AudioSource SoundFile = transform.FindChild(name).GetComponent<AudioSource>();
		// Sources switched off through their active flag are skipped, which is how the effects
		// toggle silences them.
		if(SoundFile.active)
		{
			SoundFile.Play();
		}
	}
	
	public void StopSound(string name)
	{
		AudioSource SoundFile = transform.FindChild(name).GetComponent<AudioSource>();
		if(SoundFile.active)
		{
			SoundFile.Stop();
		}
	}
	
	public AudioSource GetSound(string name)
	{
		AudioSource SoundFile = transform.FindChild(name).GetComponent<AudioSource>();
		return SoundFile;
	}
}
