/*
 * Tracks fractional food and water stock plus a consumption planned for the coming turn, and
 * mirrors the stock onto scene slot objects. PlanConsumption only reserves amounts; Consume then
 * draws the plan through ConsumeSupplies, records statistics, may show decor, clears the plan and
 * applies a pending medkit. Each stock change through these methods ends in ShowAvailableFood or
 * ShowAvailableWater, which keep _shownFood and _shownWater in step with visible slots via
 * AssignSlot and ShowRation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[System.Serializable]
public class RationManager : ISaveable {

	//local data:
	[SerializeField]
	private int _foodGroupCapacity = 1;
	[SerializeField]
	private int _waterGroupCapacity = 1;
	/// <summary>
	/// Per-person share of one unit; 3/12 gives 0.25, so four people use one whole unit.
	/// </summary>
	[SerializeField]
	private float _foodPerPerson = 3.0f / 12.0f;
    [SerializeField]
    private float _waterPerPerson = 3.0f / 12.0f;
	[SerializeField]
	private int _lowWaterValue = 4;
	[SerializeField]
	private int _lowFoodValue = 3;
    
    /// <summary>
    /// Percent chance compared with Random.Range(0, 100), so 20 shows decor on rolls 0 to 19.
    /// </summary>
    [SerializeField]
    private int _waterDecorShowChance = 20;
    [SerializeField]
    private int _foodDecorShowChance = 20;
    
	//Data:
	[SerializeField] private GameObject _specialFoodSlot;
	[SerializeField] private GameObject [] _foodSlots;
	[SerializeField] private GameObject _foodGroup;
	
	[SerializeField] private GameObject _specialWaterSlot;
	[SerializeField] private GameObject [] _waterSlots;
	[SerializeField] private GameObject _waterGroup;

	private float _food;
	private float _water;

    /// <summary>
    /// Running totals; Consume uses the food total to notice when it crosses a whole number.
    /// </summary>
    private float _totalFoodConsumed = 0;
    private float _totalWaterConsumed = 0;

	/// <summary>
	/// Slots currently visible, in display order; the group and special slots are never added here.
	/// </summary>
	private List<GameObject> _shownFood = new List<GameObject>();
	private List<GameObject> _shownWater = new List<GameObject>();

	private Character _medkitTarget;

	/// <summary>
	/// Amounts reserved by PlanConsumption and not yet drawn from stock; Consume resets both to
	/// zero.
	/// </summary>
	[SerializeField]
	private float _plannedFoodConsumption = 0;
	[SerializeField]
	private float _plannedWaterConsumption = 0;

	private SurvivalControl _survivalControl = null;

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
    /// Write order must match LoadGame exactly: four floats, then a count and the slot names for
    /// food, then the same for water.
    /// </summary>
    public void SaveGame (System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, FileStream file)
	{
        bf.Serialize (file, _food);
        bf.Serialize (file, _water);
        bf.Serialize (file, _totalFoodConsumed);
        bf.Serialize (file, _totalWaterConsumed);
        bf.Serialize (file, _shownFood.Count);
        for (int i = 0; i < _shownFood.Count; i++)
        {
            bf.Serialize (file, _shownFood[i].name);
        }
        bf.Serialize (file, _shownWater.Count);
        for (int i = 0; i < _shownWater.Count; i++)
        {
            bf.Serialize(file, _shownWater[i].name);
        }
	}
	
	/// <summary>
	/// Reads in SaveGame's order and resolves each slot by name with GameObject.Find; names with no
	/// matching active object are skipped, and found slots are appended to the shown lists.
	/// </summary>
	public void LoadGame (System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, FileStream file)
	{
        _food = (float)bf.Deserialize (file);
        _water = (float)bf.Deserialize (file);
        _totalFoodConsumed = (float)bf.Deserialize (file);
        _totalWaterConsumed = (float)bf.Deserialize (file);
        int foodElems = (int)bf.Deserialize(file);
        for (int i = 0; i < foodElems; i++)
        {
            string foodName = bf.Deserialize (file) as string;
            GameObject slot = GameObject.Find (foodName);
            if (slot != null)
                _shownFood.Add (slot);
        }
        int waterElems = (int)bf.Deserialize(file);
        for (int i = 0; i < waterElems; i++)
        {
            string waterName = bf.Deserialize (file) as string;
            GameObject slot = GameObject.Find (waterName);
            if (slot != null)
                _shownWater.Add (slot);
        }
	}
	
	public void ShowAvailableFood( )
	{
		float tempFood = _food;
		// Above capacity plus one, the group object stands for _foodGroupCapacity units and only
		// the rest goes to slots: capacity 1 and food 4.5 shows the group and leaves 3.5, while
		// food 2 hides the group and uses two slots.
		if(_food> _foodGroupCapacity+1)
		{
			SurvivalControl.ShowItem(_foodGroup, true );
			tempFood -= _foodGroupCapacity;
		}
		else
		{
			SurvivalControl.ShowItem(_foodGroup, false );
		}
		
		// An int counted up to a float shows ceil(tempFood) slots, reusing already shown ones
		// first: 3.5 shows four.
		for( int i = 0; i < tempFood; i++ )
		{
            GameObject forSlot = AssignSlot( _foodSlots, _shownFood, i<_shownFood.Count?_shownFood[i]:null ); 
            ShowRation( _foodSlots, _shownFood, true, forSlot );
		}
        // Then hides back down to the whole part, so 3.5 leaves three; going backwards keeps
        // indexes valid as ShowRation removes entries.
        for ( int i = _shownFood.Count - 1; i >= (int)tempFood; i--)
        {
            ShowRation (_foodSlots, _shownFood, false, _shownFood[i]);
        }
	
        // A fractional remainder shows the special slot instead, kept out of _shownFood.
        ShowRation( _foodSlots, _shownFood, !Mathf.Approximately(tempFood - Mathf.Floor(tempFood), 0), _specialFoodSlot, false );
	}
	
	/// <summary>
	/// Same steps as ShowAvailableFood, on the water fields.
	/// </summary>
	public void ShowAvailableWater()
	{
		float tempWater = _water;
		if(_water> _waterGroupCapacity+1)
		{
			SurvivalControl.ShowItem(_waterGroup, true );
			tempWater -= _waterGroupCapacity;
		}
		else
		{
			SurvivalControl.ShowItem(_waterGroup, false );
		}
		
		for( int i = 0; i < tempWater; i++ )
		{
            GameObject forSlot = AssignSlot( _waterSlots, _shownWater, i<_shownWater.Count?_shownWater[i]:null ); 
            ShowRation( _waterSlots, _shownWater, true, forSlot );
		}
        for ( int i = _shownWater.Count - 1; i >= (int)tempWater; i--)
        {
            ShowRation (_waterSlots, _shownWater, false, _shownWater[i]);
        }

        ShowRation( _waterSlots, _shownWater, !Mathf.Approximately(tempWater - Mathf.Floor(tempWater), 0), _specialWaterSlot, false );
	}
	
    /// <summary>
    /// A forced slot is returned as is; otherwise a random start is walked forward with wraparound
    /// to the first slot not in usedSlots, and null means all are used.
    /// </summary>
    GameObject AssignSlot( GameObject[] availableSlots, List<GameObject> usedSlots, GameObject forcedSlot )
    {
        GameObject resultSlot = null;
        if (forcedSlot == null)
        {
            int startIndex = UnityEngine.Random.Range (0, availableSlots.Length);
            int index = startIndex;
            while (usedSlots.Contains (availableSlots [index])) {
                index++;
                if (index >= availableSlots.Length)
                {
                    index = 0;
                }
                if (index == startIndex)
                {
                    return null;
                }
            }
            resultSlot = availableSlots [index];
        }
        else
        {
            resultSlot = forcedSlot;
        }
        return resultSlot;
    }
	
    /// <summary>
    /// Showing resolves a slot through AssignSlot and records it unless already present; hiding
    /// uses forcedSlot directly and removes it. With manipulateCollection false the list is
    /// untouched. Visibility goes through the slot's dfControl, and a null slot changes nothing.
    /// </summary>
    void ShowRation( GameObject[] slots, List<GameObject> shownItems, bool show, GameObject forcedSlot, bool manipulateCollection = true  )
    {
        GameObject tempResultSlot = null;
                
        if (show)
        {
            tempResultSlot = AssignSlot (slots, shownItems, forcedSlot);
            if (manipulateCollection && tempResultSlot != null && !shownItems.Contains (tempResultSlot))
            {
                shownItems.Add (tempResultSlot);
            }
        }
        else
        {
            tempResultSlot = forcedSlot;
            if (manipulateCollection)
            {
                shownItems.Remove (tempResultSlot);
            }
        }
        if (tempResultSlot != null)
        {
            tempResultSlot.GetComponent<dfControl>().IsVisible = show;
        }
    }
	
	/// <summary>
	/// Non-positive amounts are ignored; each positive one updates local stock, the session count
	/// and the slots.
	/// </summary>
	public void AddSupplies( int food, int water )
	{
		if(food>0)
		{
			_food+=food;
			SurvivalControl.Data.AddAvailableItem( "food", food );
			ShowAvailableFood();
		}
		if(water>0)
		{
			_water+=water;
			SurvivalControl.Data.AddAvailableItem( "water", water );
			ShowAvailableWater();
		}
	}
	
    /// <summary>
    /// Hides only slots in the shown lists, walking backwards because ShowRation removes each one.
    /// </summary>
    public void ResetRations(bool food, bool water)
    {
        if (food)
        {
            _food = 0;
            for(int i = _shownFood.Count - 1; i >= 0; i--)
            {
                ShowRation(_foodSlots, _shownFood, false, _shownFood[i]);
            }
        }
        if (water)
        {
            _water = 0;
            for(int i = _shownWater.Count - 1; i >= 0; i--)
            {
                ShowRation(_waterSlots, _shownWater, false, _shownWater[i]);
            }
        }
    }

	/// <summary>
	/// Statistics and totals are recorded with the planned amounts even when ConsumeSupplies
	/// refuses them.
	/// </summary>
	public bool Consume()
	{
        bool result = ConsumeSupplies(_plannedFoodConsumption, _plannedWaterConsumption); 
        GameSessionData.Instance.Conclusion.AddSoupConsumed(_plannedFoodConsumption);
        GameSessionData.Instance.Conclusion.AddWaterConsumed(_plannedWaterConsumption);
        Settings.Data.PlayerProfile.IncrementRecord("SoupConsumed", _plannedFoodConsumption, false);
        Settings.Data.PlayerProfile.IncrementRecord("WaterConsumed", _plannedWaterConsumption, false);

        float prevTotalFood = _totalFoodConsumed;
        _totalFoodConsumed += _plannedFoodConsumption;
        _totalWaterConsumed += _plannedWaterConsumption;
        // Food decor rolls only when the running total crosses a whole number: 0.75 planned on a
        // total of 0.5 gives 1.25, moving the floor from 0 to 1.
        if (!Mathf.Approximately(_plannedFoodConsumption, 0) && !Mathf.Approximately(Mathf.Floor(_totalFoodConsumed) - Mathf.Floor(prevTotalFood), 0))
        {
            int chance = UnityEngine.Random.Range (0, 100);
            if (chance < _foodDecorShowChance)
            {
                GameObject decor = SurvivalControl.TheItemManager.GetRandomFoodDecor();
                SurvivalControl.TheSurvivalGUI.ShowItem(decor, true);
            }
        }

        // Water decor rolls whenever any water was planned.
        if (_plannedWaterConsumption > 0)
        {
            int chance = UnityEngine.Random.Range (0, 100);
            if (chance < _waterDecorShowChance)
            {
                GameObject decor = SurvivalControl.TheItemManager.GetRandomWaterDecor();
                SurvivalControl.TheSurvivalGUI.ShowItem(decor, true);
            }
        }

        _plannedFoodConsumption = 0f;
        _plannedWaterConsumption = 0f;

        // A pending medkit target is healed and one first aid item used, whether or not
        // consumption succeeded.
        if (_medkitTarget != null)
        {

            _medkitTarget.Hurt = false;
            _medkitTarget.ChangeHealth (true);
            _medkitTarget = null;

            SurvivalControl.Data.UseAvailableItem ("firstaid", true);

        }

        return result;
	}
	
	/// <summary>
	/// plan true adds the per-person amounts for both supplies; false subtracts them to undo an
	/// earlier plan.
	/// </summary>
	public bool PlanConsumption( int people, bool plan )
	{
		float food = _foodPerPerson * people;
		float water = _waterPerPerson * people;

		return PlanConsumption( plan? food:-food, plan? water:-water );
	}
	
	/// <summary>
	/// Plans one supply and returns the amount reserved, or 0 when stock cannot cover it; 3 people
	/// at 0.25 returns 0.75.
	/// </summary>
	public float PlanConsumption( int people, bool isFood, bool plan )
	{
		float foodAmount = 0;
		float waterAmount = 0;
		if(isFood)
		{
			foodAmount = _foodPerPerson * people;
		}
		else
		{
			waterAmount = _waterPerPerson * people;
		}

		if( PlanConsumption( plan? foodAmount:-foodAmount, plan? waterAmount:-waterAmount ) )
		{
			return isFood? foodAmount:waterAmount;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Both new totals are checked against stock before either is stored, so a failure leaves the
	/// plan unchanged.
	/// </summary>
	public bool PlanConsumption( float food, float water )
	{
		float resultPlannedFood = _plannedFoodConsumption + food;
		if( _food - resultPlannedFood < 0 )
			return false;
		
		float resultPlannedWater = _plannedWaterConsumption + water;
		if( _water - resultPlannedWater < 0 )
			return false;
		
		_plannedFoodConsumption = resultPlannedFood;
		_plannedWaterConsumption = resultPlannedWater;
		
		return true;
	}
	
	/// <summary>
	/// Refuses the whole request if either amount exceeds stock. The session count drops once per
	/// started unit, so 0.25 makes one call and 1.5 makes two, while the float stock drops by the
	/// exact amount and is clamped to 0..100.
	/// </summary>
	public bool ConsumeSupplies(float food, float water)
	{

		if( food>_food || water>_water )
			return false;

		if( food>0 )
		{
            for (int i = 0; i < food; i++)
            {
                SurvivalControl.Data.UseAvailableItem("food", false);
            }
			_food-=food;
			_food = Mathf.Clamp(_food, 0, 100);
			ShowAvailableFood();
		}
		
		if(water>0)
		{
            for (int i = 0; i < water; i++)
            {
                SurvivalControl.Data.UseAvailableItem("water", false);
            }
			_water-=water;
			_water = Mathf.Clamp(_water, 0, 100);
			ShowAvailableWater();
		}
        return true;
	}
	
	#region properties
	
	public Character MedkitTarget
	{
		get { return _medkitTarget; }
		set { _medkitTarget = value; }
	}
	
	/// <summary>
	/// Setters change stock only; slots and session data are not refreshed.
	/// </summary>
	public float Food
	{
		get { return _food; }
        set { _food = value; }
	}
	
	public float Water
	{
		get { return _water; }
        set { _water = value; }
	}
	
	public float WaterWithConsumption
	{
		get { return _water - _plannedWaterConsumption; }
	}
	
	public float FoodWithConsumption
	{
		get { return _food - _plannedFoodConsumption; }
	}
	
	public int LowWaterValue
	{
		get { return _lowWaterValue; }
	}

	public int LowFoodValue
	{
		get { return _lowFoodValue; }
	}
	
	#endregion
}
