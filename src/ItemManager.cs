/*
 * Holds the inspector-set item templates and decor pools, and hands out random items.
 * AddRandomItem reads and updates session data through the shared SurvivalControl, which is
 * fetched lazily and cached. The decor getters only pick from their arrays.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

[System.Serializable]
public class ItemManager {

	//local data:
	[SerializeField]
	private int _manyItemsValue = 15;
	[SerializeField]
	private int _someItemsValue = 8;

	//data
	[SerializeField] private Item [] _itemTemplates;
	
	[SerializeField] private GameObject [] _foodDecor;
	[SerializeField] private GameObject [] _waterDecor;
	[SerializeField] private GameObject [] _shelterDecor;

	private SurvivalControl _survivalControl = null;

	/// <summary>
	/// Fetched on first use and cached; the onDestroy handler clears the cache so the next access
	/// fetches the controller again.
	/// </summary>
	private SurvivalControl SurvivalControl 
	{
		get 
		{
			if( !_survivalControl )
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();
				if( _survivalControl )
				{
					_survivalControl.onDestroy += delegate() 
					{
						_survivalControl = null;
					};
				}
			}
			return _survivalControl;
		}	
	}
	
	/// <summary>
	/// Starts at a random template and walks forward, wrapping at the end, to the first one the
	/// session data does not report as available. If the walk returns to the start, every template
	/// is taken and null is returned. A found item is marked available with count 1 and, when
	/// signalAdd is set, passed to the event manager.
	/// </summary>
	public Item AddRandomItem( bool signalAdd=false, bool testExplorer=false )
	{
		GameSessionData data = SurvivalControl.Data;
		EventManager eventManager = SurvivalControl.TheEventManager;

		Item [] items = Templates;
		int startIndex = UnityEngine.Random.Range(0, items.Length );
		int index = startIndex;
		Item item = items[ index ];
		while(data.IsAvailable(item.SurvivalName, testExplorer))
		{
			index++;
			if( index >= items.Length )
			{
				index = 0;
			}
			if( startIndex == index )
			{
				item = null;
				break;
			}
			else
			{
				item = items[index];
			}
		}
		
		if(item!=null)
		{
			data.AddAvailableItem( item.SurvivalName, 1 );
			
			if(signalAdd)
			{
				eventManager.AddAddedItem(item);
			}
		}
		return item;
	}
	
	public GameObject GetRandomFoodDecor()
	{
		if(_foodDecor!=null && _foodDecor.Length>0)
		{
			return _foodDecor[UnityEngine.Random.Range(0, _foodDecor.Length)];
		}
		return null;
	}
	public GameObject GetRandomWaterDecor()
	{
		if(_waterDecor!=null && _waterDecor.Length>0)
		{
			return _waterDecor[UnityEngine.Random.Range(0, _waterDecor.Length)];
		}
		return null;
	}
	
	/// <summary>
	/// Linear search by SurvivalName where the first match wins; null when nothing matches or no
	/// templates are set.
	/// </summary>
	public Item GetItemTemplate( string name )
	{
		if( _itemTemplates != null )
		{
			for( int i = 0; i < _itemTemplates.Length; i++ )
			{
				if( _itemTemplates[i].SurvivalName == name )
					return _itemTemplates[i];
			}
		}
		
		return null;
	}
	
	#region properties
	
	public int ManyItemsValue { get { return _manyItemsValue; } }
	public int SomeItemsValue { get { return _someItemsValue; } }
	
	public Item [] Templates
	{
		get { return _itemTemplates; }
	}
	
	#endregion
	
}
