/*
 * Deals a memory-game board on Start: it shuffles every object tagged Cards, then shuffles a fixed
 * grid of 20 positions and places two clones of each of the first ten shuffled cards on it. Each
 * slot gets a card clone and a shadow clone, both parented to a parent clone so they move
 * together. usedCardLocation serves as the swap temporary for both shuffles.
 */
using System;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class cardGenerator : MonoBehaviour
{
	/// <summary>
	/// Grid of 4 columns one unit apart by 5 rows 1.1 units apart along -z, reordered at random in
	/// Start.
	/// </summary>
	public Array cardLocations;
	public GameObject allCards;
	public GameObject parentObject;
	public GameObject shadowPlane;
	public object usedCardLocation;
	public Array uniqueCard;

	public cardGenerator() 
	{
		cardLocations = new Array(new object[]{new Vector3(-1.5f, 0, 0), new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(1.5f, 0, 0), new Vector3(-1.5f, 0, -1.1f), new Vector3(-0.5f, 0, -1.1f), new Vector3(0.5f, 0, -1.1f), new Vector3(1.5f, 0, -1.1f), new Vector3(-1.5f, 0, -2.2f), new Vector3(-0.5f, 0, -2.2f), new Vector3(0.5f, 0, -2.2f), new Vector3(1.5f, 0, -2.2f), new Vector3(-1.5f, 0, -3.3f), new Vector3(-0.5f, 0, -3.3f), new Vector3(0.5f, 0, -3.3f), new Vector3(1.5f, 0, -3.3f), new Vector3(-1.5f, 0, -4.4f), new Vector3(-0.5f, 0, -4.4f), new Vector3(0.5f, 0, -4.4f), new Vector3(1.5f, 0, -4.4f)}) ;
		uniqueCard = new Array() ;
	}

	public virtual void  Start () 
	{
		uniqueCard = (Array)(System.Array)GameObject.FindGameObjectsWithTag("Cards") ;
		for( int x = 0; x < uniqueCard.length; x++ )
		{
			// Range with int arguments excludes the upper bound, so y lies in x..length-1 and
			// every ordering is equally likely.
			int y = UnityEngine.Random.Range(x, uniqueCard.length) ;
			usedCardLocation = uniqueCard[x] ;
			uniqueCard[x] = uniqueCard[y] ;
			uniqueCard[y] = usedCardLocation ;
		}
		for( int locationIndex = 0; locationIndex < cardLocations.length; locationIndex++ )
		{
			// After this swap slot locationIndex holds its final shuffled position, so reading it
			// below in the same pass is already random.
			int swapIndex = UnityEngine.Random.Range(locationIndex, cardLocations.length) ;
			usedCardLocation = cardLocations[locationIndex] ;
			cardLocations[locationIndex] = cardLocations[swapIndex] ;
			cardLocations[swapIndex] = usedCardLocation ;
			// Integer division pairs slots: locations 0 and 1 get card 0, 2 and 3 get card 1, up
			// to 18 and 19 with card 9.
			object cardTemplate = uniqueCard[locationIndex / 2];
			object cardClone = Instantiate(((UnityEngine.Object)cardTemplate), new Vector3(0, 0, 0), Quaternion.identity);
			GameObject card = (GameObject)cardClone;
			GameObject shadow = ((GameObject)Instantiate(shadowPlane, new Vector3(0, -0.05f, 0), Quaternion.identity));
			GameObject cardParent = ((GameObject)Instantiate(parentObject, new Vector3(0, 0, 0), Quaternion.identity));
			card.transform.parent = cardParent.transform;
			shadow.transform.parent = cardParent.transform;
			// The parent is moved only after both children are attached, so card and shadow land
			// together at the location.
			cardParent.transform.position = (Vector3)cardLocations[locationIndex];
		}
		Destroy(allCards, 0.1f);
	}

	public virtual void  Main () {}
}
