/*
 * Runs the match game's play loop. Main polls clicks each frame, raycasts into the scene and sends
 * the first hit card to revealCardOne and the second to revealCardTwo, which compares names and
 * either removes the pair and adds score or turns both back. matchOne, matchTwo, hit and the two
 * shadow fields are shared by these coroutines. Main also counts the clock down and starts
 * gameLost or gameWon; Update then freezes time and waits for a click that reloads the scene.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class cardSelection : MonoBehaviour
{
	public RaycastHit hit;
	public GameObject particlePoof;
	public GameObject scrollAnimation;
	public AudioSource bgMusic;
	public AudioSource loseMusic;
	public AudioSource winMusic;
	public AudioSource matchSound;
	public AudioSource cardFlipUp;
	public AudioSource cardFlipDown;
	public GUIText timeGUI;
	public GUIText scoreGUI;
	public GUITexture winGUI;
	public GUITexture loseGUI;
	public GUITexture playAgainGUI;
	public GameObject matchOne;
	public GameObject matchTwo;
	private float lastRealtimeSinceStartup;
	private GameObject thisShadowPlaneOne;
	private GameObject thisShadowPlaneTwo;
	public object findShadowPlane;
	public GameObject bgPlane;
	public int cardsLeft;
	public int timeLeft;
	public int timeTotal;
	public int score;
	private float height;
	private float width;
	private bool gameOver;
	private bool resetGame;
	public GUISkin customSkin;

	public cardSelection() 
	{
		cardsLeft = 20;
		timeLeft = 100;
		timeTotal = 100;
	}

	public virtual void  Start () 
	{
		// Restores the time scale that Update sets to 0 at game end, since a reload through
		// Gameover starts here again.
		Time.timeScale = 1;
		lastRealtimeSinceStartup = Time.realtimeSinceStartup;
		height = Camera.main.orthographicSize * 2.0f;
		// Fits the background plane to the orthographic view: orthographicSize 5 on a 1280x720
		// screen gives height 10 and width 10 * 1280 / 720 ≈ 17.78.
		width = height * Screen.width / Screen.height;
		bgMusic.Play();
		bgPlane.transform.localScale = new Vector3(width, height, 7.49837f);
		Rect loseInset = loseGUI.pixelInset;
		loseInset.x = Screen.width / 1.7f;
		loseGUI.pixelInset = loseInset;
		loseInset = loseGUI.pixelInset;
		loseInset.y = Screen.height / 1.7f;
		loseGUI.pixelInset = loseInset;
		// Score and time labels are placed by screen fraction only above 320 pixels wide; narrower
		// screens keep their existing offsets.
		if( Screen.width > 320 )
		{
			Vector2 scoreOffset = scoreGUI.pixelOffset;
			scoreOffset.x = Screen.width / 1.17f;
			scoreGUI.pixelOffset = scoreOffset;
			scoreOffset = scoreGUI.pixelOffset;
			scoreOffset.y = Screen.height / 1.09f;
			scoreGUI.pixelOffset = scoreOffset;
			Vector2 timeOffset = timeGUI.pixelOffset;
			timeOffset.x = Screen.width / 3.5f;
			timeGUI.pixelOffset = timeOffset;
			timeOffset = timeGUI.pixelOffset;
			timeOffset.y = Screen.height / 1.09f;
			timeGUI.pixelOffset = timeOffset;
			scoreGUI.material.color = new Color(0.8901f, 0.4274f, 0.2392f);
			timeGUI.material.color = new Color(0.4941f, 0.7607f, 0.1137f);
		}
	}

	public virtual int time () 
	{
		// Counts down from timeTotal by seconds since the scene loaded, truncated toward zero: 100
		// - 37.8 = 62.2 gives 62.
		timeLeft = ((int)(timeTotal - Time.timeSinceLevelLoad));
		timeGUI.text = (string.Empty + timeLeft);
		return timeLeft;
	}

	public virtual IEnumerator revealCardOne () 
	{
		matchOne = hit.transform.gameObject;
		findShadowPlane = matchOne.transform.parent.gameObject.GetComponentsInChildren(typeof(Transform)) ;
		foreach( Transform shadowPlane in (IEnumerable)findShadowPlane )
		{
			// Unity names an instantiated copy of an object called shadowPlane shadowPlane(Clone);
			// the last such transform under the card's parent is kept.
			if( shadowPlane.gameObject.name == "shadowPlane(Clone)" )
			{
				thisShadowPlaneOne = shadowPlane.gameObject;
			}
		}
		matchOne.animation.Play("reveal");
		cardFlipUp.Play();
		yield return new WaitForSeconds(0.2f);
		thisShadowPlaneOne.renderer.enabled = false;
		yield return new WaitForSeconds(matchOne.animation["reveal"].length);
	}

	public virtual IEnumerator revealCardTwo () 
	{
		matchTwo = hit.transform.gameObject;
		findShadowPlane = matchTwo.transform.parent.gameObject.GetComponentsInChildren(typeof(Transform)) ;
		foreach( Transform shadowPlane in (IEnumerable)findShadowPlane )
		{
			if( shadowPlane.gameObject.name == "shadowPlane(Clone)" )
			{
				thisShadowPlaneTwo = shadowPlane.gameObject;
			}
		}
		matchTwo.animation.Play("reveal");
		cardFlipUp.Play();
		yield return new WaitForSeconds(0.2f);
		thisShadowPlaneTwo.renderer.enabled = false;
		// Clicking the first card again ends here with matchOne still set, so the next click is
		// again treated as the second pick.
		if( matchOne == matchTwo ) yield break;
		matchTwo.animation.Play("reveal");
		yield return new WaitForSeconds(0.2f);
		thisShadowPlaneTwo.renderer.enabled = false;
		yield return new WaitForSeconds(hit.transform.gameObject.animation.clip.length);
		// Cards pair up by GameObject name, so the two clones of one card match.
		if( matchOne.name == matchTwo.name )
		{
			yield return new WaitForSeconds(0.5f);
			Destroy(matchOne);
			Destroy(matchTwo);
			cardsLeft -= 2;
			// This equals timeLeft, so a match made with 63 seconds left adds 63.
			score += timeTotal - (timeTotal - timeLeft);
			scoreGUI.text = (string.Empty + score);
			// Destroy is deferred to the end of the frame, so the destroyed cards' positions can
			// still be read here.
			GameObject poofOne = (GameObject)(Instantiate(particlePoof, matchOne.transform.position, Quaternion.identity));
			GameObject poofTwo = (GameObject)(Instantiate(particlePoof, matchTwo.transform.position, Quaternion.identity));
			matchSound.Play();
			Destroy(poofOne, 3.5f);
			Destroy(poofTwo, 3.5f);
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
			matchOne.animation.Play("hide");
			matchTwo.animation.Play("hide");
			cardFlipDown.Play();
			yield return new WaitForSeconds(matchTwo.animation["hide"].length / 1.20f);
			thisShadowPlaneOne.renderer.enabled = true;
			thisShadowPlaneTwo.renderer.enabled = true;
		}
		// Clearing both picks makes Main's next click start a new first pick.
		matchOne = null;
		matchTwo = null;
	}

	public virtual IEnumerator gameWon () 
	{
		winGUI.gameObject.SetActive(true);
		matchSound.pitch = 0.5f;
		matchSound.Play();
		winMusic.Play();
		yield return new WaitForSeconds(3);
		Destroy(this);
	}

	public virtual IEnumerator gameLost () 
	{
		loseGUI.gameObject.SetActive(true);
		loseMusic.Play();
		yield return new WaitForSeconds(3);
		Destroy(this);
	}

	public virtual void  playAgain () 
	{
		Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
		if( Input.GetMouseButtonDown(0) && Physics.Raycast(r, out  hit, 100) )
		{
			Gameover();
		}
	}

	public virtual IEnumerator Main () 
	{
		while( true )
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if( Input.GetMouseButtonDown(0) && Physics.Raycast(ray, out  hit, 100) )
			{
				// The first reveal runs without waiting, so Main keeps polling; the second is
				// awaited so no further click is taken while the pair is compared.
				if( !matchOne )
				{
					StartCoroutine(revealCardOne());
				}
				else
				{
					yield return StartCoroutine(revealCardTwo());
					// cardsLeft starts at 20 and drops by 2 per match, reaching 0 after ten
					// matches.
					if( cardsLeft == 0 ) yield return StartCoroutine(gameWon());
				}
			}
			time();
			// Tested with <= 0, as the clock can pass zero while Main waits on a compare.
			if( timeLeft <= 0 )
			{
				yield return StartCoroutine(gameLost());
				break;
			}
			yield return null;
		}
	}

	public virtual void  Update () 
	{
		// Runs every frame once the game has ended; with timeScale 0 the scaled clock stops, and
		// the click reload in playAgain is the way back into play.
		if( timeLeft <= 0 || cardsLeft == 0 )
		{
			bgMusic.Stop();
			scrollAnimation.SetActive(true);
			Time.timeScale = 0;
			playAgain();
		}
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ) if( Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu) ) Application.Quit();
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ) if( Input.GetKey(KeyCode.Menu) ) Application.Quit();
		appIdle();
	}

	public virtual void  Gameover () 
	{
		gameOver = true;
		Destroy(loseGUI);
		Destroy(winGUI);
		Application.LoadLevel("__Match Game");
	}

	/// <summary>
	/// Resets the clock and score only when the scene with build index 0 loads.
	/// </summary>
	public virtual void  OnLevelWasLoaded ( int level ) 
	{
		if( level == 0 )
		{
			timeLeft = 100;
			timeTotal = 100;
			score = 0;
		}
	}

	public virtual void  appIdle () 
	{
		// Quits 480 s after Start in one scene load. Time.realtimeSinceStartup ignores timeScale, so
		// this clock runs on while the game is frozen at its end.
		if( Time.realtimeSinceStartup - lastRealtimeSinceStartup >= 480 )
		{
			Debug.Log("app quit");
			Application.Quit();
		}
	}
}
