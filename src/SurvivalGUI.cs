/*
 * Drives the survival screen's UI controls, all wired in through serialized fields, and reaches
 * game state through a lazily cached SurvivalControl. Other code fills the exposed StringBuilders
 * and calls setters such as SetStatusText. ProcessStatusText then pads the status text to whole
 * label-height pages and records the page count, which the scroll and doodle methods read.
 * Journal, timer and scene fades are handed off to SurvivalControl, while pause events toggle an
 * interaction layer whose last requested state is remembered. SaveGame and LoadGame write and read
 * one fixed sequence of values, so any change to one must be mirrored in the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Saved and restored through the ISaveable methods below rather than by serializing these fields;
/// the [SerializeField] references are expected to be assigned in the inspector.
/// </summary>
[Serializable]
public class SurvivalGUI : ISaveable
{
	#region Serialized Data

	[SerializeField]
	private dfControl _sceneControl;

	[SerializeField]
	private Text _datTimerText;

	[SerializeField]
	private dfLabel _textTitleLabel;

	/// <summary>
	/// Indexed by the same label index as the status labels when active doodles are shown, and
	/// searched by name to hide or show doodle children.
	/// </summary>
	[SerializeField]
	private dfPanel[] _statusPanels;

	/// <summary>
	/// Every label receives the same text; label 0's Size, ContentSize and FontSize drive all
	/// paging and scroll math, so it must exist whenever any status method runs.
	/// </summary>
	[SerializeField]
	private dfRichTextLabel[] _statusPagesLabels;

	[SerializeField]
	private dfRichTextLabel _expeditionStatusLabel;

	[SerializeField]
	private dfPanel _expeditionPanel;

	[SerializeField]
	private dfPanel _rationPanel;

	[SerializeField]
	private dfPanel _eventPanel;

	[SerializeField]
	private dfPanel _eventExpeditionPanel;

	[SerializeField]
	private dfPanel _eventYesNoDecisionPanel;

	[SerializeField]
	private dfPanel _eventItemDecisionPanel1;

	[SerializeField]
	private dfPanel _eventItemDecisionPanel2;

	[SerializeField]
	private dfPanel _eventItemDecisionPanel3;

	[SerializeField]
	private dfPanel _eventItemDecisionPanel4;
	/// <summary>
	/// Only exposed through InventoryItems; nothing else reads it here.
	/// </summary>
	[SerializeField]
	private InventoryItem[] _inventoryItems;

	[SerializeField]
	private dfPanel _endGui;

	[SerializeField]
	private dfLabel _expeditionDadLabel;

	[SerializeField]
	private dfLabel _expeditionMomLabel;

	[SerializeField]
	private dfLabel _expeditionSonLabel;

	[SerializeField]
	private dfLabel _expeditionDaughterLabel;

	/// <summary>
	/// Only entries whose object carries a RationsCharacter component are affected by
	/// RefreshRationCharacters.
	/// </summary>
	[SerializeField]
	private dfControl[] _rationChars;

	/// <summary>
	/// One sprite per whole ration unit; anything beyond the array length is shown through the
	/// extra-rations label.
	/// </summary>
	[SerializeField]
	private dfSprite[] _waterRations;

	[SerializeField]
	private dfSprite[] _foodRations;

	[SerializeField]
	private dfLabel _waterExtraRations;

	[SerializeField]
	private dfLabel _foodExtraRations;

	/// <summary>
	/// Names of child controls looked up inside the status panels; an empty entry that gets picked
	/// means no doodle for that roll.
	/// </summary>
	[SerializeField]
	private string[] _shortStatusDoodles;

	[SerializeField]
	private string[] _longStatusDoodles;

	/// <summary>
	/// Matched against the name passed to ShowEventDoodle.
	/// </summary>
	[SerializeField]
	private dfSprite[] _eventDoodles;

	[SerializeField]
	private dfSprite _lights;

	[SerializeField]
	private dfSprite _fly;

	[SerializeField]
	private GameObject _dust;

	/// <summary>
	/// Played when FanOn becomes true, if it is not already playing.
	/// </summary>
	[SerializeField]
	private dfTweenPlayableBase _fanCycle;

	/// <summary>
	/// Stopped when FanOn becomes false.
	/// </summary>
	[SerializeField]
	private dfTweenPlayableBase _fanRunner;

	/// <summary>
	/// Tooltip text on these controls is treated as a localization key and replaced by
	/// InitializeInfoControls.
	/// </summary>
	[SerializeField]
	private dfControl[] _infoControls;

	/// <summary>
	/// Primary tooltip; its width is also used to clamp both tooltips against the right screen
	/// edge.
	/// </summary>
	[SerializeField]
	private dfLabel _tooltip1;

	[SerializeField]
	private dfLabel _tooltip2;

	/// <summary>
	/// Activated and deactivated as a GameObject; its last requested state is kept in
	/// _interactionLayerActive so unpausing can restore it.
	/// </summary>
	[SerializeField]
	private dfControl _interactionLayer;

	[SerializeField]
	private float _expeditionStatusFontScale = 1.8f;

	#endregion

	#region Runtime Data

	// This flag is really for the wrong version of the journal (the item at the bottom of the UI).
	private bool _journalHidden = false;

	// This flag is really for the temp journal (the expandable one at the top of the UI).
	private bool _journalHiddenTemp = false;

	/// <summary>
	/// True for the one second TransitionJournalTemp waits; ShowJournalTemp ignores requests while
	/// it is set.
	/// </summary>
	private bool _journalTransitioning = false;

	private bool _canFlipStatusPage = true;

	private bool _fanOn = false;

	private bool _interactionLayerActive = false;

	/// <summary>
	/// Blank height padded onto the last status page by ProcessStatusText; the long doodle is shown
	/// only when this exceeds half a label height.
	/// </summary>
	private float _lastStatusDiff = 0;

	/// <summary>
	/// Reset to 0 by ProcessStatusText; ScrollStatusPage scrolls to this page times the label
	/// height.
	/// </summary>
	private int _currentStatusPage = 0;

	private int _currentlyUsedStatusLabel = 0;

	// summary text
	private StringBuilder _dayText = new StringBuilder();

	// long text
	private StringBuilder _statusText = new StringBuilder();

	// long text
	private StringBuilder _rationText = new StringBuilder();

	// long text
	private StringBuilder _eventText = new StringBuilder();

	// short text
	private StringBuilder _summaryText = new StringBuilder();

	// short text
	private StringBuilder _expeditionText = new StringBuilder();

	/// <summary>
	/// Number of label-height pages the status text spans; LongStatus is true above 1.
	/// </summary>
	private int _statusPages = 1;

	/// <summary>
	/// Text last pushed to the status labels; this is what SaveGame stores.
	/// </summary>
	private string _currentStatusText = string.Empty;

	private string _currentEventText = string.Empty;

	private string _currentExpeditionText = string.Empty;

	private string _activeStatusDoodle = string.Empty;

	/// <summary>
	/// -1 means the short doodle is on no page.
	/// </summary>
	private int _activeStatusDoodlePage = -1;

	private string _activeLongStatusDoodle = string.Empty;

	private int _activeLongStatusDoodlePage = -1;

	/// <summary>
	/// Backing field for the SurvivalControl property; null until first lookup and again after the
	/// controller is destroyed.
	/// </summary>
	private SurvivalControl _survivalControl = null;

	#endregion

	//---------------------------
	#region Properties

	// only for the temp journal
	public bool JournalHiddenTemp
	{
		// True while the expandable journal is hidden; only ShowJournalTemp changes it.
		get
		{
			return _journalHiddenTemp;
		}
	}

	// this one is really for the wrong version of the journal (the item at the bottom of the UI)
	public bool JournalHidden
	{
		get
		{
			return _journalHidden;
		}

		set
		{
			_journalHidden = value;
		}
	}

	public bool FanOn
	{
		get
		{
			return _fanOn;
		}

		set
		{
			// Turning on starts only the cycle tween, and turning off stops only the runner tween.
			_fanOn = value;
			if (_fanOn)
			{
				if (_fanCycle != null && !_fanCycle.IsPlaying)
				{
					_fanCycle.Play();
				}
			}
			else if (_fanRunner != null)
			{
				_fanRunner.Stop();
			}
		}
	}

	public StringBuilder RationText
	{
		get
		{
			return _rationText;
		}
	}

	public StringBuilder EventText
	{
		get
		{
			return _eventText;
		}
	}

	public StringBuilder StatusText
	{
		get
		{
			return _statusText;
		}
	}

	public StringBuilder SummaryText
	{
		get
		{
			return _summaryText;
		}
	}

	public StringBuilder ExpeditionText
	{
		get
		{
			return _expeditionText;
		}
	}

	public StringBuilder DayText
	{
		get
		{
			return _dayText;
		}
	}

	public bool LongStatus
	{
		// Example: a status spanning three label heights gives 3 pages, so this is true.
		get { return _statusPages > 1; }
	}

	public int CurrentStatusPage
	{
		get
		{
			return _currentStatusPage;
		}
		set
		{
			_currentStatusPage = value;
		}
	}

	public int CurrentlyUsedStatusLabel
	{
		get
		{
			return _currentlyUsedStatusLabel;
		}
		set
		{
			_currentlyUsedStatusLabel = value;
		}
	}

	public int StatusPages
	{
		get
		{
			return _statusPages;
		}
		set
		{
			_statusPages = value;
		}
	}

	public string CurrentStatusText
	{
		get { return _currentStatusText; }
	}

	public string CurrentExpeditionText
	{
		get { return _currentExpeditionText; }
	}

	public string CurrentEventText
	{
		get { return _currentEventText; }
	}

	public bool CanFlipStatusPage
	{
		get { return _canFlipStatusPage; }
		set { _canFlipStatusPage = value; }
	}

	public InventoryItem[] InventoryItems
	{
		get { return _inventoryItems; }
	}

	public float ExpeditionStatusFontScale
	{
		get { return _expeditionStatusFontScale; }
		set { _expeditionStatusFontScale = value; }
	}

	#endregion

	//---------------------------

	private SurvivalControl SurvivalControl
	{
		get
		{
			// Uses Unity's object truth test, so a destroyed controller also counts as missing and
			// triggers a new lookup.
			if (!_survivalControl)
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();

				if (_survivalControl)
				{
					// Clears the cache when the controller is destroyed so the next access
					// searches again; a handler is added each time a controller is found.
					_survivalControl.onDestroy += () => _survivalControl = null;
				}
			}

			return _survivalControl;
		}
	}

	public SurvivalGUI()
	{
		// Localizes info tooltips; InitializeInfoControls skips the loop when the array is null.
		InitializeInfoControls();
	}

	/// <summary>
	/// Subscribes to the pause menu if one exists in the scene: pausing hides the interaction layer
	/// without forgetting its state, and unpausing restores it only if it was remembered as active.
	/// </summary>
	public void Initialize()
	{
		PauseMenuControl pauseMenuControl = GameObject.FindObjectOfType<PauseMenuControl>();

		if (pauseMenuControl != null)
		{
			pauseMenuControl.Pause += DisableInteractionLayer;
			pauseMenuControl.Unpause += EnableInteractionLayer;
		}
	}

	public void SaveGame(BinaryFormatter bf, FileStream file)
	{
		// Write order here is the read order in LoadGame: fan flag, child count, name/visibility
		// pairs, status text, expedition texts, event text, then both doodle names and pages.
		bf.Serialize(file, _fanOn);
	
		// The count goes first so LoadGame knows how many name/visibility pairs follow.
		bf.Serialize(file, _sceneControl.transform.childCount);

		for (int i = 0; i < _sceneControl.transform.childCount; i++)
		{
			Transform transformChild = _sceneControl.transform.GetChild(i);
			// Each direct child of the scene control is expected to carry a dfControl.
			dfControl control = transformChild.GetComponent<dfControl>();
			bf.Serialize(file, control.name);
			bf.Serialize(file, control.IsVisible);
		}

		// Nulls are written as empty strings so the string casts in LoadGame always read strings.
		bf.Serialize(file, _currentStatusText ?? string.Empty);
		bf.Serialize(file, _currentExpeditionText ?? string.Empty);
		bf.Serialize(file, _expeditionDadLabel.Text ?? string.Empty);
		bf.Serialize(file, _expeditionMomLabel.Text ?? string.Empty);
		bf.Serialize(file, _expeditionDaughterLabel.Text ?? string.Empty);
		bf.Serialize(file, _expeditionSonLabel.Text ?? string.Empty);

		bf.Serialize(file, _currentEventText ?? string.Empty);

		bf.Serialize(file, _activeLongStatusDoodle ?? string.Empty);
		bf.Serialize(file, _activeLongStatusDoodlePage);
		bf.Serialize(file, _activeStatusDoodle ?? string.Empty);
		bf.Serialize(file, _activeStatusDoodlePage);
	}

	public void LoadGame(BinaryFormatter bf, FileStream file)
	{
		// Set through the property so the fan tween starts again when the saved flag is true.
		FanOn = (bool)bf.Deserialize(file);

		int savedChildCount = (int)bf.Deserialize(file);

		for (int i = 0; i < savedChildCount; i++)
		{
			string name = bf.Deserialize(file) as string;
			bool isVis = (bool)bf.Deserialize(file);
			// Pairs whose name no longer matches a control are still read, which keeps the stream
			// aligned for the values after the loop.
			dfControl control = _sceneControl.Find(name);
			if (control != null)
			{
				control.IsVisible = isVis;
			}
		}

		SetStatusText(bf.Deserialize(file) as string);
		// C# evaluates arguments left to right, so the five reads come out in saved order (main,
		// dad, mom, daughter, son) and match the parameter order.
		SetExpeditionText(
			bf.Deserialize(file) as string,
			bf.Deserialize(file) as string,
			bf.Deserialize(file) as string,
			bf.Deserialize(file) as string,
			bf.Deserialize(file) as string);

		SetEventText(bf.Deserialize(file) as string);

		// Doodle state is only restored here; ShowActiveDoodles has to run before anything
		// appears.
		_activeLongStatusDoodle = bf.Deserialize(file) as string;
		_activeLongStatusDoodlePage = (int)bf.Deserialize(file);
		_activeStatusDoodle = bf.Deserialize(file) as string;
		_activeStatusDoodlePage = (int)bf.Deserialize(file);
	}

	public void ShowEnd()
	{
		if (_endGui != null)
		{
			_endGui.IsVisible = true;
		}
	}

	/// <summary>
	/// Example with 4 sprites: 2.5 shows sprites 0 and 1 full and sprite 2 half filled. 5.5 shows
	/// all four, the label reads "+1" and stays visible. 4.5 shows all four and "+" with no number,
	/// because the whole extra count is 0.
	/// </summary>
	private void ShowRationPanelValue(
		float amount,
		dfSprite[] rations,
		dfLabel extraRations)
	{
		int wholeUnits = Mathf.FloorToInt(amount);

		extraRations.IsVisible = false;

		for (int i = 0; i < rations.Length; i++)
		{
			rations[i].IsVisible = (i < wholeUnits);
			// Resets fill so a partial fill left by an earlier call does not linger on a now-whole
			// sprite.
			rations[i].FillAmount = 1;
		}

		extraRations.IsVisible = (amount > rations.Length);

		if (extraRations.IsVisible)
		{
			int extraCount = Mathf.FloorToInt(amount - rations.Length);

			if (extraCount == 0)
			{
				extraRations.Text = string.Format("+{0}", string.Empty);
			}
			else
			{
				extraRations.Text = string.Format("+{0}", extraCount);
			}
		}

		// The fractional remainder goes to the first hidden sprite, or turns on the extra label
		// when every sprite is already full.
		float part = amount - wholeUnits;

		if (part > 0)
		{
			if (wholeUnits >= rations.Length)
			{
				extraRations.IsVisible = true;
			}
			else
			{
				if (rations.Length > wholeUnits)
				{
					rations[wholeUnits].IsVisible = true;
					rations[wholeUnits].FillAmount = part;
				}
			}
		}
	}

	public void ShowRationPanel(bool show, float food, float water)
	{
		// Values are only redrawn when showing; hiding leaves the sprites as they were.
		_rationPanel.IsVisible = show;

		if (show)
		{
			ShowRationPanelValue(food, _foodRations, _foodExtraRations);
			ShowRationPanelValue(water, _waterRations, _waterExtraRations);
		}
	}

	public void RefreshRationCharacters()
	{
		// Deactivates the medkit on every ration character other than the rations manager's
		// current medkit target.
		for (int i = 0; i < _rationChars.Length; i++)
		{
			RationsCharacter rc = _rationChars[i].GetComponent<RationsCharacter>();
			if (rc != null && SurvivalControl.TheRationManager.MedkitTarget != rc.DecisionChar)
			{
				rc.DeactivateMedkit();
			}
		}
	}

	/// <summary>
	/// Inventory items are reset only when the inventory panel was hidden before this call, so
	/// reshowing an open panel keeps selections. Its visibility is then overridden by the current
	/// event's IgnoreInventoryChoice. With showChar, every character except the given one is reset.
	/// </summary>
	public void ShowEventExpeditionPanel(bool show, bool showChar, Character character)
	{
		_eventExpeditionPanel.IsVisible = show;

		dfControl invPanel = _eventExpeditionPanel.Find("InventoryPanel");

		if (show)
		{
			if (invPanel.IsVisible != show)
			{
				for (int i = 0; i < invPanel.transform.childCount; i++)
				{
					InventoryItem item = invPanel.transform.GetChild(i).GetComponent<InventoryItem>();

					if (item != null)
					{
						item.Reset();
					}
				}
			}
			invPanel.IsVisible = show;

			SurvivalEvent currentEvent = SurvivalControl.TheEventManager.CurrentEvent;

			if (currentEvent != null)
			{
				invPanel.IsVisible = !currentEvent.IgnoreInventoryChoice;
			}

			dfControl charPanel = _eventExpeditionPanel.Find("CharacterPanel");

			for (int i = 0; i < charPanel.transform.childCount; i++)
			{
				ExpeditionCharacter ch = charPanel.transform.GetChild(i).GetComponent<ExpeditionCharacter>();

				if (showChar && ch != null && ch.DecisionChar != character)
				{
					ch.Reset();
				}
			}
		}
		else
		{
			invPanel.IsVisible = false;
		}
	}

	/// <summary>
	/// Both buttons are dimmed to 0.3 opacity whatever show is; objects named ButtonYes and
	/// ButtonNo must exist, since ShowControl dereferences the lookup result.
	/// </summary>
	public void ShowEventYesNoDecisionPanel(bool show)
	{
		_eventYesNoDecisionPanel.IsVisible = show;

		ShowControl("ButtonYes", false, 1, 0.3f);
		ShowControl("ButtonNo", false, 1, 0.3f);
	}

	/// <summary>
	/// The item count must be 1 to 4, because other counts leave no panel selected. Every slot is
	/// cleared first, so slots beyond the count stay empty.
	/// </summary>
	public void PopulateEventItemPanel(List<string> items)
	{
		dfPanel pnl = null;
		switch (items.Count)
		{
			case 1:
				{
					pnl = _eventItemDecisionPanel1;
				}
				break;
			case 2:
				{
					pnl = _eventItemDecisionPanel2;
				}
				break;
			case 3:
				{
					pnl = _eventItemDecisionPanel3;
				}
				break;
			case 4:
				{
					pnl = _eventItemDecisionPanel4;
				}
				break;
			default:
				break;
		}
		
		for (int i = 0; i < pnl.transform.childCount; i++)
		{
			// Children are read through Controls by transform index, so each must be a dfSprite
			// carrying an EventItem.
			dfSprite child = pnl.Controls[i] as dfSprite;
			EventItem item = child.GetComponent<EventItem>();

			item.Clear();

			if (items.Count > i)
			{
				Item template = SurvivalControl.TheItemManager.GetItemTemplate(items[i]);

				item.ItemName = template.SurvivalName;
				item.DecisionItem = SurvivalControl.Data.GetAvailableItem(items[i]);
				child.SpriteName = template.IconName;
			}
		}
	}

	/// <summary>
	/// Only applies to events with item choices; the panel is picked by the event's item count, in
	/// the same way as PopulateEventItemPanel.
	/// </summary>
	public void ShowEventItemDecisionPanel(bool show, bool showItem, Item item, bool foodItem, bool waterItem)
	{
		dfPanel pnl = null;
		SurvivalEvent currentEvent = SurvivalControl.TheEventManager.CurrentEvent;

		if (currentEvent != null && !currentEvent.YesAndNoDecision)
		{
			switch (currentEvent.GetItems().Count)
			{
				case 1:
					{
						pnl = _eventItemDecisionPanel1;
					}
					break;
				case 2:
					{
						pnl = _eventItemDecisionPanel2;
					}
					break;
				case 3:
					{
						pnl = _eventItemDecisionPanel3;
					}
					break;
				case 4:
					{
						pnl = _eventItemDecisionPanel4;
					}
					break;
				default:
					break;
			}

			if (pnl != null)
			{
				pnl.IsVisible = show;

				if (show)
				{
					for (int i = 0; i < pnl.transform.childCount; i++)
					{
						dfControl child = pnl.Controls[i];
						EventItem ev = pnl.transform.GetChild(i).GetComponent<EventItem>();

						// Keeps only the slot holding the chosen item selected; with foodItem or
						// waterItem set, that slot is also reset unless its name is "food" or
						// "water" respectively.
						if (showItem && ev != null)
						{
							if (ev.DecisionItem != item)
							{
								ev.Reset();
							}
							else
							{
								if (foodItem && ev.ItemName != "food")
								{
									ev.Reset();
								}
								else if (waterItem && ev.ItemName != "water")
								{
									ev.Reset();
								}
							}
						}
					}
				}
			}
		}
	}

	public void ToggleLights()
	{
		if (_lights != null)
		{
			// Flips the current state, so two calls restore the original visibility.
			_lights.IsVisible = !_lights.IsVisible;
		}
	}

	public void EnableFly(bool enable)
	{
		if (_fly != null)
		{
			_fly.gameObject.SetActive(enable);
		}
	}

	public void EnableDust(bool enable)
	{
		if (_dust != null)
		{
			_dust.SetActive(enable);
		}
	}

	public void ShowEventPanel(bool show)
	{
		_eventPanel.IsVisible = show;
	}

	/// <summary>
	/// Returns false for a null object or one without a dfControl.
	/// </summary>
	public bool IsItemVisible(GameObject item)
	{
		if (item != null)
		{
			dfControl ctrl = item.GetComponent<dfControl>();

			if (ctrl != null)
			{
				return ctrl.IsVisible;
			}
		}

		return false;
	}

	public void ShowItem(GameObject item, bool show)
	{
		if (item != null)
		{
			dfControl ctrl = item.GetComponent<dfControl>();

			if (ctrl != null)
			{
				// Hiding also hides each direct child control; showing leaves children as they
				// were.
				if (!show)
				{
					for (int i = 0; i < ctrl.Controls.Count; i++)
					{
						ctrl.Controls[i].IsVisible = show;
					}
				}

				ctrl.IsVisible = show;
			}
		}
	}

	/// <summary>
	/// With a parent, Transform.Find searches below that parent; without one, GameObject.Find
	/// searches the whole scene for active objects only.
	/// </summary>
	public void ShowItem(string name, bool show, GameObject parent = null)
	{
		if (parent != null)
		{
			Transform trans = parent.transform.Find(name);

			if (trans != null)
			{
				ShowItem(trans.gameObject, show);
			}
		}
		else
		{
			GameObject go = GameObject.Find(name);

			if (go != null)
			{
				ShowItem(go, show);
			}
		}
	}

	/// <summary>
	/// Returns false when nothing is found; a found object without a dfControl causes an exception.
	/// </summary>
	public bool IsShown(string name, GameObject parent = null)
	{
		if (parent != null)
		{
			Transform trans = parent.transform.Find(name);

			if (trans != null)
			{
				return trans.GetComponent<dfControl>().IsVisible;
			}
		}
		else
		{
			GameObject go = GameObject.Find(name);

			if (go != null)
			{
				return go.GetComponent<dfControl>().IsVisible;
			}
		}

		return false;
	}

	public void ShowJournal(bool show)
	{
		if (show)
		{
			SurvivalControl.InvokeShowJournal();
		}
		else
		{
			SurvivalControl.InvokeHideJournal();
		}
	}

	/// <summary>
	/// Used on unpause: re-enables the layer only if it was remembered as active.
	/// </summary>
	public void EnableInteractionLayer()
	{
		if (_interactionLayerActive)
		{
			EnableInteractionLayer(true, true);
		}
	}

	public void DisableInteractionLayer()
	{
		// Used on pause: hides the layer but keeps the remembered state, so unpausing can bring it
		// back.
		EnableInteractionLayer(false, false);
	}

	public void EnableInteractionLayer(bool enable, bool rememberState)
	{
		if (_interactionLayer != null)
		{
			_interactionLayer.gameObject.SetActive(enable);
		}

		if (rememberState)
		{
			_interactionLayerActive = enable;
		}
	}

	/// <summary>
	/// Acts only on a real state change and never during a transition. Showing the journal disables
	/// the interaction layer, hiding re-enables it, and both states are remembered.
	/// </summary>
	public void ShowJournalTemp(bool show, SurvivalControl.CustomAction onFinished = null)
	{
		if (!_journalTransitioning)
		{
			if (show)
			{
				if (_journalHiddenTemp)
				{
					_journalHiddenTemp = false;
					SurvivalControl.InvokeShowJournalTemp(onFinished);
					EnableInteractionLayer(false, true);
				}
			}
			else
			{
				if (!_journalHiddenTemp)
				{
					_journalHiddenTemp = true;
					SurvivalControl.InvokeHideJournalTemp(onFinished);
					EnableInteractionLayer(true, true);
				}
			}
		}
	}

	/// <summary>
	/// Runs only when iterated, for example through a MonoBehaviour's StartCoroutine. It blocks
	/// ShowJournalTemp for one second, then invokes the callback.
	/// </summary>
	public IEnumerator TransitionJournalTemp(SurvivalControl.CustomAction onFinished)
	{
		_journalTransitioning = true;
		yield return new WaitForSeconds(1.0f);
		_journalTransitioning = false;

		if (onFinished != null)
		{
			onFinished();
		}
	}

	public void ShowTimer(bool show)
	{
		if (show)
		{
			// Copies the day summary into the timer before fading in; fading out leaves the text
			// in place.
			_datTimerText.text = _dayText.ToString();
			SurvivalControl.InvokeTimerFadeIn();
		}
		else
		{
			SurvivalControl.InvokeTimerFadeOut();
		}
	}

	public void ShowScene(bool show)
	{
		if (_sceneControl != null)
		{
			if (show)
			{
				_sceneControl.Show();
			}
			else
			{
				_sceneControl.Hide();
			}
		}
	}

	public void FadeScene(bool fadeIn)
	{
		if (fadeIn)
		{
			SurvivalControl.InvokeSceneFadeIn();
		}
		else
		{
			SurvivalControl.InvokeSceneFadeOut();
		}
	}

	public void ShowControl(string name, bool show, float showVal, float hideVal, bool visibility = false)
	{
		// Throws if no active object has this name. Opacity switches between the two values, and
		// visibility changes only when the last flag is set.
		dfControl ctrl = GameObject.Find(name).GetComponent<dfControl>();

		if (show)
		{
			ctrl.Opacity = showVal;
		}
		else
		{
			ctrl.Opacity = hideVal;
		}

		if (visibility)
		{
			ctrl.IsVisible = show;
		}
	}

	public void SetTitleText(string text)
	{
		_textTitleLabel.Text = text;
	}

	public void SetExpeditionText(string text, string dadText, string momText, string daughterText, string sonText)
	{
		// The main text is cached for saving only when its label exists; each family label is set
		// independently.
		if (_expeditionStatusLabel != null)
		{
			_currentExpeditionText = text;
			_expeditionStatusLabel.Text = text;
		}

		if (_expeditionDadLabel != null)
		{
			_expeditionDadLabel.Text = dadText;
		}

		if (_expeditionMomLabel != null)
		{
			_expeditionMomLabel.Text = momText;
		}

		if (_expeditionSonLabel != null)
		{
			_expeditionSonLabel.Text = sonText;
		}

		if (_expeditionDaughterLabel != null)
		{
			_expeditionDaughterLabel.Text = daughterText;
		}
	}

	public void ClearExpeditionText()
	{
		// Empties the builder and the cached string, but the labels keep their old text until the
		// next SetExpeditionText.
		_expeditionText.Remove(0, _expeditionText.Length);
		_currentExpeditionText = string.Empty;
	}

	public void SetStatusText(string text)
	{
		// Without at least one status label the text is neither shown nor cached.
		if (_statusPagesLabels != null && _statusPagesLabels.Length > 0)
		{
			_currentStatusText = text;

			for (int i = 0; i < _statusPagesLabels.Length; i++)
			{
				_statusPagesLabels[i].Text = text;
			}
		}
	}

	public void ClearStatusText()
	{
		_statusText.Remove(0, _statusText.Length);
		_currentStatusText = string.Empty;
	}

	public void ResetStatus()
	{
		// Blanks the labels but leaves _currentStatusText, so a later ProcessStatusText still
		// rebuilds from it.
		_statusPages = 1;

		if (_statusPagesLabels != null)
		{
			for (int i = 0; i < _statusPagesLabels.Length; i++)
			{
				_statusPagesLabels[i].Text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Rebuilds the status text from the cached string, pads it to fill whole pages, appends extra
	/// text, spaces out sentences, pushes the result to every label and stores the page count.
	/// </summary>
	public void ProcessStatusText(string append = null, int pageAppend = 0)
	{
		if (_statusPagesLabels != null && _statusPagesLabels.Length > 0)
		{
			// initial label, start at the first status page
			_currentStatusPage = 0;
			_currentlyUsedStatusLabel = 0;

			// True when the content height is an exact multiple of the label height, for example
			// 600 over 300; then no padding is added. It is measured before trailing breaks are
			// subtracted.
			bool optimal = ((_statusPagesLabels[0].ContentSize.y / _statusPagesLabels[0].Size.y) % 1) == 0;

			float height = _statusPagesLabels[0].Size.y;
			float contentHeight = _statusPagesLabels[0].ContentSize.y;
			float initHeight = height;

			int pageIndex = 1;

			_statusText.Remove(0, _statusText.Length);
			_statusText.Append(_currentStatusText);

			// Count how many lines are empty, so we can skip like three "<br>"s.
			int emptyLineCount = 0;
			// Looks only at the last three break tags' worth of characters (12). Each distinct
			// "<br>" starting there is counted once, so at most 3, and each is later treated as
			// one font-size line of height.
			int startEmptyCount = _currentStatusText.Length - ("<br>".Length * 3);

			if (startEmptyCount > 0)
			{
				int ix = -1;
				int prevIx = -1;

				while ((ix = _currentStatusText.IndexOf("<br>", startEmptyCount)) >= 0)
				{
					// IndexOf can return the same tag again after the start moves past it;
					// comparing against the previous index keeps it from being counted twice.
					if (ix != prevIx)
					{
						emptyLineCount++;
					}

					startEmptyCount += "<br>".Length;
					prevIx = ix;
				}
			}

			contentHeight -= _statusPagesLabels[0].FontSize * emptyLineCount;

			// Grows the covered height one page at a time until it covers the content. Example:
			// page 300, content 700 ends at page 3 with 900 covered, 200 spare, which gives 10
			// breaks at font size 20. Past 100 pages the loop stops with pageIndex at 101.
			for (; pageIndex <= 100; pageIndex++)
			{
				if (contentHeight <= initHeight)
				{
					if (optimal)
					{
						break;
					}
					else
					{
						float diff = initHeight - contentHeight;
						_lastStatusDiff = diff;
						int lineBreakCount = Mathf.RoundToInt(diff / _statusPagesLabels[0].FontSize);

						// Padding is skipped when the builder is empty, because testIfNotEmpty is
						// true.
						AddLineBreak(_statusText, lineBreakCount, true);

						break;
					}
				}
				else
				{
					initHeight += height;
				}
			}

			if (!string.IsNullOrEmpty(append))
			{
				// Appended after the padding, so it starts past the filled pages; callers count
				// any pages it adds through pageAppend.
				_statusText.Append(append);
			}

			// cosmetics
			// insert whitespace between sentences to help broken lines
			for (int i = 0; i < _statusText.Length; i++)
			{
				// Example: "Hi.There" becomes "Hi. There". The loop rereads Length after each
				// insert, and "..." stays together because a period followed by a period is
				// skipped.
				if (_statusText[i] == '.')
				{
					if (i+1 < _statusText.Length && _statusText[i+1] != ' ' && _statusText[i+1] != '.')
					{
						_statusText.Insert(i+1, ' ');
					}
				}
			}

			// set label
			_currentStatusText = _statusText.ToString();
			for (int i = 0; i < _statusPagesLabels.Length; i++)
			{
				_statusPagesLabels[i].Text = _currentStatusText;
			}

			// Page count from the loop plus the pages the caller says the appended text adds.
			_statusPages = pageIndex + pageAppend;
		}
	}

	// Scroll to the a page of status text
	public void ScrollStatusPage(int pageIndex, bool down, bool toEnd = false)
	{
		// pageIndex selects a label and is bounds-checked against the label array, while the
		// non-end scroll offset comes from _currentStatusPage times label 0's height. Up and down
		// compute the same offset; they differ only with toEnd.
		if (_statusPagesLabels != null && _statusPagesLabels.Length > 0 && pageIndex >= 0 && pageIndex < _statusPagesLabels.Length)
		{
			if (down)
			{
				if (toEnd)
				{
					_statusPagesLabels[pageIndex].ScrollToBottom();
				}
				else
				{
					_statusPagesLabels[pageIndex].ForceScrollPosition(new Vector2(0, _currentStatusPage * _statusPagesLabels[0].Size.y));
				}
			}
			else
			{
				if (toEnd)
				{
					_statusPagesLabels[pageIndex].ScrollToTop();
				}
				else
				{
					_statusPagesLabels[pageIndex].ForceScrollPosition(new Vector2(0, _currentStatusPage * _statusPagesLabels[0].Size.y));
				}
			}
		}
	}

	public void SetRationText(string text)
	{
		// Requires a rich-text child named TextLabel; the text is not cached for saving, unlike
		// the event text.
		dfRichTextLabel label = _rationPanel.Find("TextLabel") as dfRichTextLabel;
		label.Text = text;
	}

	public void SetEventText(string text)
	{
		dfRichTextLabel label = _eventPanel.Find("TextLabel") as dfRichTextLabel;
		label.Text = text;

		// Cached so SaveGame can store what is shown.
		_currentEventText = text;
	}

	/// <summary>
	/// Removes break tags only within the last count × 4 characters. For example,
	/// "a&lt;br&gt;&lt;br&gt;" with count 2 becomes "a". Non-tag characters in that range stay, and
	/// a builder shorter than the range is left alone.
	/// </summary>
	public static void RemoveLineBreak(StringBuilder sb, int count = 1)
	{
		if (sb != null && sb.Length > 0)
		{
			int startIndex = sb.Length - ("<br>".Length * count);

			if (startIndex >= 0)
			{
				sb.Replace("<br>", string.Empty, startIndex, "<br>".Length * count);
			}
		}
	}

	/// <summary>
	/// Appends the tags, or inserts them all at insertIndex. With testIfNotEmpty, an empty builder
	/// gets nothing.
	/// </summary>
	public static void AddLineBreak(StringBuilder sb, int count = 1, bool testIfNotEmpty = true, bool append = true, int insertIndex = 0)
	{
		if (!testIfNotEmpty || sb.Length > 0)
		{
			for (int i = 0; i < count; i++)
			{
				if (append)
				{
					sb.Append("<br>");
				}
				else
				{
					sb.Insert(insertIndex, "<br>");
				}
			}
		}
	}

	// We will be adding/removing random status page doodles, depending on our status flow.
	public void ShowActiveDoodles(int page, int label)
	{
		// The long doodle also needs more than half a label height of blank space on the last
		// page. Example: label 300, spare 200 exceeds 150, so it shows.
		TryToShowActiveDoodle(page, label, _activeStatusDoodlePage, _activeStatusDoodle);
		TryToShowActiveDoodle(page, label, _activeLongStatusDoodlePage, _activeLongStatusDoodle, (_lastStatusDiff > _statusPagesLabels[0].Size.y / 2));
	}

	private void TryToShowActiveDoodle(int currentPage, int currentLabel, int doodlePage, string doodleName, bool visibleFlag = true)
	{
		if (!string.IsNullOrEmpty(doodleName))
		{
			// Visible only on its own page; nothing happens when no doodle is active or the panel
			// has no child with that name.
			bool show = (currentPage == doodlePage && visibleFlag);

			dfControl doodle = _statusPanels[currentLabel].Find(doodleName);
			if (doodle != null)
			{
				doodle.IsVisible = show;
			}
		}
	}

	/// <summary>
	/// Hides the previous long doodle on every panel and clears it. Only for multi-page status, it
	/// rolls 0 to 99 against chance (100 always, 0 never) and assigns a doodle to the last page.
	/// Nothing is shown until ShowActiveDoodles runs.
	/// </summary>
	public void ShowStatusDoodleLong(int chance = 100)
	{
		// remove last page doodle
		if (!string.IsNullOrEmpty(_activeLongStatusDoodle))
		{
			for (int i = 0; i < _statusPanels.Length; i++)
			{
				dfControl doodle = _statusPanels[i].Find(_activeLongStatusDoodle);
				if (doodle != null)
				{
					doodle.IsVisible = false;
				}
			}
		}

		_activeLongStatusDoodle = string.Empty;
		_activeLongStatusDoodlePage = -1;

		// don't introduce a new doodle if we don't have a long status
		if (_statusPages > 1)
		{
			int chanceRoll = UnityEngine.Random.Range(0, 100);

			if (chanceRoll < chance)
			{
				string chosenDoodle = _longStatusDoodles[UnityEngine.Random.Range(0, _longStatusDoodles.Length)];

				if (!string.IsNullOrEmpty(chosenDoodle))
				{
					_activeLongStatusDoodle = chosenDoodle;
					_activeLongStatusDoodlePage = _statusPages - 1;
				}
			}
		}
	}

	/// <summary>
	/// Like ShowStatusDoodleLong, but it rolls even for a single page and picks a random page from
	/// 0 to _statusPages - 1, since the integer Range excludes its maximum.
	/// </summary>
	public void ShowStatusDoodle(int chance = 100)
	{
		// remove last page doodle
		if (!string.IsNullOrEmpty(_activeStatusDoodle))
		{
			for (int i = 0; i < _statusPanels.Length; i++)
			{
				dfControl doodle = _statusPanels[i].Find(_activeStatusDoodle);
				if (doodle != null)
				{
					doodle.IsVisible = false;
				}
			}
		}

		_activeStatusDoodle = string.Empty;
		_activeStatusDoodlePage = -1;

		int chanceRoll = UnityEngine.Random.Range(0, 100);

		if (chanceRoll < chance)
		{
			string chosenDoodle = _shortStatusDoodles[UnityEngine.Random.Range(0, _shortStatusDoodles.Length)];

			if (!string.IsNullOrEmpty(chosenDoodle))
			{
				_activeStatusDoodle = chosenDoodle;
				_activeStatusDoodlePage = UnityEngine.Random.Range(0, _statusPages);
			}
		}
	}

	/// <summary>
	/// Exactly the doodles whose name matches become visible; an unknown name hides them all.
	/// </summary>
	public void ShowEventDoodle(string name)
	{
		for (int i = 0; i < _eventDoodles.Length; i++)
		{
			_eventDoodles[i].IsVisible =  (_eventDoodles[i].name == name);
		}
	}

	public void MakeMapMark()
	{
		GameObject markObj = GameObject.Find("marker");

		if (markObj != null)
		{
			dfControl ctrl = markObj.GetComponent<dfControl>();

			if (ctrl != null)
			{
				// The return-chance bonus of 7 is granted only when the marker is first placed,
				// not when a visible marker is moved.
				if (!ctrl.IsVisible)
				{
					SurvivalControl.TheEventManager.NextExpeditionReturnChanceBonus += 7;
				}

				ctrl.IsVisible = true;

				// Places the marker where the mouse ray hits its parent control.
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				Vector2 p = ctrl.Parent.GetHitPosition(ray);
				Vector3 v = new Vector3(p.x, p.y, 0);

				ctrl.RelativePosition = v;
			}
		}
	}

	public void InitializeInfoControls()
	{
		if (_infoControls != null)
		{
			for (int i = 0; i < _infoControls.Length; i++)
			{
				// Each tooltip's current text is used as the lookup key and replaced by the
				// looked-up value.
				_infoControls[i].Tooltip = Settings.Data.LocalizationManager.GetValue(_infoControls[i].Tooltip);
			}
		}
	}

	private bool TestControlBounds(dfControl ctrl, Vector2 pos)
	{
		if (ctrl != null)
		{
			Vector3 ctrlPos = ctrl.Position;
			Vector2 ctrlSize = ctrl.Size;

			// Edges count as inside; the test uses the control's Position and Size.
			if (pos.x >= ctrlPos.x &&
				pos.x <= ctrlPos.x + ctrlSize.x &&
				pos.y >= ctrlPos.y &&
				pos.y <= ctrlPos.y + ctrlSize.y)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// With show set but empty text, nothing changes. The tooltip is placed its own height plus 25
	/// plus offset above the pointer, clamped to the top edge and shifted left to fit the screen
	/// width.
	/// </summary>
	private void ShowTooltip(dfLabel tooltip, bool show, string text, Vector2 offset)
	{
		if (tooltip != null)
		{
			if (show)
			{
				if (!string.IsNullOrEmpty(text))
				{
					// A ResolutionHandler must exist in the scene whenever a tooltip is shown with
					// text.
					ResolutionHandler resHandler = GameObject.FindObjectOfType<ResolutionHandler>();

					tooltip.Text = text;

					Vector2 vOffset = new Vector2(0, tooltip.Height + 25);

					vOffset += offset;

					dfGUIManager gui = tooltip.GetManager();

					Vector2 pos = resHandler.AdjustedMousePosition;

					pos = tooltip.GetManager().ScreenToGui(pos) - vOffset;

					if (pos.y < 0)
					{
						pos.y = 0;
					}

					// The clamp uses the primary tooltip's width for both tooltips.
					if (pos.x + _tooltip1.Width > gui.GetScreenSize().x)
					{
						pos.x = gui.GetScreenSize().x - _tooltip1.Width - 25;
					}

					tooltip.RelativePosition = pos;

					tooltip.IsVisible = true;
					tooltip.Opacity = 1;
					tooltip.GetComponent<dfTweenPlayableBase>().Play();
				}
			}
			else
			{
				tooltip.IsVisible = false;
			}
		}
	}

	public void ShowTooltip(bool show, string text1, string text2)
	{
		bool hasText2 = !string.IsNullOrEmpty(text2);

		// The secondary tooltip is handled first, so it already holds its new text when its Height
		// is read to lift the primary one above it.
		ShowTooltip(_tooltip2, (show && hasText2), text2, Vector2.zero);

		ShowTooltip(_tooltip1, show, text1, ((hasText2) ? new Vector2(0, _tooltip2.Height) : Vector2.zero));

		// Aligns the secondary tooltip horizontally with the primary one after both are placed.
		_tooltip2.Position = new Vector3(_tooltip1.Position.x, _tooltip2.Position.y, _tooltip2.Position.z);
	}
}
