/*
 * World selection screen that fills its scroll view with one world item prefab for each world that
 * LevelManager reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectWorldController : BaseController
{
	
	[SerializeField]
	ScrollRect scrollRect;
	[SerializeField]
	GameObject worldItemPrefab;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < LevelManager.instance.GetTotalWorldCount(); i++)
		{
			Instantiate(worldItemPrefab, scrollRect.content);	
		}
	}
}
