/*
 * One configurable action that a SurvivalInteractor runs. The interaction type picks a static
 * handler, which reads the string parameters. Depending on the handler, it triggers a game effect,
 * appends supply or character reports to the shared header and body builders, or returns random
 * localized text. CanRun gates each run by a per-day limit, a total limit, the active flag and a
 * cooldown. Run updates the counters and sets the next allowed time before it dispatches. Sound
 * handlers then replace the delay with the clip length, so the new delay shapes the cooldown set
 * by the following run.
 */
using UnityEngine;
using System;
using System.Text;

[Serializable]
public class SurvivalInteraction
{
	[SerializeField]
	private ESurvivalInteractionType _interactionType = ESurvivalInteractionType.NONE;
	[SerializeField]
	private string[] _parameters = null;
	[SerializeField]
	private float _delay = 0f;
	[SerializeField]
	private bool _standardProcessing = true;
	[SerializeField]
	private bool _active = true;
	[SerializeField]
	private int _dayRunLimit = 0;
	[SerializeField]
	private int _runLimit = 0;
	[SerializeField]
	private TextCollection _textData = null;

	/// <summary>
	/// Cached controller shared by all interactions. The getter looks it up on first use and clears
	/// the cache when the controller's onDestroy fires, so the next access looks it up again.
	/// </summary>
	private static SurvivalControl _survivalControl = null;
	private static SurvivalControl SurvivalControl
	{
		get
		{
			if(!_survivalControl)
			{
				_survivalControl = GlobalTools.GetController<SurvivalControl>();
				if(_survivalControl)
				{
					_survivalControl.onDestroy += ()=>
					{
						_survivalControl = null;
					};
				}
			}

			return _survivalControl;
		}
	}
	/// <summary>
	/// Time.time before which CanRun returns false. Run sets it to the current time plus the delay.
	/// </summary>
	private float _nextRunTime = 0;

	private int _timesRan = 0;
	public int TimesRan
	{
		get { return _timesRan; }
	}
	/// <summary>
	/// DaysSurvived value at the most recent run. Together with _timesRanToday it drives the
	/// per-day limit.
	/// </summary>
	private int _lastDayRan = 0;
	private int _timesRanToday = 0;
	public int TimesRanToday
	{
		get { return _timesRanToday; }
	}

	public float Delay
	{
		get
		{
			return _delay;
		}
		set { _delay = value; }
	}
	public TextCollection TextData
	{
		get { return _textData; }
	}

	/// <summary>
	/// Last non-empty text that Run produced. Interact shows it again when this interaction cannot
	/// run, and GetRandomText rolls again to avoid repeating it.
	/// </summary>
	private string _lastResult = string.Empty;
	public string LastResult
	{
		get { return _lastResult; }
	}

	#region Constants
	private const string SUPPLY_REPORT_FORMAT_INTRO = "{0}:";
	private const string SUPPLY_REPORT_FORMAT_OUTRO = "{1}: {0}";
	private const string SUPPLY_REPORT_FORMAT_OUTRO_ARGS = "{0}\n";
	private const string ACH_EVENT_ID = "Pankrowa";
	private const string ACH_ID = "ACH_PAN_KROWA";
	private const int MAX_TEXT_ROLLS = 16;
	#endregion

	/// <summary>
	/// The heading text goes to header and the body text to body. Both builders are shared by every
	/// interaction on the same interactor.
	/// </summary>
	public void Run(StringBuilder header, StringBuilder body)
	{
		string result = string.Empty;
		// The cooldown uses the delay as it stands now. Sound handlers below may change the delay,
		// which only matters from the next run on.
		_nextRunTime = Time.time + _delay;
		_timesRan++;

		int daysSurvived = SurvivalControl.Data.DaysSurvived;
		// Counts runs per game day, and the count restarts at 1 on a new day. For example, runs on
		// days 3, 3 and 4 leave counts 1, 2 and 1.
		if(daysSurvived == _lastDayRan)
		{
			_timesRanToday++;
		}
		else
		{
			_lastDayRan = daysSurvived;
			_timesRanToday = 1;
		}

		// Only GET_RANDOM_TEXT returns a result. The other handlers write to the builders
		// themselves or only trigger an effect. Types with no case, such as NONE, change nothing
		// beyond the counters.
		switch(_interactionType)
		{
			case ESurvivalInteractionType.PLAY_SOUND:
			PlaySound(this, _parameters);
			break;
			case ESurvivalInteractionType.SHOW_OBJECT:
			ShowObject(this, _parameters);
			break;
			case ESurvivalInteractionType.REPORT_FOOD:
			ReportFood(this, _parameters, header, body);
			break;
			case ESurvivalInteractionType.REPORT_WATER:
			ReportWater(this, _parameters, header, body);
			break;
			case ESurvivalInteractionType.REPORT_CHARACTER:
			ReportCharacter(this, _parameters, body);
			break;
			case ESurvivalInteractionType.PLAY_SOUND_GROUP:
			PlaySoundGroup(this, _parameters);
			break;
			case ESurvivalInteractionType.FLICKER_LIGHTS:
			FlickerLights(this);
			break;
			case ESurvivalInteractionType.TOGGLE_FAN:
			ToggleFan(this);
			break;
			case ESurvivalInteractionType.MAP_MARK:
			MakeMapMark(this);
			break;
			case ESurvivalInteractionType.PLAY_RADIO:
			PlayRadio(this, _parameters);
			break;
			case ESurvivalInteractionType.KILL_FLY:
			KillFly(this);
			break;
			case ESurvivalInteractionType.GET_RANDOM_TEXT:
			result = GetRandomText(this);
			break;
		}

		if(!string.IsNullOrEmpty(result))
		{
			_lastResult = result;
		}

		// With _standardProcessing off, the text is still stored as LastResult but not appended.
		// Interact then shows it only on later calls where this interaction cannot run.
		if(_standardProcessing && !string.IsNullOrEmpty(result))
		{
			body.Append(result);
		}
	}

