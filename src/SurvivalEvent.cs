/*
 * Defines a serializable event asset for the survival game: when it may occur, the conditions it
 * tests, and the effect lists it runs on success, on failure, before and after. The event manager
 * can call Test to check eligibility, using the day window, the recurrence schedule, the
 * expedition state and the conditions. Execute then runs the matching effects and builds localized
 * text into the GUI status buffer. Supply changes are shown as icon markup inside a
 * SUPPLY_INTRO/SUPPLY_OUTRO block. The totals for that block come from lists of added and removed
 * items that effects fill in the event manager, and these are reset once shown. All instances
 * share one cached SurvivalControl reference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class SurvivalEvent : ScriptableObject
{
	/// <summary>
	/// Fixed size of the _tags array, so TestTag checks at most three slots.
	/// </summary>
	private const int MAX_TAGS			= 3;
	/// <summary>
	/// Opening marker of the supply-icon block in the status text; SUPPLY_OUTRO closes it.
	/// </summary>
	private const string SUPPLY_INTRO 	= "<x>";
	private const string SUPPLY_OUTRO 	= "</x>";

	[SerializeField] private string _name						= string.Empty;
	[SerializeField] private int _canOccurFromDay				= 0;
	/// <summary>
	/// Last day of the inclusive occurrence window; the large default leaves the window open at the
	/// top.
	/// </summary>
	[SerializeField] private int _canOccurToDay					= 99999;
	/// <summary>
	/// Days between occurrences; zero or less makes IsRecurring false, which changes how HasExpired
	/// treats _nextOccurrenceDay.
	/// </summary>
	[SerializeField] private int _recurrence 					= 0;
	[SerializeField] private bool _removeUsedItem				= false;
	[SerializeField] private bool _damageUsedItem				= false;
	[SerializeField] private bool _removeUnusedItems			= false;
	[SerializeField] private bool _yesAndNoDecision				= false;
	[SerializeField] private bool _forceExpedition				= false;
    [SerializeField] private bool _ignoreExpeditionEvent		= false;
    [SerializeField] private bool _ignoreExpeditionRisks		= false;
	[SerializeField] private bool _forceReturnFromExpedition	= false;
	[SerializeField] private int _customExpeditionTime			= 0;
	[SerializeField] private bool _canBeRandomlyChosen			= true;
	/// <summary>
	/// Above zero, Execute records stories with this priority; zero or less records nothing.
	/// </summary>
	[SerializeField] private int _recordPriority				= 0;
	[SerializeField] private bool _ignoreInventoryChoice		= true;
	[SerializeField] private string[] _tags						= new string[ MAX_TAGS ];

	[SerializeField] private List<string> _globalShortSuccess	= new List<string>();
	[SerializeField] private List<string> _globalShortFail		= new List<string>();
	[SerializeField] private List<string> _description			= new List<string>();
	[SerializeField] private List<string> _doodles				= new List<string>();
	[SerializeField] private List<string> _items				= new List<string>();

	[SerializeField] private List<EventCondition> _conditions 	= new List<EventCondition>();

	[SerializeField] private List<EventEffect> _successEffects 	= new List<EventEffect>();
	[SerializeField] private List<EventEffect> _failEffects		= new List<EventEffect>();

    [SerializeField] private bool _removeAfterUse				= true;

    [SerializeField] private List<EventEffect> _preEffects		= new List<EventEffect>();
    [SerializeField] private List<EventEffect> _postEffects		= new List<EventEffect>();

	[SerializeField] private List<EventInitializer> _eventInitializers	= new List<EventInitializer>();

	/// <summary>
	/// Static, so one cached controller serves every SurvivalEvent asset.
	/// </summary>
	private static SurvivalControl _survivalControl	= null;

	private static SurvivalControl SurvivalControl
	{
		get
		{
			// Unity's overloaded bool test also treats a destroyed controller as missing, so it is
			// fetched again.
			if( !_survivalControl )
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();

				if( _survivalControl )
				{
					// Clears the shared cache when the controller is destroyed. Each fresh fetch
					// subscribes one more handler.
					_survivalControl.onDestroy += () => { _survivalControl = null; };
				}
			}

			return _survivalControl;
		}
	}

	/// <summary>
	/// Replaces serialized lists that came back null with empty ones, so the Count checks and loops
	/// below do not throw.
	/// </summary>
	public void OnEnable()
	{
		if( _globalShortFail == null )
		{
			_globalShortFail = new List<string>();
		}

		if( _globalShortSuccess == null )
		{
			_globalShortSuccess = new List<string>();
		}

		if( _description == null )
		{
			_description = new List<string>();
		}

		if( _doodles == null )
		{
			_doodles = new List<string>();
		}

		if( _items == null )
		{
			_items = new List<string>();
		}

		if( _successEffects == null )
		{
			_successEffects = new List<EventEffect>();
		}

		if( _failEffects == null )
		{
			_failEffects = new List<EventEffect>();
		}

		if( _preEffects == null )
		{
			_preEffects = new List<EventEffect>();
		}

		if( _postEffects == null )
		{
			_postEffects = new List<EventEffect>();
		}

		if( _eventInitializers == null )
		{
			_eventInitializers = new List<EventInitializer>();
		}
	}

	/// <summary>
	/// Runs each initializer in order and passes this event to it. An empty list does nothing.
	/// </summary>
	public void Initialize()
	{
		if( _eventInitializers.Count > 0 )
		{
			for( int i = 0; i < _eventInitializers.Count; i++ )
			{
				_eventInitializers[ i ].Run( this );
			}
		}
	}

	public void AddValue( List<string> vals )
	{
		vals.Add( string.Empty );
	}

	/// <summary>
	/// Removes the last entry. On an empty list, RemoveAt(-1) throws ArgumentOutOfRangeException,
	/// as do the other Remove helpers that take the last index.
	/// </summary>
	public void RemoveValue( List<string> vals )
	{
		vals.RemoveAt( vals.Count - 1 );
	}

	/// <summary>
	/// Returns the new effect so the caller can configure the instance now stored in the list.
	/// </summary>
	public EventEffect AddEffect( List<EventEffect> effects )
	{
		EventEffect eventEffect = new EventEffect();
		effects.Add( eventEffect );

		return eventEffect;
	}

	public void RemoveEffect( List<EventEffect> effects )
	{
		effects.RemoveAt( effects.Count - 1 );
	}

	/// <summary>
	/// Removes by reference, first match only; an effect not in the list is ignored.
	/// </summary>
	public void RemoveEffect( List<EventEffect> effects, EventEffect e )
	{
		effects.Remove( e );
	}

	public void AddCondition()
	{
		_conditions.Add( new EventCondition() );
	}

	public void RemoveCondition()
	{
		_conditions.RemoveAt( _conditions.Count - 1 );
	}

	public void AddInitializer()
	{
		_eventInitializers.Add( new EventInitializer() );
	}

	public void RemoveInitializer()
	{
		_eventInitializers.RemoveAt( _eventInitializers.Count - 1 );
	}

	/// <summary>
	/// Returns the raw string, not localized, unlike GetRandomDescription. An empty list gives
	/// string.Empty.
	/// </summary>
	public string GetRandomGlobalShort( bool success )
	{
		if( success )
		{
			if( _globalShortSuccess.Count > 0 )
			{
				// The integer Random.Range excludes its maximum, so the index runs from 0 to
				// Count-1.
				return _globalShortSuccess[ UnityEngine.Random.Range( 0, _globalShortSuccess.Count ) ];
			}
		}
		else
		{
			if( _globalShortFail.Count > 0 )
			{
				return _globalShortFail[ UnityEngine.Random.Range( 0, _globalShortFail.Count ) ];
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Picks a random key and returns its localized value.
	/// </summary>
	public string GetRandomDescription()
	{
		if( _description.Count > 0 )
		{
			return Settings.Data.LocalizationManager.GetValue( _description[ UnityEngine.Random.Range( 0, _description.Count ) ] );
		}

		return string.Empty;
	}

	public string GetRandomDoodle()
	{
		if( _doodles.Count > 0 )
		{
			return _doodles[ UnityEngine.Random.Range( 0, _doodles.Count ) ];
		}

		return string.Empty;
	}

	/// <summary>
	/// Returns the live list itself, so changes by the caller change this asset.
	/// </summary>
	public List<string> GetItems()
	{
		return _items;
	}

	/// <summary>
	/// Eligibility check. The day window and schedule come first, then the expedition guard, then
	/// the conditions.
	/// </summary>
	public bool Test( SurvivalEvent parentEvent, string itemUsed, int day )
	{
		bool defaultValue = true;

		if( !CanOccurOnDay( day ) )
		{
			return false;
		}

		// An event that forces an expedition is rejected while one is already running.
		if( _forceExpedition && SurvivalControl.TheEventManager.ExpeditionRunning )
		{
			return false;
		}

		// Null means no condition was seen yet, so an event with no conditions passes.
		bool? result = null;

		for( int i = 0; i < _conditions.Count; i++ )
		{
			bool testResult = _conditions[ i ].Test( parentEvent, itemUsed, false );

			if( result == null )
			{
				result = testResult;
			}

			// A failing exclusive condition rejects the event at once, and a passing one sets the
			// result to true. Non-exclusive conditions combine as OR: with [false, false] the
			// result is false, and with [false, true] it is true.
			if( _conditions[ i ].ExclusiveCondition )
			{
				if( testResult )
				{
					result = testResult;
				}
				else
				{
					return false;
				}
			}
			else
			{
				// the result is not exclusive to the rest of the conditions, so as long as the test passed
				// don't set the final result to false
				result = testResult ? true : result;
			}
		}

		// Returns true with no conditions, otherwise true only if the combined result is true.
		return result == null || ( result == defaultValue && result != null );
	}

	/// <summary>
	/// Exact, case-sensitive string match against each slot.
	/// </summary>
	public bool TestTag( string tag )
	{
		for( int i = 0; i < _tags.Length; i++ )
		{
			if( tag == _tags[ i ] )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Records a random global short line under the days survived, only when _recordPriority is
	/// above zero.
	/// </summary>
	private void TryToRecordGlobalStory( bool success )
	{
		if( _recordPriority > 0 )
		{
			SurvivalControl.TheEventManager.RecordStory( GetRandomGlobalShort( success ), SurvivalControl.Data.DaysSurvived, _recordPriority );
		}
	}

	private void TryToRecordStory( EventEffect effect )
	{
		if( _recordPriority > 0 )
		{
			SurvivalControl.TheEventManager.RecordStory( effect.ShortDescription, SurvivalControl.Data.DaysSurvived, _recordPriority );
		}
	}

    /// <summary>
    /// Runs each pre-effect whose Test passes with no item. Execute gets whether an earlier effect
    /// in this pass has already run, and the method returns how many ran.
    /// </summary>
    public int PreExecute()
    {
        int executes = 0;

        for( int i = 0; i < _preEffects.Count; i++ )
        {
            // Short-circuit: Execute is called only when Test passes, and only a true Execute
            // counts.
            if( _preEffects[ i ].Test( this, null, false ) && _preEffects[ i ].Execute( executes > 0, false ) )
            {
                executes++;
            }
        }

        return executes;
    }

    public int PostExecute( string lastItemUsed )
    {
        int executes = 0;

        for( int i = 0; i < _postEffects.Count; i++ )
        {
            if( _postEffects[ i ].Test( this, lastItemUsed, false ) && _postEffects[ i ].Execute( executes > 0, false ) )
            {
                executes++;
            }
        }

        return executes;
    }

    /// <summary>
    /// Stores SurvivalName strings and skips duplicates.
    /// </summary>
    public void AddItem( Item item )
    {
        if( !_items.Contains( item.SurvivalName ) )
        {
			_items.Add( item.SurvivalName );
        }
    }

	/// <summary>
	/// Runs the success or fail effects and writes their text to gui.StatusText. It returns the
	/// number of effects that both tested and executed true.
	/// </summary>
	public int Execute( bool success, string itemUsed, bool foodUsed, bool waterUsed, bool itemsRemoved, bool useDescriptionIfEffects, bool protection )
	{
		SurvivalGUI gui		= SurvivalControl.TheSurvivalGUI;
		int executes		= 0;
		int numLines		= 0;
		int lineCount		= 0;
		bool supplyOpened	= false;

		// With no explicit item, water takes precedence over food when both flags are set.
		if( string.IsNullOrEmpty( itemUsed ) )
		{
			if( waterUsed )
			{
				itemUsed	= "water";
			}
			else if( foodUsed )
			{
				itemUsed	= "food";
			}
		}

		// The global story is recorded before any effect runs, even if none execute.
		TryToRecordGlobalStory( success );

		if( success )
		{
			for( int i = 0; i < _successEffects.Count; i++ )
			{
				if( _successEffects[ i ].Test( this, itemUsed, itemsRemoved ) && _successEffects[ i ].Execute( executes > 0, protection ) )
				{
					// Puts a random description and a double break before the first executed
					// effect while no effect line has been written yet.
					if( useDescriptionIfEffects && lineCount == 0 )
					{
						gui.StatusText.Append( GetRandomDescription() );
						SurvivalGUI.AddLineBreak( gui.StatusText, 2 );
					}

					string desc			= _successEffects[ i ].Description;
					bool displayedLines	= !string.IsNullOrEmpty( desc );

					// A new description line first closes the previous line's supply block with
					// SUPPLY_OUTRO and two breaks. It then resets supplyOpened so the next block
					// opens afresh.
					if( displayedLines )
					{
						// close supply info
						if( lineCount > 0 )
						{
							if( supplyOpened )
							{
								gui.StatusText.Append( SUPPLY_OUTRO );
							}

							SurvivalGUI.AddLineBreak( gui.StatusText, 2 );

							numLines		= 0;
							supplyOpened	= false;
						}

						lineCount++;
						gui.StatusText.Append( Settings.Data.LocalizationManager.GetValue( desc ) );

						TryToRecordStory( _successEffects[ i ] );
					}

					// The per-effect icons go after this effect's line. supplyOpened records
					// whether a SUPPLY_INTRO block is open.
					if( TryToShowSupplyInfo( _successEffects[ i ], gui.StatusText, ref supplyOpened ) )
					{
						numLines++;
					}

					executes++;
				}
			}
		}
		else
		{
			for( int i = 0; i < _failEffects.Count; i++ )
			{
				if( _failEffects[ i ].Test( this, itemUsed, itemsRemoved ) && _failEffects[ i ].Execute( executes > 0, protection ) )
				{
					if( useDescriptionIfEffects && lineCount == 0 )
					{
						gui.StatusText.Append( GetRandomDescription() );
						SurvivalGUI.AddLineBreak( gui.StatusText, 2 );
					}

					string desc			= _failEffects[ i ].Description;
					bool displayedLines	= !string.IsNullOrEmpty( desc );

					if( displayedLines )
					{
						// close supply info
						if( lineCount > 0 )
						{
							if( supplyOpened )
							{
								gui.StatusText.Append( SUPPLY_OUTRO );
							}

							SurvivalGUI.AddLineBreak( gui.StatusText, 2 );

							supplyOpened	= false;
							numLines		= 0;
						}

						lineCount++;
						gui.StatusText.Append( Settings.Data.LocalizationManager.GetValue( desc ) );

						TryToRecordStory( _failEffects[ i ] );
					}

					if( TryToShowSupplyInfo( _failEffects[ i ], gui.StatusText, ref supplyOpened ) )
					{
						numLines++;
					}

					executes++;
				}
			}
		}

		// After any description line, ensures a supply block is open, adds the global totals from
		// the event manager, and closes the block if anything was shown or it was already open.
		if( lineCount > 0 )
		{
			if( !supplyOpened )
			{
				gui.StatusText.Append( SUPPLY_INTRO );
			}

			// Evaluated first, so the global totals are appended and reset before the closing
			// check.
			if( TryToShowSupplyInfo( gui.StatusText, ref supplyOpened ) || supplyOpened )
			{
				gui.StatusText.Append( SUPPLY_OUTRO );
			}

			SurvivalGUI.AddLineBreak( gui.StatusText, 2 );
		}

		return executes;
    }

	// updates text string with changes in supplies that have experienced when executing event
	// it's meant to be called AFTER populating the events string because all global supplies changes are recorded
	// to event manager during event execution
	private bool TryToShowSupplyInfo( StringBuilder sb, ref bool prebreakDone )
	{
		bool shown		= false;
		// The first placeholder takes a plus or minus image, the second puts the amount in the src
		// of an img tag, and the third names the supply icon.
		string iconFormat 	= "{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">";

		List<Item> removed	= SurvivalControl.TheEventManager.RemovedItems;
		List<Item> added	= SurvivalControl.TheEventManager.AddedItems;

		// Approximately avoids treating float noise near zero as a change.
		bool food			= !Mathf.Approximately( SurvivalControl.TheEventManager.FoodChange, 0f );
		bool water			= !Mathf.Approximately( SurvivalControl.TheEventManager.WaterChange, 0f );

		// add a extra line break before adding supply info
		if( food || water || added.Count > 0 || removed.Count > 0 )
		{
			// The one-line break is added at most once per block, as tracked by the ref flag.
			if( !prebreakDone )
			{
				SurvivalGUI.AddLineBreak( sb, 1 );
				prebreakDone = true;
			}
		}

		if( food )
		{
			if( SurvivalControl.TheEventManager.FoodChange > 0f )
			{
				// Ceil is applied before Abs. For example, a food change of 2.5 shows 3 and a
				// change of -2.5 shows 2.
				sb.AppendFormat( iconFormat, "<img color=\"white\" src=\"plus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.FoodChange ) ), "icon_soup" );
			}
			else
			{
				sb.AppendFormat( iconFormat, "<img color=\"white\" src=\"minus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.FoodChange ) ), "icon_soup" );
			}

			sb.Append( "  " );
			shown	= true;
		}

		if( water )
		{
			if( SurvivalControl.TheEventManager.WaterChange > 0f )
			{
				sb.AppendFormat( iconFormat, "<img color=\"white\" src=\"plus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.WaterChange ) ), "icon_bottle" );
			}
			else
			{
				sb.AppendFormat( iconFormat, "<img color=\"white\" src=\"minus\" height=\"40\">", Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.WaterChange ) ), "icon_bottle" );
			}

			sb.Append( "  " );
			shown	= true;
		}

		// Each removed or added item is shown separately with a count of 1, so duplicates appear
		// twice.
		for( int i = 0; i < removed.Count; i++ )
		{
			sb.AppendFormat( iconFormat, "<img color=\"white\" src=\"minus\" height=\"40\">", 1, removed[ i ].IconName );
			sb.Append( "  " );
			shown	= true;
		}

		for( int i = 0; i < added.Count; i++ )
		{
			sb.AppendFormat( iconFormat, "<img color=\"white\" src=\"plus\" height=\"40\">", 1, added[ i ].IconName );
			sb.Append( "  " );
			shown	= true;
		}

		// Clears the added and removed lists so the same items are not shown again by a later
		// call.
		SurvivalControl.TheEventManager.ResetAddedAndRemoved();

		return shown;
	}

	// updates text string with change in a single supply from an event effect
	private bool TryToShowSupplyInfo( EventEffect effect, StringBuilder sb, ref bool prebreakDone )
	{
		bool shown			= false;
		// Stays empty for the generic removals, which take their icons from the event manager
		// totals instead.
		string iconFormat 	= "{0}<img color=\"white\" src=\"{1}\" height=\"40\"> <img color=\"white\" src=\"{2}\" height=\"40\">";
		string addition		= string.Empty;

		int amount			= effect.Value;
		string icon			= string.Empty;
		bool isGeneric		= false;

		// Actions not listed here show nothing and return false.
		switch( effect.Action )
		{
			case EEventEffectAction.ADD_FOOD:
				shown		= true;
				addition	= "<img color=\"white\" src=\"plus\" height=\"40\">";
				icon		= "icon_soup";
				break;

			case EEventEffectAction.REMOVE_FOOD:
				shown		= true;
				addition	= "<img color=\"white\" src=\"minus\" height=\"40\">";
				icon		= "icon_soup";
				break;

			case EEventEffectAction.ADD_WATER:
				shown		= true;
				addition	= "<img color=\"white\" src=\"plus\" height=\"40\">";
				icon		= "icon_bottle";
				break;

			case EEventEffectAction.REMOVE_WATER:
				addition	= "<img color=\"white\" src=\"minus\" height=\"40\">";
				icon		= "icon_bottle";
				shown		= true;
				break;

			case EEventEffectAction.ADD_ITEM:
				shown		= true;
				addition	= "<img color=\"white\" src=\"plus\" height=\"40\">";
				// Looks up the icon from the template named by effect.Target.
				icon		= SurvivalControl.TheItemManager.GetItemTemplate( effect.Target ).IconName;
				break;

			case EEventEffectAction.USE_ITEM:
				shown		= true;
				addition	= "<img color=\"white\" src=\"minus\" height=\"40\">";
				icon		= SurvivalControl.TheItemManager.GetItemTemplate( effect.Target ).IconName;
				break;

			// The removal is not described by the effect itself, so the generic path below shows
			// whatever the event manager recorded.
			case EEventEffectAction.REMOVE_ALL_ITEMS:
				shown		= true;
				addition	= "<img color=\"white\" src=\"minus\" height=\"40\">";
				isGeneric	= true;
				break;

			case EEventEffectAction.REMOVE_RANDOM_ITEM:
				shown		= true;
				addition	= "<img color=\"white\" src=\"minus\" height=\"40\">";
				isGeneric	= true;
				break;

			case EEventEffectAction.DAMAGE_ITEM:
				shown		= true;
				addition	= "<img color=\"white\" src=\"minus\" height=\"40\">";
				icon		= SurvivalControl.TheItemManager.GetItemTemplate( effect.Target ).IconName;
				break;
		}

		if( shown )
		{
			// When a block is already open, a trailing <br> is stripped so these icons stay on the
			// same line. Otherwise one break and SUPPLY_INTRO open the block.
			if( prebreakDone )
			{
				// drop a trailing line break so the supply info continues on the same line
				if( sb.ToString( sb.Length - "<br>".Length, "<br>".Length ).Contains( "<br>" ) )
				{
					sb.Remove( sb.Length - "<br>".Length, "<br>".Length );
				}
			}
			else
			{
				SurvivalGUI.AddLineBreak( sb, 1 );
				sb.Append( SUPPLY_INTRO );
				prebreakDone = true;
			}

			// Generic removals use the effect's minus sign for every total, including added items,
			// and then reset the lists.
			if( isGeneric )
			{
				if( !Mathf.Approximately( SurvivalControl.TheEventManager.FoodChange, 0f ) )
				{
					sb.AppendFormat( iconFormat, addition, Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.FoodChange ) ), "icon_soup" );
					sb.Append( "  " );
				}

				if( !Mathf.Approximately( SurvivalControl.TheEventManager.WaterChange, 0f ) )
				{
					sb.AppendFormat( iconFormat, addition, Mathf.Abs( Mathf.Ceil( SurvivalControl.TheEventManager.WaterChange ) ), "icon_bottle" );
					sb.Append( "  " );
				}

				List<Item> removed	= SurvivalControl.TheEventManager.RemovedItems;
				for( int i = 0; i < removed.Count; i++ )
				{
					sb.AppendFormat( iconFormat, addition, 1, removed[ i ].IconName );
					sb.Append( "  " );
				}

				List<Item> added	= SurvivalControl.TheEventManager.AddedItems;
				for( int i = 0; i < added.Count; i++ )
				{
					sb.AppendFormat( iconFormat, addition, 1, added[ i ].IconName );
					sb.Append( "  " );
				}

				SurvivalControl.TheEventManager.ResetAddedAndRemoved();
			}
			else
			{
				// A zero Value is shown as 1, so the icon never reads zero.
				if( amount == 0 )
				{
					amount	= 1;
				}

				sb.AppendFormat( iconFormat, addition, amount, icon );
				sb.Append( "  " );
			}
		}

		return shown;
	}

	/// <summary>
	/// Sets the next allowed day to day plus _recurrence. For example, day 4 with recurrence 3
	/// gives 7. With recurrence 0 the event can occur again from the same day.
	/// </summary>
	public void ScheduleRecurrence( int day )
	{
		_nextOccurrenceDay = day + _recurrence;
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||. An event therefore expires once day is past both window
	/// bounds, or, if it does not recur, once _nextOccurrenceDay is earlier than day. A recurring
	/// event expires only by leaving the window.
	/// </summary>
	public bool HasExpired( int day )
	{
		// once the event's occurring day has passed it is considered expired
		// to deal with recurring events that don't have a set day for the next occurrence, keep them all from
		// expiring until the last minute
        return day > _canOccurFromDay && day > _canOccurToDay || ( !IsRecurring() && _nextOccurrenceDay < day );
	}

	/// <summary>
	/// Both bounds are inclusive. For example, with a window of 3 to 10 and a next day of 7, day 5
	/// is false and day 7 is true.
	/// </summary>
	public bool CanOccurOnDay( int day )
	{
		if( day >= _canOccurFromDay && day <= _canOccurToDay )
		{
            // Zero means no scheduled next day; otherwise the event is allowed from that day
            // onward.
            return _nextOccurrenceDay == 0 || !( _nextOccurrenceDay > day );
		}

		return false;
	}

	public void SetEventType( EEventDatabaseType eventType )
	{
		_eventType = eventType;
	}

	public EEventDatabaseType GetEventType()
	{
		return _eventType;
	}

	public bool IsRecurring()
	{
		return _recurrence > 0;
	}

	public string Name
	{
		get{ return _name; }
		set{ _name = value; }
	}

	public int Recurrence
	{
		get{ return _recurrence; }
		set{ _recurrence = value; }
	}

	public int CanOccurFromDay
	{
		get{ return _canOccurFromDay; }
		set{ _canOccurFromDay = value; }
	}

	public int CanOccurToDay
	{
		get{ return _canOccurToDay; }
		set{ _canOccurToDay = value; }
	}

	public bool RemoveUsedItem
	{
		get{ return _removeUsedItem; }
	}

	public bool DamageUsedItem
	{
		get{ return _damageUsedItem; }
	}

	public bool RemoveUnusedItems
	{
		get{ return _removeUnusedItems; }
	}

	public bool YesAndNoDecision
	{
		get{ return _yesAndNoDecision; }
	}

    public bool RemoveAfterUse
    {
        get{ return _removeAfterUse; }
    }

	public bool ForceExpedition
	{
		get{ return _forceExpedition; }
	}

	public bool IgnoreExpeditionEvent
	{
		get{ return _ignoreExpeditionEvent; }
	}

	public bool IgnoreExpeditionRisks
	{
		get{ return _ignoreExpeditionRisks; }
	}

	public bool ForceReturnFromExpedition
	{
		get{ return _forceReturnFromExpedition; }
	}

	public int CustomExpeditionTime
	{
		get{ return _customExpeditionTime; }
	}

	public int RecordPriority
	{
		get{ return _recordPriority; }
	}

    /// <summary>
    /// Exposes the schedule so it can be saved or restored from outside, since the field is not
    /// serialized.
    /// </summary>
    public int NextOccurrenceDay
    {
        get{ return _nextOccurrenceDay; }
        set{ _nextOccurrenceDay = value; }
    }

	public bool CanBeRandomlyChosen
	{
		get{ return _canBeRandomlyChosen; }
	}

    /// <summary>
    /// These list properties return the live lists, so callers edit the asset directly.
    /// </summary>
    public List<EventEffect> PreEffects
    {
        get{ return _preEffects; } 
    }

    public List<EventEffect> PostEffects
    {
        get{ return _postEffects; } 
    }
    public List<EventEffect> SuccessEffects
    {
        get{ return _successEffects; } 
    }

    public List<EventEffect> FailEffects
    {
        get{ return _failEffects; } 
    }

	public List<string> Descriptions
	{
		get{ return _description; }
	}

	public bool IgnoreInventoryChoice
	{
		get{ return _ignoreInventoryChoice; }
	}

    /// <summary>
    /// Not serialized, because it is private without SerializeField. It starts at zero, meaning no
    /// scheduled day, each time the asset loads.
    /// </summary>
    private int _nextOccurrenceDay  	        = 0;

	/// <summary>
	/// Set through SetEventType and also not serialized.
	/// </summary>
	private EEventDatabaseType _eventType;
}
