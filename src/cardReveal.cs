/*
 * Previews a card when play starts: it finds the shadow plane that shares the card's parent, plays
 * reveal, hides the shadow while the face shows, then plays hide, restores the shadow and removes
 * this component.
 */
using System;
using System.Collections;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class cardReveal : MonoBehaviour
{
	private GameObject thisShadowPlane;

	public cardReveal() 
	{
	}

	public virtual IEnumerator Start () 
	{
		Array findShadowPlane = (Array)(System.Array)transform.parent.gameObject.GetComponentsInChildren(typeof(Transform)) ;
		for( int i = 0; i < findShadowPlane.Count; i++ )
		{
			// GetComponentsInChildren includes the parent and all its descendants; if several
			// match, the last one wins.
			if( ((findShadowPlane[i] as Transform)).gameObject.name.Equals("shadowPlane(Clone)") ) thisShadowPlane = ((findShadowPlane[i] as Transform)).gameObject;
		}
		yield return StartCoroutine("reveal");
		Destroy(this);
	}

	public virtual IEnumerator reveal () 
	{
		yield return new WaitForSeconds(1);
		animation.Play("reveal");
		yield return new WaitForSeconds(0.2f);
		thisShadowPlane.renderer.enabled = false;
		yield return new WaitForSeconds(animation["reveal"].length);
		yield return new WaitForSeconds(1.50f);
		animation.Play("hide");
		yield return new WaitForSeconds(animation["hide"].length / 1.20f);
		thisShadowPlane.renderer.enabled = true;
	}

	public virtual void  Main () {}
}
