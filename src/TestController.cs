/*
 * Component holding a reference to a UI Text named Letters.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestController : MonoBehaviour
{
	public Text Letters;
	
	public void GetWordCount()
	{
		
	}
}
