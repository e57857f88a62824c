/*
 * Runs the end-of-game screen. Awake hides the outcome text and marks the session stage; Start
 * plays a jingle picked from the session's conclusion data, fills the stats columns, shows or
 * hides the _ted image, picks the outcome message and fades the screen in. The first key press or
 * touch calls End, which stops the jingle and fades out. When the fade finishes it calls
 * ExitToMenu, which clears the conclusion data and loads the main menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ConclusionControl : MonoBehaviour
{
	[SerializeField]
	private TextCollection _texts;

	[SerializeField]
	private Text _text;

	[SerializeField]
	private Image _ted;

	[SerializeField]
	private Text _conclusionLeftLabel;

	[SerializeField]
	private Text _conclusionRightLabel;

	[SerializeField]
	private Text _conclusionLeftValue;

	[SerializeField]
	private Text _conclusionRightValue;

	private AudioSource _jingle;

	private bool _end;

	private void Awake()
	{
		// Alpha zero, so the text starts fully transparent.
		_text.color = new Color(0f, 0f, 0f, 0f);
		if (GameSessionData.Instance)
		{
			GameSessionData.Instance.CurrentGameStage = ECurrentGameStage.CONCLUSION;
		}
	}

	private void Start()
	{
		Initialize();
		StartCoroutine(GUIHelper.DoCircleFade(true, 1.5f, 0f, false, false, null, false, null));
	}

	private void Update()
	{
		// Both checks test _end, so End runs only once, even when a key and a touch arrive in the
		// same frame.
		if (Input.anyKey && !_end)
		{
			End();
		}
		if (Input.touchCount > 0 && !_end)
		{
			End();
		}
	}

	private IEnumerator PlayJingle()
	{
		// After a 0.75 s wait, scavenge games and dead control characters get the death jingle,
		// and absence failures get their own. With characters alive, an achieved goal picks by
		// resolution, a failed goal plays only for raiders, and neither gives death. Other
		// resolutions leave soundToPlay null, so nothing plays and _jingle stays null.
		yield return new WaitForSeconds(0.75f);
		string soundToPlay = null;
		if (GameSessionData.Instance)
		{
			if (GameSessionData.Instance.Setup.GameType == EGameType.SCAVENGE)
			{
				soundToPlay = "JingleDeath";
			}
			else if (GameSessionData.Instance.Conclusion.AbsenceFail)
			{
				soundToPlay = "JingleAbsence";
			}
			else if (GameSessionData.Instance.Conclusion.ControlCharsAlive)
			{
				if (GameSessionData.Instance.Conclusion.GoalAchieved)
				{
					switch (GameSessionData.Instance.Conclusion.Resolution)
					{
					case EGameResolution.ARMY_RESCUE:
						soundToPlay = "JingleArmy";
						break;
					case EGameResolution.RECONSTRUCTION:
						soundToPlay = "JinglePeople";
						break;
					}
				}
				else if (GameSessionData.Instance.Conclusion.GoalFailed)
				{
					switch (GameSessionData.Instance.Conclusion.Resolution)
					{
					case EGameResolution.RAIDERS:
						soundToPlay = "JingleRaiders";
						break;
					}
				}
				else
				{
					soundToPlay = "JingleDeath";
				}
			}
			else
			{
				soundToPlay = "JingleDeath";
			}
		}
		if (!string.IsNullOrEmpty(soundToPlay))
		{
			// Keeps the handle so End can stop this sound.
			_jingle = GlobalTools.PlaySound(soundToPlay, false, 0f, float.MaxValue, float.MaxValue, null);
		}
	}

	private void Initialize()
	{
		StartCoroutine(PlayJingle());
		GenerateConclusionStats();
		// False when there is no session instance, so the short-circuits on the next lines never
		// reach Instance without one.
		bool reachedBunkerAlive = GameSessionData.Instance && GameSessionData.Instance.GotToBunker && GameSessionData.Instance.Conclusion.ControlCharsAlive;
		if (_ted != null)
		{
			_ted.enabled = reachedBunkerAlive && GameSessionData.Instance.Conclusion.HasSurvived("dad");
		}
		bool survived = reachedBunkerAlive && !GameSessionData.Instance.Conclusion.GoalFailed;
		if (_text != null && GameSessionData.Instance)
		{
			string outcome = string.Empty;
			// Absence takes precedence over the alive/dead result.
			if (GameSessionData.Instance.Conclusion.AbsenceFail)
			{
				outcome = "absence";
			}
			else
			{
				outcome = (survived ? "alive" : "dead");
			}
			// Any game type other than scavenge or survival keeps "full"; for example a survival
			// game that was survived passes { "survival", "alive" }.
			string gameMode = "full";
			switch (GameSessionData.Instance.Setup.GameType)
			{
			case EGameType.SCAVENGE:
				gameMode = "scavenge";
				break;
			case EGameType.SURVIVAL:
				gameMode = "survival";
				break;
			}
			_text.text = _texts.GetParametrisedEntry(null, null, new string[2] { gameMode, outcome }, true);
		}
	}

	public void End()
	{
		// Set before the fade starts, so Update cannot start a second fade.
		_end = true;
		if (_jingle != null)
		{
			GlobalTools.StopSound(_jingle, false, 1f);
		}
		// ExitToMenu is the fade's completion callback; its bool argument is unused.
		StartCoroutine(GUIHelper.DoCircleFade(false, 1.5f, 0f, false, false, ExitToMenu, false, null));
	}

	public void ExitToMenu(bool flag)
	{
		GameSessionData.Instance.Conclusion.ClearConclusionData();
		Loading.Loader.NextLevelName = "main_menu";
		Loading.Loader.GoToLoading(false);
	}

	public void GenerateConclusionStats()
	{
		// All four Text fields are required; if any is missing, no stats are written.
		if (_conclusionLeftLabel == null || _conclusionLeftValue == null || _conclusionRightLabel == null || _conclusionRightValue == null)
		{
			return;
		}
		_conclusionLeftLabel.text = string.Empty;
		_conclusionRightLabel.text = string.Empty;
		_conclusionLeftValue.text = string.Empty;
		_conclusionRightValue.text = string.Empty;
		// Only survival games fill the columns; otherwise all four texts stay empty.
		if (GameSessionData.Instance.Setup.IsSurvivalGame())
		{
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_days_survived"), new object[1] { GameSessionData.Instance.Conclusion.DaysSurvived.ToString() }, 0);
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_water_consumed"), new object[1] { GameSessionData.Instance.Conclusion.WaterConsumed.ToString() }, 0);
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_soup_consumed"), new object[1] { GameSessionData.Instance.Conclusion.FoodConsumed.ToString() }, 0);
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_times_defended_bunker"), new object[1] { GameSessionData.Instance.Conclusion.TimesDefendedBunker.ToString() }, 0);
			// Column 1 is the right pair and 0 the left. The counts are passed as objects and
			// formatted by string.Format.
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_yes_decisions"), new object[1] { GameSessionData.Instance.Conclusion.YesCount }, 1);
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_no_decisions"), new object[1] { GameSessionData.Instance.Conclusion.NoCount }, 1);
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_expedition_slash_successful_expedition"), new object[2]
			{
				GameSessionData.Instance.Conclusion.SuccessfulExpeditions,
				GameSessionData.Instance.Conclusion.ExpeditionCount
			}, 1);
			AddRecord(Settings.Data.LocalizationManager.GetValue("conclusion_score_items_brought_back"), new object[1] { GameSessionData.Instance.Conclusion.ItemsBroughtBack.ToString() }, 1);
		}
	}

	private void AddRecord(string title, object[] values, int column)
	{
		if (string.IsNullOrEmpty(title) || values == null || values.Length <= 0)
		{
			return;
		}
		// For example "Days survived: {0}" with 12 gives "Days survived: 12". The last colon is at
		// 13, so splitIndex is 15, the label is "Days survived: " and the value is "12".
		string label = string.Format(title, values);
		int splitIndex = label.LastIndexOf(':') + 2;
		string value = label.Substring(splitIndex, label.Length - splitIndex);
		label = label.Substring(0, splitIndex);
		Text labelText = null;
		Text valueText = null;
		// Any column other than 0 goes to the right pair.
		if (column == 0)
		{
			labelText = _conclusionLeftLabel;
			valueText = _conclusionLeftValue;
		}
		else
		{
			labelText = _conclusionRightLabel;
			valueText = _conclusionRightValue;
		}
		// Each record adds one line to both the label and the value text, so rows stay aligned.
		labelText.text += label;
		labelText.text += "\n";
		valueText.text += value;
		valueText.text += "\n";
	}
}