	/// <summary>
	/// Limits of 0 or less mean no limit. The day limit counts only while the last run was on the
	/// current day, so once DaysSurvived changes, the old _timesRanToday is ignored. For example,
	/// with _dayRunLimit 2 and two runs today, this returns false until the day changes.
	/// </summary>
	public bool CanRun()
	{
		if(_dayRunLimit > 0)
		{
			if(_lastDayRan == SurvivalControl.Data.DaysSurvived)
			{
				if(_dayRunLimit <= _timesRanToday)
				{
					return false;
				}
			}
		}

		if(_runLimit > 0)
		{
			if(_timesRan >= _runLimit)
			{
				return false;
			}
		}

		return _active && Time.time >= _nextRunTime;
	}

	/// <summary>
	/// With nullParams set, the parameters must be null or empty. Otherwise they must be non-null,
	/// with a length from minCount to maxCount inclusive.
	/// </summary>
	private static bool ValidateParameters(string[] parameters, bool nullParams = false, int minCount = 1, int maxCount = 3)
	{
		if(nullParams)
		{
			if(parameters != null && parameters.Length > 0)
			{
				return false;
			}
		}
		else
		{
			if(parameters == null)
			{
				return false;
			}
			if(parameters.Length < minCount)
			{
				return false;
			}
			if(parameters.Length > maxCount)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Rolls again, up to MAX_TEXT_ROLLS times, while the localized text equals the last shown text,
	/// so the same line seldom appears twice in a row and a collection of one line still gives it.
	/// </summary>
	private static string GetRandomText(SurvivalInteraction interaction, int roll = 1)
	{
		// A missing text collection gives an empty string, which Run neither stores nor appends.
		if(interaction.TextData != null)
		{
			TextEntry entry = interaction.TextData.GetRandomText();
			string result = Settings.Data.LocalizationManager.GetValue(entry.Text);
			if(result == interaction.LastResult && roll < MAX_TEXT_ROLLS)
			{
				return GetRandomText(interaction, roll + 1);
			}
			return result;
		}
		return string.Empty;
	}

	private static void KillFly(SurvivalInteraction interaction)
	{
		// FindObjectOfType returns one Fly, so only that one has its sound stopped.
		Fly fly = GameObject.FindObjectOfType<Fly>();
		if(fly != null)
		{
			fly.StopSound();
		}
	}

	private static void MakeMapMark(SurvivalInteraction interaction)
	{
		SurvivalControl.TheSurvivalGUI.MakeMapMark();
	}

	private static void ToggleFan(SurvivalInteraction interaction)
	{
		SurvivalControl.ToggleFan();
	}

	private static void FlickerLights(SurvivalInteraction interaction)
	{
		SurvivalControl.FlickerLightsGo();
	}

	private static void ReportCharacter(SurvivalInteraction interaction, string[] parameters, StringBuilder body)
	{
		// Takes one parameter, the key passed to GetCharacter. A missing or dead character adds
		// nothing. Dehydration takes the place of thirst and starvation the place of hunger, while
		// every other condition adds its own line.
		if(ValidateParameters(parameters, false, 1, 1))
		{
			Character character = SurvivalControl.TheCharacterManager.GetCharacter(parameters[0]);
			if(character != null)
			{
				if(!character.Dead)
				{
					if(character.IsDehydrated())
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_dehydration"));
					}
					else if(character.IsThirsty())
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_thirsty"));
					}

					if(character.IsStarving())
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_starvation"));
					}
					else if(character.IsHungry())
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_hungry"));
					}

					if(character.Sick)
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_sick"));
					}
					if(character.Hurt)
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_hurt"));
					}
					if(character.Crazy)
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_crazy"));
					}
					if(character.Tired)
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_tired"));
					}
					if(character.Fatigued)
					{
						body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO_ARGS, Settings.Data.LocalizationManager.GetValue("srv_info_fatigued"));
					}
				}
			}
		}
	}

	/// <summary>
	/// Two parameters, both localization keys: a heading and a label. With label "Rations" and 12
	/// food, body gets "Rations: 12".
	/// </summary>
	private static void ReportFood(SurvivalInteraction interaction, string[] parameters, StringBuilder header, StringBuilder body)
	{
		if(ValidateParameters(parameters, false, 2, 2))
		{
			header.AppendFormat(SUPPLY_REPORT_FORMAT_INTRO, Settings.Data.LocalizationManager.GetValue(parameters[0]));
			body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO, (SurvivalControl.TheRationManager.FoodWithConsumption), Settings.Data.LocalizationManager.GetValue(parameters[1]));
		}
	}

	private static void ReportWater(SurvivalInteraction interaction, string[] parameters, StringBuilder header, StringBuilder body)
	{
		if(ValidateParameters(parameters, false, 2, 2))
		{
			header.AppendFormat(SUPPLY_REPORT_FORMAT_INTRO, Settings.Data.LocalizationManager.GetValue(parameters[0]));
			// Same layout as ReportFood, using the water amount.
			body.AppendFormat(SUPPLY_REPORT_FORMAT_OUTRO, (SurvivalControl.TheRationManager.WaterWithConsumption), Settings.Data.LocalizationManager.GetValue(parameters[1]));
		}
	}

	private static void PlaySound(SurvivalInteraction interaction, string[] parameters)
	{
		if(ValidateParameters(parameters, false, 1, 1))
		{
			AudioSource source = GlobalTools.PlaySound(parameters[0], false);
			if(source != null)
			{
				// The clip length becomes the delay, so the cooldown set by the next run lasts as
				// long as this sound.
				interaction.Delay = source.clip.length;
			}
		}
	}

	private static void PlaySoundGroup(SurvivalInteraction interaction, string[] parameters)
	{
		if(ValidateParameters(parameters, false, 1, 1))
		{	
			AudioEntry audioEntry = SoundManager.Instance.LoadFromGroup(parameters[0]);
			// The clip comes from the named group, and its length becomes the delay only when
			// playing it returns a source.
			if(GlobalTools.PlaySound(audioEntry) != null)
			{
				interaction.Delay = audioEntry.Clip.length;
			}
		}
	}

	private static void PlayRadio(SurvivalInteraction interaction, string[] parameters)
	{
		// Parameter layout: [0] is the default sound, followed by triples of sound, day divisor
		// and run count. For example, with {"def","a","3","2"}, the second run on day 6 plays "a",
		// because 6 % 3 == 0 and TimesRanToday is 2.
		if(ValidateParameters(parameters, false, 1, 9999))
		{
			string sndRes = parameters[0];

			string chosenSoundRes = sndRes;
			int daysSurvived = SurvivalControl.Data.DaysSurvived;
			int bitfieldIndex = 0;

			const int inputStart = 2;
			const int paramStep = 3;
			// The index i points at each triple's day divisor, with the sound at i-1 and the count
			// at i+1. The loop stops when a triple has no count entry. bitfieldIndex numbers the
			// triples from 0.
			for(int i = inputStart; parameters.Length > (i + 1); i += paramStep, ++bitfieldIndex)
			{
				int day = 0;
				if(int.TryParse(parameters[i], out day))
				{
					if(day > 0)
					{
						if(daysSurvived % day == 0)
						{
							int count = 0;
							if(int.TryParse(parameters[i + 1], out count))
							{
								// TimesRanToday has already been increased by Run, so the first
								// run of a day compares as 1.
								if(interaction.TimesRanToday == count)
								{
									chosenSoundRes = parameters[i - 1];
									if(!Settings.Data.PlayerProfile.TestRecordBitfield(ACH_EVENT_ID, bitfieldIndex))
									{
										Settings.Data.PlayerProfile.AddRecordBitfield(ACH_EVENT_ID, bitfieldIndex);
										int checkInt = 0;
										// Adds one power of ten per Length / 3. For a length of 7
										// that gives 1 + 10 = 11, and for a length of 10 it gives
										// 111.
										for(int p = 0, counter = (parameters.Length / paramStep); p < counter; ++p)
										{
											checkInt += (int)Mathf.Pow(10, p);
										}
										if(Settings.Data.PlayerProfile.TestRecordBitfieldValue(ACH_EVENT_ID, checkInt))
										{
											Settings.Data.PlayerProfile.UnlockAchievement(ACH_ID);
										}
									}
									// The first matching triple wins, and later triples are not
									// checked.
									break;
								}
							}
						}
					}
				}
			}

			// If the default sound is empty and no triple matched, nothing plays.
			if(!string.IsNullOrEmpty(chosenSoundRes))
			{
				AudioSource source = GlobalTools.PlaySound(chosenSoundRes, false);
				if(source != null)
				{
					interaction.Delay = source.clip.length;
				}
			}
		}
	}

	private static void ShowObject(SurvivalInteraction interaction, string[] parameters)
	{
		// Two parameters: an item key and a flag. The flag must read "true" or "false", ignoring
		// case, because bool.Parse throws on anything else.
		if(ValidateParameters(parameters, false, 2, 2))
		{
			SurvivalControl.ShowItem(parameters[0], bool.Parse(parameters[1]), null);
		}
	}
}
